/*
 * Holds the game's theme state: which theme folders exist on disk, which theme is current, and a
 * cache of the loaded theme's textures, objects, layouts, audio and values. loadAvailableThemes
 * scans the persistent and application data folders, then synchronizeThemeLists posts a
 * list-updated message and, until SetIsFirstLoadingDone is called, picks and loads the current
 * theme. Loading posts a download of the theme's JSON description file, and on success the text
 * becomes a ThemeStructure wrapped in themeCache. Most Get accessors read themeCache and return
 * null, -1 or false while it is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Resources;

/// 
/// The current available ressource are avail as an index and with name.
/// Only one weakReferenced copy of the ThemeManager exists, it is an implementation 
/// achieving a weak Singleton.
/// 
public sealed class ThemeManager : MonoBehaviour
{
    /// <summary>
    /// Step sizes used by ComputeUVForTile: the U offset per value, and the width and height of the
    /// returned rectangle.
    /// </summary>
    public const float UV_SYMBOLS_U_INC = 0.107421875f;
    public const float UV_SYMBOLS_V_INC = 0.14648438f;

    /// <summary>
    /// Base U and V per tile type, indexed by p_type; both arrays have eight entries, so valid
    /// types are 0 to 7.
    /// </summary>
    public static readonly float[] UV_SYMBOLS_U =
    {
        0f,
        0f,
        0f,
        0f,
        0f,
        0.5371094f,
        0f,
        0.5371094f,
    };
    public static readonly float[] UV_SYMBOLS_V =
    {
        0f,
        0.8535156f,
        0.70703125f,
        0.5605469f,
        0.4140625f,
        0.4140625f,
        0.26757812f,
        0.26757812f,
    };

    private ThemeManager()
    {
        // Each constructed instance overwrites the static weak reference, so Instance returns the
        // latest one, or null once it has been collected.
        instance = new System.WeakReference(this);
        // Only themes listed in this map can be found by loadAvailableThemes or loaded by
        // LoadThemeStructureFile.
        existingThemeDescriptionFiles.Add("asian", "theme_asian_description.json");
        existingThemeDescriptionFiles.Add("halloween", "theme_halloween_description.json");
        existingThemeDescriptionFiles.Add("easter", "theme_easter_description.json");
        existingThemeDescriptionFiles.Add("future", "theme_future_description.json");
        existingThemeDescriptionFiles.Add("wonderland", "theme_wonderland_description.json");
        existingThemeDescriptionFiles.Add("christmas", "theme_christmas_description.json");
    }

    /// <summary>
    /// Returns (u, v, width, height), with u moving one U step per value above 1. For type 5 and
    /// value 3, u = 0.5371094 + 2 * 0.107421875 ≈ 0.751953 and v = 0.4140625. Value 1 gives the
    /// base column, and a type outside 0 to 7 throws.
    /// </summary>
    public static Vector4 ComputeUVForTile(int p_type, int p_value)
    {
        float u = UV_SYMBOLS_U[p_type] + UV_SYMBOLS_U_INC * (p_value - 1);
        float v = UV_SYMBOLS_V[p_type];
        return new Vector4(u, v, UV_SYMBOLS_U_INC, UV_SYMBOLS_V_INC);
    }

    /// <summary>
    /// Null until the first description file has loaded, and null again after FreeMemory.
    /// </summary>
    private ThemeStructureCache themeCache = null;

    public Texture dummyTexture { get; private set; }
    public Texture whiteTexture { get; private set; }
    public Texture errorLoadingTexture { get; private set; }
    public Texture playerDefaultAvatarTexture { get; private set; }
    
    public bool isThemeLoaded { private set; get; }

    public string GetThemeName()
    {
        // Requires a loaded theme, since themeCache is read without a null check.
        return themeCache.themeIdentifier;
    }

    /// <summary>
    /// Loads the shared fallback textures from Resources, and each property is null if its asset is
    /// not found.
    /// </summary>
    public void loadDefaultTextures()
    {
        dummyTexture = (Texture)Resources.Load("common/textures/dummy", typeof(Texture));
        whiteTexture = (Texture)Resources.Load("common/textures/white", typeof(Texture));
        errorLoadingTexture = (Texture)Resources.Load("common/textures/errorloading", typeof(Texture));
        playerDefaultAvatarTexture = (Texture)Resources.Load("common/textures/playerdefaultavatar", typeof(Texture));
    }
    Dictionary<string, string> existingThemeDescriptionFiles = new Dictionary<string, string>();

    // key is theme name, value is the string to describe the folder containing the theme
    Dictionary<string, string> existingThemeFolders = new Dictionary<string, string>();
    
    // lower case
    List<string> availableThemes = new List<string>();
    /// <summary>
    /// Rebuilds the list of themes present on disk. Asian is always listed first without a folder
    /// check and gets no entry in existingThemeFolders. For the other themes, a folder in
    /// persistent data is preferred over one in application data, and the chosen path is stored for
    /// DeleteThemeFromDisk.
    /// </summary>
    public void loadAvailableThemes()
    {
        existingThemeFolders.Clear();
        availableThemes.Clear();
        // asian default is always available
        availableThemes.Add("asian");

        string persistentBasePath = GlobalUtils.APPLICATION_PERSISTENT_DATA_PATH + GlobalUtils.FOLDER_OFFSET_PATH_FOR_THEMES;
        string applicationBasePath = GlobalUtils.APPLICATION_DATA_PATH + GlobalUtils.FOLDER_OFFSET_PATH_FOR_THEMES;
        foreach (KeyValuePair<string, string> p in existingThemeDescriptionFiles)
        {
            if(p.Key == "asian") // already handled
            {
                continue;
            }
            bool exists = false;
            string path = persistentBasePath + p.Key;
            if (FilesUtils.IsDirectoryExists(path))
            {
                exists = true;
            }
            else
            {
                path = applicationBasePath + p.Key;
                if (FilesUtils.IsDirectoryExists(path))
                {
                    exists = true;
                }
            }
            if (exists)
            {
                existingThemeFolders.Add(p.Key, path);
                availableThemes.Add(p.Key);
            }
        }
        // Posts the list update and, before the first loading is done, loads the current theme.
        synchronizeThemeLists();
    }
    /// <summary>
    /// Once set, later rescans only post the list-updated message and no longer load a theme.
    /// </summary>
    bool _isFirstLoadingDone = false;
    public void SetIsFirstLoadingDone()
    {
        _isFirstLoadingDone = true;
    }

    public bool IsFirstLoadingDone()
    {
        return _isFirstLoadingDone;
    }

    private void synchronizeThemeLists()
    {
        MessageDispatcher.Instance.postMessage(MessageListOfAvailableThemesUpdated.Create());
        if (!_isFirstLoadingDone)
        {
            // The saved theme is lower-cased to match the list. If it is not available, the first
            // listed theme, which is asian after loadAvailableThemes, is saved as current and
            // loaded instead.
            string curTheme = UserPreferences.GetCurrentTheme().ToLower();
            
            if (!IsThemeListedInListOfExisting(curTheme))
            {
                if (availableThemes.Count > 0)
                {
                    curTheme = availableThemes[0];
                    if (IsThemeListedInListOfExisting(curTheme))
                    {
                        UserPreferences.SetCurrentTheme(curTheme);
                    }
                    else
                    {
                        // CATASTROPHIC
						Debug.LogError("There are no theme to load, this is a grave error that make the game unable to start.");
                    }
                }
                else
                {
                    Debug.LogError("Available themes count = 0 ! This is a grave error that make the game unable to start.");
                }
            }
            LoadTheme(curTheme);
        }
    }

    public bool IsThemeListedInListOfExisting(string p_themeNameLowerCase)
    {
        return availableThemes.Contains(p_themeNameLowerCase);
    }

    /// <summary>
    /// Deletes the stored folder of an available theme and returns its path, or returns null when
    /// nothing was deleted, as for asian, which has no stored folder. The name stays in
    /// availableThemes until the next loadAvailableThemes.
    /// </summary>
    public string DeleteThemeFromDisk(string p_themeNameLowerCase)
    {
        string result_persistentBasePath_theme = null;
        if (IsThemeListedInListOfExisting(p_themeNameLowerCase) && existingThemeFolders.TryGetValue(p_themeNameLowerCase, out result_persistentBasePath_theme))
        {
            FilesUtils.DeleteFolder(result_persistentBasePath_theme);
        }
        return result_persistentBasePath_theme;
    }

    /// <summary>
    /// Posts a download of the theme's description file. A null name or one missing from
    /// existingThemeDescriptionFiles calls p_onFailure at once with null.
    /// </summary>
    public void LoadThemeStructureFile(string p_themeNameLowerCase, System.Action<WWWIP> p_onSuccess, System.Action<WWWIP> p_onFailure)
    {
        string desctiptionFile = null;
        if (p_themeNameLowerCase != null && existingThemeDescriptionFiles.TryGetValue(p_themeNameLowerCase, out desctiptionFile))
        {
            string dataName = FilesUtils.ExtractFileName(desctiptionFile);
            MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(new WWWIP(WWWIP.Type.TypeThemeDescriptionFile,dataName,p_themeNameLowerCase), p_onSuccess, p_onFailure));
        }
        else if(p_onFailure != null)
        {
            p_onFailure(null);
        }
    }


    /// <summary>
    /// Parses the downloaded text as JSON and builds the ThemeStructure from it together with the
    /// request URL.
    /// </summary>
    public ThemeStructure BuildThemeStructureFromFile(WWWIP p_www)
    {
        ThemeStructure ts = null;
        
        JSONObject thJSONObj = new JSONObject();
        thJSONObj.BuildFromString(p_www.www.text);
        ts = new ThemeStructure(p_www.www.url, thJSONObj);
            
        return ts;
    }


    public void LoadTheme(string p_themeNameLowerCase)
    {
        LoadThemeStructureFile(p_themeNameLowerCase, OnLoadThemeStructureFileDone, OnLoadThemeStructureFileFailed);
    }

    private void OnLoadThemeStructureFileFailed(WWWIP p_www)
    {
        Debug.LogError("Failed to download important file: " + (p_www!=null?p_www.AjustedResourcePath:string.Empty));
    }
    private void OnAssetBundleLoadingFailed(WWWIP p_www)
    {
        Debug.LogError("Failed to download important file: " + (p_www != null ? p_www.AjustedResourcePath : string.Empty));
    }

    /// <summary>
    /// Leaves the three collections null, so loadAvailableThemes, LoadThemeStructureFile and
    /// IsThemeListedInListOfExisting cannot be used afterwards.
    /// </summary>
    public void FreeMemory()
    {
        if(themeCache != null)
        {
            themeCache.FreeMemory();
            themeCache = null;
        }
        //clean other ressources
        dummyTexture = null;
        whiteTexture = null;
        errorLoadingTexture = null;
        
        if(existingThemeFolders != null)
        {
            existingThemeFolders.Clear();
            existingThemeFolders = null;
        }
        if (existingThemeDescriptionFiles != null)
        {
            existingThemeDescriptionFiles.Clear();
            existingThemeDescriptionFiles = null;
        }
        if (availableThemes != null)
        {
            availableThemes.Clear();
            availableThemes = null;
        }
    }
    private static System.WeakReference instance;
    
    private void OnLoadThemeStructureFileDone(WWWIP p_www)
    {
        // Runs a full collection before parsing. The new cache then replaces themeCache, keyed by
        // the request identifier, which is the lower-case theme name passed to the download.
        GC.Collect();
        ThemeStructure tS = BuildThemeStructureFromFile(p_www);
        themeCache = new ThemeStructureCache(tS, p_www.identifier);
    }

    //----------------------  structure info ---------
	public Texture GetThemeTexture(string p_identifier)
	{
		Texture t = null;
		if(themeCache != null)
		{
			t = themeCache.GetTexture(p_identifier);
		}
		return t;
	}
	
	public UnityEngine.Object GetThemeObject(string p_identifier)
	{
		UnityEngine.Object o = null;
		if(themeCache != null)
		{
			o = themeCache.GetObject(p_identifier);
		}
		return o;
	}

    public int GetThemeLayoutIndex(string p_layoutName)
    {
        // Linear search by layout name that returns the first match's position, or -1 when nothing
        // matches or no theme is loaded.
        int result = -1;
        if (themeCache != null)
        {
            List<Pair<string, string>> layouts = themeCache.GetLayouts();
            for(int i=0, len = layouts.Count; i<len; ++i )
            {
                if(layouts[i].First == p_layoutName)
                {
                    result = i;
                    break;
                }
            }
        }
        return result;
    }

    public string GetThemeLayoutName(int p_index_0)
    {
        // The index must be valid for the loaded layouts, since neither the cache nor the index is
        // checked here.
        return themeCache.GetLayouts()[p_index_0].First;
    }

    public string GetThemeLayoutDescription(int p_index_0)
    {
        return themeCache.GetLayouts()[p_index_0].Second;
    }

    public AudioClip GetThemeMusic(string p_identifier)
    {
        AudioClip mus = null;
        if (themeCache != null)
        {
            mus = themeCache.GetMusic(p_identifier);
        }
        return mus;
    }

    public AudioClip GetThemeFx(string p_identifier)
    {
        AudioClip fx = null;
        if (themeCache != null)
        {
            fx = themeCache.GetFx(p_identifier);
        }
        return fx;
    }

    public string GetThemeIdentifier()
    {
        return themeCache.themeIdentifier;
    }

    public bool GetIntValue(string p_identifier, out int p_value)
    {
        bool success = false;
        // Set to 0 up front, so p_value is 0 and the result is false whenever no theme is loaded.
        p_value = 0;
        if (themeCache != null)
        {
            success = themeCache.GetIntValue(p_identifier, out p_value);
        }
        return success;
    }

    public bool GetFloatValue(string p_identifier, out float p_value)
    {
        bool success = false;
        p_value = 0f;
        if (themeCache != null)
        {
            success = themeCache.GetFloatValue(p_identifier, out p_value);
        }
        return success;
    }
	public static ThemeManager Instance
	{
		get
		{
			// Yields null once the instance has been collected, and throws if no instance was ever
			// constructed, since instance is then null.
			return instance.Target as ThemeManager;
		}
	}
}
