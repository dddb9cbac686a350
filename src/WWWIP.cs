/*
 * Builds WWW loaders for one file, turning a file name, a type and a location into a full path.
 * The type chooses a subfolder (content, descriptions or lists) and the location chooses the base
 * folder (bundled Resources, downloaded themes under persistent data, StreamingAssets themes, or a
 * bare path). Web files are loaded straight from their address; local files are loaded only if
 * they exist on disk. The WWW created is kept so that freeWWWMemory can dispose it later.
 */
using UnityEngine;
using System;

/// <summary>
/// A www wrapper to give access to used pattern
/// e.g. download www into another folder or www from asset bundle
/// </summary>
public class WWWIP
{
    /// <summary>
    /// Picks the subfolder appended by createWWWToLocalFile; only TypeWebFile skips the path
    /// building and the file check.
    /// </summary>
    public enum Type
    {
        TypeAssetFile,					// general asset file							\content\<os>\<root or render>\file
        TypeThemeDescriptionFile,		// theme description file						.\description\file							Contains themes description
        TypeThemeListFile,				// theme list file								.\list\file									Contains layouts descriptions and URI for \content\<os>\<root or render>\file
        TypeWebFile,					// web file										Full qualify uri				
		TypeLocalMachineAbsolutePath,	// in order to load a file with local path		local path

        TypeDummy,						// asset file to be loaded from memory			none
    };
	
	/// <summary>
	/// Possible location for a file
	/// </summary>
	public enum Location
	{
		/// <summary>
		/// First and PackagedWithProduct share the value 1, and Last equals SomewhereOnHardDrive,
		/// so loops from First to Last cover all five values.
		/// </summary>
		First = 1,
		PackagedWithProduct = 1,
		
		DownloadedFromWebInThemeFolder = 2,
		
		SomewhereInThemeFolder = 3,
		SomewhereInThemeFolderBis = 4,
		
		SomewhereOnHardDrive = 5,
		
		Last = 5
	};
	
    public bool abortFileTransfert = false ;
    
	public WWWIP(WWWIP.Type p_type, string p_path, string p_identifier)
    {
        type = p_type ;
        InitialResourcePath = p_path;
        AjustedResourcePath = p_path;

        // Slashes in non-web paths become backslashes here, while web addresses are kept as given.
        if ((type != WWWIP.Type.TypeWebFile) && ((AjustedResourcePath != null) && AjustedResourcePath.Contains("/"))){
            AjustedResourcePath = ReplaceSlashsWithBackslashsIfNeeded(AjustedResourcePath);
        }
        identifier = p_identifier ;
    }

    public WWWIP.Type type { get; private set; }
    public string InitialResourcePath { get; private set; }
    public string AjustedResourcePath { get; private set; }
    public string identifier { get; private set; }
	public AssetBundle assetBundle { get; set; }
    public WWW www { get; private set; }
    public void ForceNullWWW() { this.www = null; }
	public string finalResourcePath { get; private set; }
	
	/// <summary>
	/// Uses InitialResourcePath, the path as passed in, not the slash-converted one.
	/// </summary>
	public string GetResourceNameForAssetBundle(){
		return FilesUtils.ExtractFileNameWithoutExtention(this.InitialResourcePath) ;
	}
	
	//HACK method that bypass a unity bug concerning the URL of the assetbundle.
	// Android and iOS do not support slash URL but adding a slash at the end of path prevent from 
	// from downloading/updating assetbundle EVERY time the game is launched.
	public static string ReplaceSlashsWithBackslashsIfNeeded(string p_s) {
        if (System.IO.Path.DirectorySeparatorChar == '\\' && p_s.Contains("/")){
            string pp = p_s.Replace("/", "\\"); // sometimes it is required to use backslash
            if (pp.StartsWith("file:")){
                pp = pp.Replace("file:\\\\", "file://"); // and sometimes not
            }
            return pp ;
        }
        return p_s;
    }
    
	
	/// <summary>
	/// Creates the WWW to load a local file. This function will try to create a www to file
	/// according to information from file url path (InitialResourcePath) and the type.
	/// where the file is wished to be found
	/// </summary>
	/// <returns>
	/// The www to load a local file. Null if not supported
	/// </returns>
	/// <param name='p_location'>possible path where to look for the file</param>
    public WWW createWWWToLocalFile(Location p_location)
    {
        // Web files get a WWW at once with no existence check, so they never return null here.
        if (type == WWWIP.Type.TypeWebFile)
        {
            finalResourcePath = AjustedResourcePath ;
            www = new WWW(AjustedResourcePath);
        }
        else
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Downloaded themes are looked up under the persistent data path in a folder named
			// after the bundle Unity version.
			if (p_location == Location.DownloadedFromWebInThemeFolder){  // r/w
                sb.Append("file://");
                sb.Append(GlobalUtils.APPLICATION_PERSISTENT_DATA_PATH);
                sb.Append("/Themes/");
				sb.Append(GlobalUtils.UNITY_VERSION_FOR_BUNDLES);

			}else if (p_location == Location.PackagedWithProduct ){ // readonly
				// Use Resources folder in package
				sb.Append("file://");
                sb.Append(GlobalUtils.APPLICATION_DATA_PATH);
				sb.Append("/Resources");
			}else if (p_location == Location.SomewhereInThemeFolder 
			          || p_location == Location.SomewhereInThemeFolderBis){  // readonly 
                sb.Append("file://");
                sb.Append(GlobalUtils.APPLICATION_DATA_PATH);
				sb.Append("/StreamingAssets");
				sb.Append("/themes");
            } else {
				// SomewhereOnHardDrive adds no base folder, so the resource path must itself be
				// absolute.
				sb.Append("file://");
			}
			
            // TypeWebFile, TypeLocalMachineAbsolutePath and TypeDummy add no subfolder here.
            if (type == WWWIP.Type.TypeAssetFile) {
                sb.Append("/content/");
                sb.Append(ThemeManager.Instance.GetThemeIdentifier());
                sb.Append("/");
                sb.Append(GlobalUtils.GetPlatformSubPathForThemes());
                sb.Append("/");
            } else if (type == WWWIP.Type.TypeThemeDescriptionFile) {
                sb.Append("/descriptions/");
            } else if (type == WWWIP.Type.TypeThemeListFile) {
                sb.Append("/lists/");
            }

            sb.Append(AjustedResourcePath);

            finalResourcePath = ReplaceSlashsWithBackslashsIfNeeded(sb.ToString());
           
			string filePath = finalResourcePath;
			if(finalResourcePath.StartsWith("file://")){
				filePath = finalResourcePath.Substring(7) ;
			}
			
			// A missing file gives a null www, so callers can try the next Location.
			if (FilesUtils.IsFileExists(filePath)){
				 www = new WWW(finalResourcePath);
            }else{
            	// file does not exists
				www = null;
            }
        }

		return www ;
    }

    /// <summary>
    /// Disposes the WWW and clears it; when www is already null it does nothing.
    /// </summary>
    public void freeWWWMemory()
    {
        if (null != this.www)
        {
            this.www.Dispose();
            this.www = null;
        }
    }
}
