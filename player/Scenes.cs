// The game's two scenes as the player builds them: each object with its components and the
// inspector values and references that their fields name.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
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
