// The game's two scenes as the player builds them: each object with its components and the
// inspector values and references that their fields name.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    // Where the game camera stands so that the board, centred on the world's origin, is in the middle of the
    // screen through MahjongCameraProjection's projection.
    public static readonly Vector3 GAME_CAMERA_POSITION = new Vector3(-407f, 313f, -1000f);

    private static Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    private static List<GameObject> toActivate = new List<GameObject>();

    /// <summary>
    /// An object of the scenes by name, active or not.
    /// </summary>
    public static GameObject Find(string p_name)
    {
        GameObject l_object;
        return objects.TryGetValue(p_name, out l_object) && l_object != null ? l_object : null;
    }

    public static T Find<T>(string p_name) where T : Component
    {
        GameObject l_object = Find(p_name);
        return l_object != null ? l_object.GetComponent<T>() : null;
    }

    /// <summary>
    /// Scene 0: the splash camera and the objects that live through the whole run.
    /// </summary>
    public static void BuildScene0()
    {
        objects.Clear();
        GameObject l_plane1 = Make("SplashPlane1");
        Add<MeshRenderer>(l_plane1).material = new Material(Shader.Find("Unlit/Transparent"));
        GameObject l_plane2 = Make("SplashPlane2");
        Add<MeshRenderer>(l_plane2).material = new Material(Shader.Find("Unlit/Transparent"));
        GameObject l_splash = Make("SplashCamera");
        Add<Camera>(l_splash);
        SplashScreen l_splashScreen = Add<SplashScreen>(l_splash);
        l_splashScreen.plane1 = l_plane1;
        l_splashScreen.plane2 = l_plane2;

        GameObject l_globals = Make("Globals");
        Add<GlobalAsyncActions>(l_globals);
        Add<GlobalWebServerBehaviour>(l_globals);
        Add<ThemeManager>(l_globals);
        Add<GlobalLastScriptForExit>(l_globals);
        ActivateAll();
    }

    /// <summary>
    /// Scene 1: the game, loaded by SplashScreen with LoadLevelAdditive(1).
    /// </summary>
    public static void BuildScene1()
    {
        GameObject l_cameraObject = Make("GameCamera");
        l_cameraObject.transform.position = GAME_CAMERA_POSITION;
        Camera l_camera = Add<Camera>(l_cameraObject);
        Add<BackgroundImageBehaviour>(l_cameraObject);
        GameObject[] l_fxSources = new GameObject[4];
        for (int l_i = 0; l_i < l_fxSources.Length; ++l_i)
        {
            l_fxSources[l_i] = Make("FxAudio" + l_i);
            Add<AudioSource>(l_fxSources[l_i]);
        }
        GameObject l_music = Make("MusicAudio");
        Add<AudioSource>(l_music);

        // Awake comes in this order: the files' loader (it shows its progress on the toolbar), the start (players,
        // version, textures, themes), then the controller, before the dialogs so that it sees the first theme first.
        GlobalFilesBehaviour l_files = Add<GlobalFilesBehaviour>(Make("GlobalFiles"));
        Add<GlobalFirstScript>(Make("GlobalFirst"));
        MahjongManager l_manager = Add<MahjongManager>(Make("Mahjong"));
        GameObject l_toolbar = UiScene.Build(l_camera, l_fxSources, l_music);
        l_files.mainToolBar = l_toolbar;

        GameObject l_particles = Make("Particles", null, false);
        Add<MeshFilter>(l_particles);
        Add<MeshRenderer>(l_particles);
        Add<ParticlesMeshDragon>(l_particles);
        l_manager.gameCamera = l_camera;
        l_manager.mainToolBar = l_toolbar;
        l_manager.particles = l_particles;
        l_manager.fxAudioSourceArray = l_fxSources;
        l_manager.musicAudioSource = l_music;

        GameObject l_tiles = Make("Tiles");
        Add<TilesBehaviour>(l_tiles).boardCamera = l_camera;
        GameObject l_symbols = Make("Symbols");
        Add<SymbolsBehaviour>(l_symbols).boardCamera = l_camera;
        Add<TargetsBehaviour>(Make("Targets"));
        Add<RestCountBehaviour>(Make("RestCount"));
        Add<ShadowBehaviour>(Make("Shadows"));
        ArrivalCurveBehaviour l_arrival = Add<ArrivalCurveBehaviour>(Make("Arrival"));
        l_arrival.tilesObject = l_tiles;
        l_arrival.symbolsObject = l_symbols;
        GameObject l_tilesLight = Make("TilesLight");
        Add<Light>(l_tilesLight);
        Add<TilesLightBehaviour>(l_tilesLight);
        GameObject l_bumpLight = Make("BumpLight");
        Add<Light>(l_bumpLight);
        Add<BumpLightBehaviour>(l_bumpLight);
        Add<SinMovement_QR2>(l_bumpLight);

        ActivateAll();
    }

    /// <summary>
    /// A new object of the scene being built, inactive until the scene is complete (so that every field is set
    /// before Awake); p_active says whether it is active then.
    /// </summary>
    public static GameObject Make(string p_name, GameObject p_parent = null, bool p_active = true)
    {
        GameObject l_object = new GameObject(p_name);
        l_object.SetActive(false);
        if (p_parent != null)
        {
            l_object.transform.parent = p_parent.transform;
        }
        objects[p_name] = l_object;
        if (p_active)
        {
            toActivate.Add(l_object);
        }
        return l_object;
    }

    public static T Add<T>(GameObject p_object) where T : Component
    {
        return p_object.AddComponent<T>();
    }

    /// <summary>
    /// The objects built inactive get their Awake now, in the order they were made.
    /// </summary>
    private static void ActivateAll()
    {
        foreach (GameObject l_object in toActivate)
        {
            l_object.SetActive(true);
        }
        toActivate.Clear();
    }
}
