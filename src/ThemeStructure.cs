/*
 * Parses a theme description JSON object into author data, per-language infos, a file table and
 * named int and float values, and OnIsValid reports whether the result is complete. The
 * constructor does all the parsing once, through JSONBuilder helpers that fill out parameters and
 * return whether the child was found. Missing fields keep their defaults, and problems are logged
 * with logParseError rather than thrown. ThemeStructureCache reads the file table to decide what
 * to download, and reads the value tables through its GetIntValue and GetFloatValue. The constants
 * are shared identifiers; this class itself checks only PREVIEW_IMAGE_NAME and ICON_IMAGE_NAME.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ThemeStructure : JSONBuilder
{
	/// <summary>
	/// Constants
	/// </summary>
	public static readonly String BACKGROUND_IMAGES_COUNT = "BACKGROUND_IMAGES_COUNT";
	public static readonly String ARRIVAL_CURVES_COUNT = "ARRIVAL_CURVES_COUNT";
	public static readonly String BACKGROUND_FX_COUNT = "BACKGROUND_FX_COUNT";
	public static readonly String BACKGROUND_MUSIC_COUNT = "BACKGROUND_MUSIC_COUNT";
	public static readonly String TILES_LIGHT_INTENSITY = "TILES_LIGHT_INTENSITY";
	public static readonly String SYMBOLS_LIGHT_INTENSITY = "SYMBOLS_LIGHT_INTENSITY";
	public static readonly String SYMBOLS_LIGHT_BUMP_RX = "SYMBOLS_LIGHT_BUMP_RX";
	public static readonly String SYMBOLS_LIGHT_BUMP_RY = "SYMBOLS_LIGHT_BUMP_RY";
	public static readonly String SYMBOLS_LIGHT_BUMP_DELTA = "SYMBOLS_LIGHT_BUMP_DELTA";
	
	// Fx events
	public static readonly String GAMEEVENT_FX_GAME_IS_LOST = "GAMEEVENT_FX_GAME_IS_LOST";
	public static readonly String GAMEEVENT_FX_GAME_IS_WON = "GAMEEVENT_FX_GAME_IS_WON";
	/// <summary>
	/// The button scripts pass this key to ThemeManager.GetThemeFx for their click sound.
	/// </summary>
	public static readonly String GAMEEVENT_FX_HIGH_SELECTION = "GAMEEVENT_FX_HIGH_SELECTION";
	public static readonly String GAMEEVENT_FX_TILE_MOUSE_OVER = "GAMEEVENT_FX_TILE_MOUSE_OVER";
	public static readonly String GAMEEVENT_FX_TILES_ASSOCIATION = "GAMEEVENT_FX_TILES_ASSOCIATION";
	public static readonly String GAMEEVENT_FX_TILES_COMBO = "GAMEEVENT_FX_TILES_COMBO";
	public static readonly String GAMEEVENT_FX_WRONG_ACTION = "GAMEEVENT_FX_WRONG_ACTION";

	// Base identifiers
	public static readonly String BACKGROUND_FX_PREFIX = "BACKGROUND_FX_";
	public static readonly String BACKGROUND_MUSIC_PREFIX = "BACKGROUND_MUSIC_";
	public static readonly String BACKGROUND_IMAGE_PREFIX = "BACKGROUND_IMAGE_";
	public static readonly String LAYOUT_IDENTIFIER_PREFIX = "LAYOUT_";
	public static readonly String ARRIVAL_CURVE_IDENTIFIER_PREFIX = "ARRIVAL_CURVE_";
	public static readonly String TILES_DIFFUSE = "TILES_DIFFUSE";
	public static readonly String TILES_BUMP = "TILES_BUMP";
	public static readonly String TILES_BACKGROUND_DIFFUSE = "TILES_BACKGROUND_DIFFUSE";
	public static readonly String TILES_BACKGROUND_BUMP = "TILES_BACKGROUND_BUMP";
	public static readonly String UI_ATLAS = "UI_ATLAS";
	
	// Special
	public static readonly String PREVIEW_IMAGE_NAME = "preview.jpg";
	/// <summary>
	/// The constructor expects the icon entry to equal this name, and the preview entry to equal
	/// PREVIEW_IMAGE_NAME; a mismatch is only logged.
	/// </summary>
	public static readonly String ICON_IMAGE_NAME = "icon.png";
	
	/// <summary>
	/// Members
	/// </summary>
	float version;
	string authorName;
	string authorEmail;
	string httpFilesRoot;
	string preview;
	string icon;
	int approxSizeInKb;
	String assetBundle;
	/// <summary>
	/// Maps a language code to a (name, description) pair; the first entry for a language is kept,
	/// and either string may be null.
	/// </summary>
	Dictionary<String, KeyValuePair<String, String>> infos = new Dictionary<String, KeyValuePair<String, String>>();
	/// <summary>
	/// Maps a file identifier to its path. It holds only entries that have both fields, and for
	/// audio only paths the platform can play.
	/// </summary>
	Dictionary<String, String> files = new Dictionary<string, string>();
	/// <summary>
	/// Filled from "intvalues" entries that have both a string k and an int v; the first value for
	/// a key is kept.
	/// </summary>
	Dictionary<String, int> intValues = new Dictionary<String, int>();
	/// <summary>
	/// Same rules as intValues, with v read as a float.
	/// </summary>
	Dictionary<String, float> floatValues = new Dictionary<String, float>();

	/// <summary>
	/// Constructor
	/// </summary>
	public ThemeStructure(string p_url, JSONObject p_o) : base("ThemeDescription", p_url)
	{
		// A null object leaves every field at its default, so OnIsValid then fails on the zero
		// version.
		if(p_o != null)
		{
			JSONObject themeDescriptionObject;
			// Every field sits under the "theme description" child; without it nothing is parsed.
			if(getChild(p_o, "theme description", out themeDescriptionObject))
			{
				//version
				getChildFloat(themeDescriptionObject, "version", out version);
				
				// Infos
				JSONObject infosObj;
				List<JSONObject> informations;
				// The infos array is nested under a second "infos" key inside the infos object,
				// and all three conditions must hold before any entry is read.
				if(getChild(themeDescriptionObject, "infos", out infosObj) &&
				   getArray(infosObj, "infos", out informations) &&
				   informations != null)
				{		
					int numOfInfos = informations.Count;
					for(int i = 0; i < numOfInfos; i++)
					{
						JSONObject infoObj = informations[i];
						string lang;
						getChildString(infoObj, "lang", out lang);
						string name;
						getChildString(infoObj, "name", out name);
						string desc;
						getChildString(infoObj, "desc", out desc);
						// An entry without a lang is dropped without a log. A repeated lang is
						// logged and the earlier entry kept.
						if(lang != null)
						{
							if(infos.ContainsKey(lang))
							{
								logParseError("Duplicated infos lang: " + lang);
							}
							else
							{
								infos.Add(lang, new KeyValuePair<String, String>(name, desc));
							}
						}
					}
				}
				
				// Author informations
				getChildString(themeDescriptionObject, "author_name", out authorName);
				getChildString(themeDescriptionObject, "author_mail", out authorEmail);
				
				// Http root files
				getChildString(themeDescriptionObject, "http_files_root", out httpFilesRoot);
				
				// preview
				getChildString(themeDescriptionObject, "preview", out preview);
				// The check only logs; the value is stored either way, and OnIsValid only requires
				// it to be non-empty.
				if(preview != PREVIEW_IMAGE_NAME)
				{
					logParseError("preview should be: " + PREVIEW_IMAGE_NAME);
				}
				
				// Approx size
				getChildInt(themeDescriptionObject, "approx_size_in_kb", out approxSizeInKb);
				
				// icon
				getChildString(themeDescriptionObject, "icon", out icon);
				if(icon != ICON_IMAGE_NAME)
				{
					logParseError("icon should be: " + ICON_IMAGE_NAME);
				}
				
				// Asset bundle
				getChildString(themeDescriptionObject, "asset_bundle", out assetBundle);
				
				// Files
				JSONObject filesObj;
				List<JSONObject> filesArray;
				// Unlike infos, the "files" child is itself the array, read with getArray on the
				// child object.
				if(getChild(themeDescriptionObject, "files", out filesObj) &&
				   filesObj.getArray(out filesArray) &&
				   filesArray != null)
				{		
					int numOfFiles = filesArray.Count;
					for(int i = 0; i < numOfFiles; i++)
					{
						JSONObject fileObj = filesArray[i];
						string path;
						// A file without a path is skipped. An audio path the platform cannot play
						// is dropped before its id is read, so it never reaches the file table or
						// the downloads.
						if( getChildString(fileObj, "path", out path) )
						{
							bool isAnAudioFile = GlobalUtils.isAudioFile(path);
							
							if(isAnAudioFile == false || GlobalUtils.isAudioFileCompatibleWithPlateform(path))
							{
								string identifier;
								getChildString(fileObj, "id", out identifier);
								
								// An entry without an id is dropped even if its path is usable.
								if(identifier != null)
								{
									// Check for duplicate identifier
									if(files.ContainsKey(identifier))
									{
										logParseError("Duplicated file ID: " + identifier);
									}
									else
									{
										files.Add(identifier, path);
									}
								}
							}
						}
					}
				}
				
				// Int values
				JSONObject intValuesObj;
				List<JSONObject> intValuesArray;
				if(getChild(themeDescriptionObject, "intvalues", out intValuesObj) &&
				   intValuesObj.getArray(out intValuesArray) &&
				   intValuesArray != null)
				{		
					int numOfValues = intValuesArray.Count;
					for(int i = 0; i < numOfValues; i++)
					{
						JSONObject keyValuePairObj = intValuesArray[i];
						string key;
						int value;
						// Both k and v must parse, and && skips reading v when k is missing. A
						// malformed pair is skipped without a log.
						if( getChildString(keyValuePairObj, "k", out key) &&		getChildInt(keyValuePairObj, "v", out value) )
						{
							// Check for duplicate identifier
							if(intValues.ContainsKey(key))
							{
								logParseError("Duplicated file ID: " + key);
							}
							else
							{
								intValues.Add(key, value);
							}
						}
					}
				}
				
				// Float values
				JSONObject floatValuesObj;
				List<JSONObject> floatValuesArray;
				if(getChild(themeDescriptionObject, "floatvalues", out floatValuesObj) &&
				   floatValuesObj.getArray(out floatValuesArray) &&
				   floatValuesArray != null)
				{		
					int numOfValues = floatValuesArray.Count;
					for(int i = 0; i < numOfValues; i++)
					{
						JSONObject keyValuePairObj = floatValuesArray[i];
						string key;
						float value;
						// Same rule as the int values, with v read as a float.
						if( getChildString(keyValuePairObj, "k", out key) &&		getChildFloat(keyValuePairObj, "v", out value) )
						{
							// Check for duplicate identifier
							if(floatValues.ContainsKey(key))
							{
								logParseError("Duplicated file ID: " + key);
							}
							else
							{
								floatValues.Add(key, value);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Methods
	/// </summary>
	protected override bool OnIsValid ()
	{
		// Every check runs without an early return, and any failure clears the flag. For example,
		// a theme with version 1.2 and every field filled in is still invalid if the author email
		// has no '@'.
		bool isValid = true;
		if(version <= 0.0f)
		{
			isValid = false;
		}
		if(infos.Count <= 0)
		{
			isValid = false;
		}
		if(authorName == null || authorName.Length < 1)
		{
			isValid = false;
		}
		if(authorEmail == null || !authorEmail.Contains("@"))
		{
			isValid = false;
		}
		if(httpFilesRoot == null || httpFilesRoot.Length < 1)
		{
			isValid = false;
		}
		if(preview == null || preview.Length < 1)
		{
			isValid = false;
		}
		if(icon == null || icon.Length < 1)
		{
			isValid = false;
		}
		if(approxSizeInKb <= 0)
		{
			isValid = false;
		}
		// An empty file table fails validation, so a valid theme always has at least one file for
		// ThemeStructureCache to load.
		if(files.Count == 0)
		{
			isValid = false;
		}
		return isValid;
	}

	/// <summary>
	/// Accessors
	/// </summary>
	public int GetApproxSizeInKb(){ return approxSizeInKb; }
	public String GetAssetBundle(){ return assetBundle; }
	public string GetAuthorEmail(){ return authorEmail; }
	public string GetAuthorName(){ return authorName; }
	/// <summary>
	/// Returns the live dictionary, so changes made by a caller alter this structure's data.
	/// </summary>
	public Dictionary<String, string> GetFilesDictionary(){ return files; }
	public Dictionary<String, int> GetIntValuesDictionary(){ return intValues; }
	public Dictionary<String, float> GetFloatValuesDictionary(){ return floatValues; }
	/// <summary>
	/// Resolves httpFilesRoot against GlobalUtils.SERVER_PATH_FOR_STATS_PAGES by standard URI
	/// rules. An absolute httpFilesRoot replaces the base. A relative one replaces the base's last
	/// path segment unless the base ends with a slash.
	/// </summary>
	public string GetHttpFilesRoot(){ return new Uri(new Uri(GlobalUtils.SERVER_PATH_FOR_STATS_PAGES), httpFilesRoot).ToString(); }
	public string GetIcon(){ return icon; }
	public Dictionary<String, KeyValuePair<String, String>> GetInfos(){ return infos; }
	public string GetPreview(){ return preview; }
	public float GetVersion(){ return version; }
}
