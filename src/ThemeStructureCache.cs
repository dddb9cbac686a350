/*
 * Builds, from a ThemeStructure, the in-memory audio clips, textures, arrival curves, objects and
 * layout texts of one theme, and lets callers look them up. Loading starts in the constructor.
 * When the theme names an asset bundle, the bundle is requested first and the per-file downloads
 * are posted from its success callback; otherwise they are posted directly. Each finished download
 * is sorted by path type into one of the tables. A final dummy request then triggers the
 * completeness check, which posts the theme-loaded message with the result. All requests go
 * through MessageDispatcher, and results arrive only in the callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This contain all the sounds, textures, layouts, arrival curves and objects that represent a theme
/// </summary>
public class ThemeStructureCache
{
	/// <summary>
	/// Dictionaries
	/// </summary>
	ThemeStructure themeStructure;
	/// <summary>
	/// Audio is split between effects and musics by GlobalUtils.isIdentifierAFx and
	/// isIdentifierAMusic, applied to the file identifier.
	/// </summary>
	Dictionary<String, AudioClip> audioClipsFx = new Dictionary<String, AudioClip>();
	Dictionary<String, AudioClip> audioClipsMusics = new Dictionary<String, AudioClip>();
	Dictionary<String, Texture> textures = new Dictionary<String, Texture>();
	Dictionary<String, ArrivalCurve> arrivalCurves = new Dictionary<String, ArrivalCurve>();
	Dictionary<String, UnityEngine.Object> objects = new Dictionary<String, UnityEngine.Object>();
	/// <summary>
	/// Layouts are kept in arrival order as (name taken from the path, text) pairs rather than
	/// keyed, so duplicate names can coexist.
	/// </summary>
	List<Pair<String, String>> layouts = new List<Pair<String, String>>();
	
	/// <summary>
	/// Accessors
	/// </summary>
	public string themeIdentifier { get; private set; }
	/// <summary>
	/// Counts success callbacks, including ones whose file could not be stored, so it can exceed
	/// the number of stored items.
	/// </summary>
	public int countOfFilesDownloaded { get; private set; }

	
	/// <summary>
	/// Methods
	/// </summary>
	public AudioClip GetFx(String p_identifier)
	{
		// Each lookup returns null for an unknown identifier instead of throwing.
		AudioClip audioClip = null;
		audioClipsFx.TryGetValue(p_identifier, out audioClip);
		
		return audioClip;
	}
	public AudioClip GetMusic(String p_identifier)
	{
		AudioClip audioClip = null;
		audioClipsMusics.TryGetValue(p_identifier, out audioClip);
		
		return audioClip;
	}
	public Texture GetTexture(String p_identifier)
	{
		Texture texture = null;
		textures.TryGetValue(p_identifier, out texture);
		
		return texture;
	}
	public ArrivalCurve GetArrivalCurve(String p_identifier)
	{
		ArrivalCurve arrivalCurve = null;
		arrivalCurves.TryGetValue(p_identifier, out arrivalCurve);
		
		return arrivalCurve;
	}
	public UnityEngine.Object GetObject(String p_identifier)
	{
		UnityEngine.Object obj = null;
		objects.TryGetValue(p_identifier, out obj);
		return obj;
	}
	/// <summary>
	/// The index goes straight to the list, so it must be below GetLayouts().Count. The order is
	/// the order in which layout downloads completed.
	/// </summary>
	public String GetLayoutName(int p_index_0)
	{
		return layouts[p_index_0].First;
	}
	public String GetLayoutDescription(int p_index_0)
	{
		return layouts[p_index_0].Second;
	}
	public List<Pair<String, String>> GetLayouts()
	{
		return layouts;
	}
	
	/// <summary>
	/// Int and float values are read directly from the ThemeStructure rather than copied into this
	/// cache. They are available before any download finishes and survive FreeMemory.
	/// </summary>
	public bool GetIntValue(string p_identifier, out int p_value)
	{
		return themeStructure.GetIntValuesDictionary().TryGetValue(p_identifier, out p_value);
	}
	public bool GetFloatValue(string p_identifier, out float p_value)
	{
		return themeStructure.GetFloatValuesDictionary().TryGetValue(p_identifier, out p_value);
	}

	/// <summary>
	/// Loads every asset in the bundle, then posts the individual file requests.
	/// </summary>
	void OnAssetBundleLoadingSuccess(WWWIP p_wwwip)
	{
		if(p_wwwip.www.assetBundle != null)
		{
			p_wwwip.www.assetBundle.LoadAll();
		}
		
		LoadThemeFilesButAssetBundle();
	}
	/// <summary>
	/// Passing null makes the completeness check report failure without any file request being
	/// made.
	/// </summary>
	void OnAssetBundleLoadingFailed(WWWIP p_wwwip)
	{
		// No objects that need to be returned
		OnThemeFilesLoadingEntirelyFinished(null);
	}

	/// <summary>
	/// Posts one download per supported file, then a dummy request whose success and failure
	/// callbacks are both the completeness check, so that check receives a non-null WWWIP either
	/// way.
	/// </summary>
	void LoadThemeFilesButAssetBundle()
	{
		// Trigger downloads
		Dictionary<String, String>.Enumerator enumerator = themeStructure.GetFilesDictionary().GetEnumerator();
		// Only path types that OnThemeFileHasFinishedBeingLoaded can sort are requested. Others
		// are logged and never counted, which later makes the file-count comparison fail.
		while(enumerator.MoveNext())
		{
			string identifier = enumerator.Current.Key;
			string path = enumerator.Current.Value;
			
			if(GlobalUtils.isLayoutFile(path) || GlobalUtils.isAudioFile(path) || GlobalUtils.isTextureFile(path) || GlobalUtils.isUIObject(path) || GlobalUtils.isArrivalCurveFile(path) )
			{
				MessageDispatcher.Instance.postMessage( MessageDownloadFile.Create(new WWWIP(WWWIP.Type.TypeAssetFile, path, identifier), OnThemeFileHasFinishedBeingLoaded, OnThemeFileHasFailedToBeLoaded) );	
			}
			else
			{
				Debug.LogWarning("ThemeObjectsCache.buildFromThemeStructure() doesn't know what to do of file: " + path);
			}
		}
		
		// Fire "all objects are downloaded
		MessageDispatcher.Instance.postMessage( MessageDownloadFile.Create(new WWWIP(WWWIP.Type.TypeDummy, null, null), OnThemeFilesLoadingEntirelyFinished, OnThemeFilesLoadingEntirelyFinished) );
	}
	/// <summary>
	/// Routes a finished download by its path type, taking content from p_wwwip.assetBundle when
	/// one is attached and from the WWW response otherwise, and stores it under the file's
	/// identifier.
	/// </summary>
	void OnThemeFileHasFinishedBeingLoaded(WWWIP p_wwwip)
	{
		string path = p_wwwip.AjustedResourcePath;
		string identifier = p_wwwip.identifier;
		
		// Audio file
		if(GlobalUtils.isAudioFile(path))
		{
			AudioClip audioClip = null;
			
			if(p_wwwip.assetBundle != null)
			{
				string resourceNameForAssetBundle = p_wwwip.GetResourceNameForAssetBundle();
				audioClip = p_wwwip.assetBundle.Load(resourceNameForAssetBundle) as AudioClip;
			}
			else
			{
				audioClip = p_wwwip.www.GetAudioClip(false, false);
			}
				
			if(audioClip != null)
			{
				// An audio identifier that is neither an effect nor a music is logged and not
				// stored, yet still counted below.
				if(GlobalUtils.isIdentifierAFx(identifier))
				{							
					AddFx(identifier, audioClip);
				}
				else if(GlobalUtils.isIdentifierAMusic(identifier))
				{
					AddMusic(identifier, audioClip);
				}
				else
				{
					Debug.LogError("ThemeObjectsCache.OnThemeFileHasFailedToBeLoaded() audio file type uncertain: " + path);
				}
			}
			else
			{
				Debug.LogError("ThemeObjectsCache.OnThemeFileHasFailedToBeLoaded() audio file is null: " + path);
			}
		}
		// Layout File
		else if(GlobalUtils.isLayoutFile(path))
		{
			String layoutDescription = null;
			
			if(p_wwwip.assetBundle != null)
			{
				string resourceNameForAssetBundle = p_wwwip.GetResourceNameForAssetBundle();
				TextAsset asset = p_wwwip.assetBundle.Load(resourceNameForAssetBundle) as TextAsset;
				if(asset != null)
				{
					layoutDescription = asset.text;
				}
			}
			else
			{
				layoutDescription = p_wwwip.www.text;
			}
			
			// The layout is stored even when the text is null, for example when the bundle holds
			// no TextAsset of that name.
			AddLayoutDescription(path, layoutDescription);
		}
		// Texture File
		else if(GlobalUtils.isTextureFile(path))
		{
			// A 0x0 placeholder is passed in, and the texture returned by TexturesUtils is the one
			// stored.
			Texture texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
			texture = TexturesUtils.loadContentIntoTexture(p_wwwip, texture);
			
			AddTexture(identifier, texture);
		}
		// Arrival curve
		else if(GlobalUtils.isArrivalCurveFile(path))
		{
			String arrivalCurveDesc = null;

			if(p_wwwip.assetBundle != null)
			{
				string resourceNameForAssetBundle = p_wwwip.GetResourceNameForAssetBundle();
				TextAsset asset = p_wwwip.assetBundle.Load(resourceNameForAssetBundle) as TextAsset;
				if(asset != null)
				{
					arrivalCurveDesc = asset.text;
				}
			}
			else
			{
				arrivalCurveDesc = p_wwwip.www.text;
			}
			
			// A curve object is stored even when its data is missing or fails LoadFromString, so a
			// lookup returns a curve in both cases.
			ArrivalCurve arrivalCurve = new ArrivalCurve();
			if(arrivalCurveDesc != null)
			{
				if(arrivalCurve.LoadFromString(arrivalCurveDesc) == false)
				{
					Debug.LogError("ThemeObjectsCache.OnThemeFileHasFailedToBeLoaded() ArrivalCurve with buggy data: " + path);
				}
			}
			else
			{
				Debug.LogError("ThemeObjectsCache.OnThemeFileHasFailedToBeLoaded() ArrivalCurve is null: " + path);
			}
			
			AddArrivalCurve(identifier, arrivalCurve);
		}
		// UI Object
		else if(GlobalUtils.isUIObject(path))
		{
			if(p_wwwip.assetBundle != null)
			{
				string resourceNameForAssetBundle = p_wwwip.GetResourceNameForAssetBundle();
				UnityEngine.Object obj = p_wwwip.assetBundle.Load(resourceNameForAssetBundle);
				AddObject(identifier, obj);
			}
			else if(p_wwwip.www != null)
			{
				// Without a bundle, the object is loaded from Resources under the bundle resource
				// name and a copy made by Instantiate is stored; bundle objects are stored as
				// loaded.
				string pathInResources = p_wwwip.GetResourceNameForAssetBundle();
				UnityEngine.Object resourceObject = Resources.Load(pathInResources);
				if(resourceObject != null)
				{
					AddObject(identifier, UnityEngine.Object.Instantiate(resourceObject));
				}
				else
				{
					Debug.LogError("ThemeObjectsCache.OnThemeFileHasFinishedBeingLoaded() Objects outside an AssetBundle should be in the Resources folder ! " + path);
				}
			}
			else
			{
				Debug.LogError("ThemeObjectsCache.OnThemeFileHasFinishedBeingLoaded() Objects should be in asset bundle and it is not ! " + path);
			}
		}
		else
		{
			Debug.LogError("ThemeObjectsCache.OnThemeFileHasFinishedBeingLoaded() doesn't know how to handle file: " + path);
		}
		
		// Incremented on every success callback, whichever branch ran.
		++countOfFilesDownloaded;
	}
	/// <summary>
	/// Failures are only logged; the missing increment makes the final check report failure.
	/// </summary>
	void OnThemeFileHasFailedToBeLoaded(WWWIP p_wwwip)
	{
		Debug.LogError("ThemeObjectsCache.OnThemeFileHasFailedToBeLoaded() couldn't open file: " + p_wwwip.AjustedResourcePath);
	}
	/// <summary>
	/// Success needs a non-null WWWIP, at least one download, and a stored-item total equal to both
	/// the callback count and the theme's file count. With 5 files where one clip's identifier is
	/// neither fx nor music, the count reaches 5 but only 4 items are stored, so the result is
	/// false. The asset bundle release is posted before the theme-loaded message.
	/// </summary>
	void OnThemeFilesLoadingEntirelyFinished(WWWIP p_wwwip)
	{
		int totalOfObjects = GetCountOfFiles();
		bool allIsGood = p_wwwip != null && countOfFilesDownloaded != 0 && countOfFilesDownloaded == totalOfObjects
			&& totalOfObjects == themeStructure.GetFilesDictionary().Count;
		
		// Release asset bundles
		MessageDispatcher.Instance.postMessage(MessageUnloadAssetBundles.Create());
		
		// Fire event "theme loaded"
		MessageDispatcher.Instance.postMessage(MessageThemeLoaded.Create(allIsGood));		
	}

	/// <summary>
	/// Each Add method keeps the first item for an identifier and logs any later one. That leaves
	/// the stored total below the download count, so the completeness check fails.
	/// </summary>
	void AddFx(string p_identifier, AudioClip p_audioClip)
	{
		if(audioClipsFx.ContainsKey(p_identifier))
		{
			Debug.LogError("ThemeObjectsCache.AddFx(): already existing identifier: " + p_identifier);
		}
		else
		{
			audioClipsFx.Add(p_identifier, p_audioClip);
		}
	}
	void AddMusic(string p_identifier, AudioClip p_audioClip)
	{
		if(audioClipsMusics.ContainsKey(p_identifier))
		{
			Debug.LogError("ThemeObjectsCache.AddMusic(): already existing identifier: " + p_identifier);
		}
		else
		{
			audioClipsMusics.Add(p_identifier, p_audioClip);
		}
	}
	void AddTexture(string p_identifier, Texture p_texture)
	{
		if(textures.ContainsKey(p_identifier))
		{
			Debug.LogError("ThemeObjectsCache.AddTexture(): already existing identifier: " + p_identifier);
		}
		else
		{
			textures.Add(p_identifier, p_texture);
		}
	}
	void AddArrivalCurve(string p_identifier, ArrivalCurve p_curve)
	{
		if(arrivalCurves.ContainsKey(p_identifier))
		{
			Debug.LogError("ThemeObjectsCache.AddArrivalCurve(): already existing identifier: " + p_identifier);
		}
		else
		{
			arrivalCurves.Add(p_identifier, p_curve);
		}
	}
	void AddObject(string p_identifier, UnityEngine.Object p_obj)
	{
		if(objects.ContainsKey(p_identifier))
		{
			Debug.LogError("ThemeObjectsCache.AddObject(): already existing identifier: " + p_identifier);
		}
		else
		{
			objects.Add(p_identifier, p_obj);
		}
	}
	/// <summary>
	/// The name comes from FilesUtils.ExtractLayoutNameFromPath, and repeated names are not
	/// checked.
	/// </summary>
	void AddLayoutDescription(String p_path, String p_description)
	{
		layouts.Add(new Pair<String, String>(FilesUtils.ExtractLayoutNameFromPath(p_path), p_description));
	}
	
	/// <summary>
	/// Reports whether an effect is loaded and logs an error when it is not; the music and texture
	/// variants below work the same way.
	/// </summary>
	protected bool NeedFx(String p_identifier)
	{
		bool needed = GetFx(p_identifier) != null;
		if(needed == false)
		{
			// Log
			Debug.LogError("ThemeObjectsCache.NeedFx() fx not available: "	+ p_identifier);
		}
		return needed;
	}
	protected bool NeedMusic(String p_identifier)
	{
		bool needed = GetMusic(p_identifier) != null;
		if(needed == false)
		{
			// Log
			Debug.LogError("ThemeObjectsCache.NeedMusic() fx not available: " + p_identifier);
		}
		return needed;
	}
	protected bool NeedTexture(String p_identifier)
	{
		bool needed = GetTexture(p_identifier) != null;
		if(needed == false)
		{
			// Log
			Debug.LogError("ThemeObjectsCache.NeedTexture() fx not available: " + p_identifier);
		}
		return needed;
	}
	
	
	/// <summary>
	/// Clears all loaded content and the download count, then asks Unity to unload unused assets
	/// and the GC to collect. The ThemeStructure, its value tables and themeIdentifier are kept.
	/// </summary>
	public void FreeMemory()
	{
		countOfFilesDownloaded = 0;
		audioClipsFx.Clear();
		audioClipsMusics.Clear();
		textures.Clear();
		arrivalCurves.Clear();
		objects.Clear();
		layouts.Clear();
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	/// <summary>
	/// Sums the stored items across all content tables, layouts included, for comparison with the
	/// download count.
	/// </summary>
	private int GetCountOfFiles()
	{
		int numOfFx = audioClipsFx.Count;
		int numOfMusics = audioClipsMusics.Count;
		int numOfObjects = objects.Count;
		int numOfArrivalCurves = arrivalCurves.Count;
		int numOfTexture = textures.Count;
		
		int numOfOtherFiles = layouts.Count;
		
		int totalOfObjects = numOfFx + numOfMusics + numOfTexture + numOfOtherFiles + numOfArrivalCurves + numOfObjects;
		return totalOfObjects;
	}

	/// <summary>
	/// Loading starts immediately, so callers learn the outcome only through the theme-loaded
	/// message.
	/// </summary>
	public ThemeStructureCache(ThemeStructure p_description, string p_themeIdentifier)
	{
		// Runs first so the tables and the count start empty.
		FreeMemory();
		
		themeStructure = p_description;
		
		if(themeIdentifier != null)
		{
			UnityEngine.Debug.LogError("ThemeObjectsCache.buildFromThemeStructure(): already built!");
		}
		else
		{
			themeIdentifier = p_themeIdentifier;
			
			// An invalid description skips every download and goes straight to a completeness
			// check that reports failure.
			if(p_description.isValid())
			{
				string assetBundle = p_description.GetAssetBundle();
				if(assetBundle != null && assetBundle.Length > 0)
				{
					// Extract the list of identifiers for the files to load
					List<string> filesIdentifiers = new List<string>(p_description.GetFilesDictionary().Count);
					// The bundle request receives each entry's path, which is the dictionary
					// value.
					foreach(KeyValuePair<string, string> entry in p_description.GetFilesDictionary())
					{
						filesIdentifiers.Add(entry.Value);
					}
					
					// Load asset bundle
					MessageDispatcher.Instance.postMessage( MessageDownloadAssetBundle.Create(new WWWIP(WWWIP.Type.TypeAssetFile, assetBundle, assetBundle),
					                                                                          OnAssetBundleLoadingSuccess, 
					                                                                          OnAssetBundleLoadingFailed,
					                                                                          filesIdentifiers));	
				}
				else
				{
					LoadThemeFilesButAssetBundle();
				}
			}
			else
			{
				OnThemeFilesLoadingEntirelyFinished(null);
			}
		}
	}
}
