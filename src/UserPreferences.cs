/*
 * Stores the game's settings in Unity PlayerPrefs through static getters and setters, keeping most
 * values in private static fields after the first read so later reads skip PlayerPrefs. Each
 * cached value starts at null or a sentinel such as -10 that no stored value should equal, and the
 * getter loads from PlayerPrefs only while that sentinel is still present; each setter updates the
 * field and PlayerPrefs together. Player definitions are stored as strings under the four fixed
 * player ids, and only those ids are accepted. A device identifier is built once and then kept,
 * and the registration state lives as a number whose low six bits mark it as registered.
 */
using UnityEngine;
using System;



/// <summary>
/// This class provides specific player preferences access.
/// </summary>
public class UserPreferences {
#region Public constants
	
	/// <summary>
	/// Current game version. This number is different from the version of the .apk file.
	/// </summary>
	public static readonly string VERSION = "5.65" ; 

	/// <summary>
	/// Key name for the theme registry key.
	/// </summary>
	public static readonly string KEY_THEME = "THEME";
	/// <summary>
	/// Default value for the theme.
	/// </summary>
	public static readonly string THEME_DEFAULT = "asian";
	
	/// <summary>
	/// Key name for the current langage registry key.
	/// </summary>
	public static readonly string KEY_CURRENT_LANGUAGE = "CURRENT_LANGUAGE";
	/// <summary>
	/// Default value for the current language.
	/// </summary>
	public static readonly string CURRENT_LANGUAGE_DEFAULT = "english";
	
	/// <summary>
	/// Key name for the view id registry key.
	/// </summary>
	public static readonly string KEY_VIEW_ID = "KEY_VIEW_ID";
	
	/// <summary>
	/// Key name for the current player registry key.
	/// </summary>
	public static readonly string KEY_CURRENT_PLAYER = "CURRENT_PLAYER";
	/// <summary>
	/// Default value for the current player.
	/// </summary>
	public static readonly string CURRENT_PLAYER_DEFAULT = "PLAYER_0";
	
	/// <summary>
	/// Did we sent information about this device (aka registration) to the server ?
	/// </summary>
	public static readonly string NEED_TO_SEND_REGISTRATION = "NEED_TO_SEND_REG";
	
	/// <summary>
	/// Some context players strings.
	/// </summary>
	public static readonly string IDENTIFIER_PLAYER_0 = "PLAYER_0";
	/// <summary>
	/// Each of the four player ids is also the PlayerPrefs key under which that player's definition
	/// string is stored, and IsPlayerRecognized accepts only these four.
	/// </summary>
	public static readonly string IDENTIFIER_PLAYER_1 = "PLAYER_1";
	public static readonly string IDENTIFIER_PLAYER_2 = "PLAYER_2";
	public static readonly string IDENTIFIER_PLAYER_3 = "PLAYER_3";
	
	/// <summary>
	/// Key name for the system unique registry key.
	/// This key contains an ID used to differenciate each system,
	/// generated from the very first execution of the game.
	/// </summary>
	public static readonly string KEY_UNIQUE_IDENTIFIER = "UNIQUE_IDENTIFIER";
	
	
	/// <summary>
	/// Is game CD registered.
	/// </summary>
	public static readonly string IS_REGISTERED = "LAST_SYS_ERROR_ID";
	/// <summary>
	/// Both flags are stored as ints where any non-zero value means true.
	/// </summary>
	public static readonly string IS_FIRST_TIME_GAME_LAUNCHED = "IS_FIRST_TIME_GAME_LAUNCHED";	
	public static readonly string HAS_RATE_GAME = "HAS_RATE_GAME";
	
	/// <summary>
	/// Key name for the last layout last played index from back office.
	/// </summary>
	public static readonly string KEY_LAST_LAYOUT_PLAYED_INDEX = "LAST_LAYOUT_PLAYED_INDEX";
	/// <summary>
	/// Default value for the the last layout last played index from back office.
	/// </summary>
	public static readonly int LAST_LAYOUT_PLAYED_INDEX_DEFAULT = 0;
	
	/// <summary>
	/// Key name for the last layout played CRC from back office.
	/// </summary>
	public static readonly string KEY_LAST_LAYOUT_PLAYED_CRC = "LAST_LAYOUT_PLAYED_CRC";
	/// <summary>
	/// Default value for the the layout played CRC from back office.
	/// </summary>
	public static readonly int LAST_LAYOUT_PLAYED_CRC_DEFAULT = 0 ;
	
	
	/// <summary>
	/// Key name for the last layout last played name from back office.
	/// </summary>
	public static readonly string KEY_LAST_LAYOUT_PLAYED_NAME = "LAST_LAYOUT_PLAYED_NAME";
	/// <summary>
	/// Default value for the the last layout last played name from back office.
	/// </summary>
	public static readonly string LAST_LAYOUT_PLAYED_NAME_DEFAULT = "Last layout played name is unknown" ;
	
	/// <summary>
	/// Key name for the last theme last played from back office.
	/// </summary>
	public static readonly string KEY_LAST_THEME_PLAYED = "LAST_THEME_PLAYED";
	/// <summary>
	/// Default value for the the last theme last played from back office.
	/// </summary>
	public static readonly string LAST_THEME_PLAYED_DEFAULT = "Last theme played is unknown";
	
	
	/// <summary>
	/// Key name for the last difficulty last played from layout selection popup.
	/// </summary>
	public static readonly string KEY_LAST_DIFFICULTY_PLAYED = "LAST_DIFFICULTY_PLAYED";
	/// <summary>
	/// Default value for the the last difficulty last played from layout selection popup.
	/// </summary>
	public static readonly int LAST_DIFFICULTY_PLAYED_DEFAULT = (int)StatisticEntry.Difficulty.DIFFICULTY_NORMAL ;
	
	/// <summary>
	/// Key name for the last fx played from options.
	/// </summary>
	public static readonly string LAST_FX_VOLUME = "LAST_FX_VOLUME";
	
	/// <summary>
	/// Key name for the last music played from options.
	/// </summary>
	public static readonly string LAST_MUSIC_VOLUME = "LAST_MUSIC_VOLUME";
	
	/// <summary>
	/// Key name for the last setting of dialog saying if score with be shown when changing layout 
	/// </summary>
	public static readonly string LAST_DIALOG_CHANGE_LAYOUT_SHOW_SCORE = "LAST_DIALOG_CHANGE_LAYOUT_SHOW_SCORE";
	
	/// <summary>
	/// The theme name is appended to this prefix to form one lighting key per theme.
	/// </summary>
	public static readonly string LIGHTING_FOR_THEME_ = "LIGHTING_FOR_THEME_";

#endregion

#region Public cache registry variables
	/// <summary>
	/// Unique identifier from registry cache.
	/// </summary>
	private static string _cacheUniqueIdentifier = null ;
	
	/// <summary>
	/// Version from registry cache.
	/// </summary>
	private static string _cacheVersion = null ;
	
	/// <summary>
	/// Unity version from registry cache.
	/// </summary>
	private static string _cacheUnityVersion = null ;

	/// <summary>
	/// Hack mode.
	/// </summary>
	private static bool _isHackMode = false ;
	
	/// <summary>
	/// Currently selected player.
	/// </summary>
	private static string _cacheCurrentPlayerID = null ;
	
	/// <summary>
	/// Currently selected theme.
	/// </summary>
	private static string _cacheCurrentTheme = null ;
	
	/// <summary>
	/// Currently selected language or null if not set.
	/// </summary>
	private static string _cacheCurrentLanguage = null ;
	
	/// <summary>
	/// Layout DB id cache.
	/// </summary>
	private static int _cacheLastLayoutPlayed = -10 ; // this value must be different than default values
	
	/// <summary>
	/// Layout DB crc cache.
	/// </summary>
	private static int _cacheLastLayoutPlayedCRC = -999999 ; // this value must be different than default values
	
	/// <summary>
	/// Layout DB name cache.
	/// </summary>
	private static string _cacheLastLayoutPlayedName = null ;
	
	/// <summary>
	/// Last difficulty played cache.
	/// </summary>
	private static StatisticEntry.Difficulty _cacheDifficulty = StatisticEntry.Difficulty.DIFFICULTY_UNDEFINED ;
	
	/// <summary>
	/// Last Fx volume played cache.
	/// </summary>
	private static int _cacheLastFxVolume = -10 ; // this value must be different than default values
	
	/// <summary>
	/// Last music volume played cache.
	/// </summary>
	private static int _cacheLastMusicVolume = -10 ; // this value must be different than default values
	
	/// <summary>
	/// Last shown score dialog since startup.
	/// </summary>
	private static int _cacheIsDialogChangeLayoutShowsScore = -1 ; // this value must be different than default values
#endregion
	
	/// <summary>
	/// A ref to the corresponding instance.
	/// </summary>
	private static readonly UserPreferences instance = new UserPreferences();
	
	/// <summary>
	/// Provide access to the unique object.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static UserPreferences Instance {
		// The class has no instance state in this file, so this object gives the same access as
		// the static members it sits beside.
		get { return instance; }
	}
	
	/// <summary>
	/// Private constructor.
	/// </summary>
	private UserPreferences () {}

	/// <summary>
	/// generate and return identifier of system. Used to have unique "key"
	/// for each device.
	/// </summary>
	/// <returns></returns>
	public static string GetUniqueIdentifier() {
		// A null cache means PlayerPrefs has not been read yet in this run; afterwards the stored
		// or freshly built value is returned without touching PlayerPrefs.
		if (_cacheUniqueIdentifier == null) {
            _cacheUniqueIdentifier = PlayerPrefs.GetString(KEY_UNIQUE_IDENTIFIER);
			// PlayerPrefs.GetString returns an empty string for a missing key, so a zero length
			// means no identifier has ever been saved on this device.
			if (_cacheUniqueIdentifier.Length == 0) { // not already defined
                // Compute system identifier
				DateTime dt_1970_1_1 = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
				// Elapsed seconds since that fixed instant, formatted below as hex after rounding
				// to an int.
				double timeSinceEpoch = (DateTime.UtcNow - dt_1970_1_1).TotalSeconds;
                // Application.systemLanguage is an enum, so this yields its member name, such as
                // "English".
                string language = Application.systemLanguage.ToString();
				if(language == null)
					language = string.Empty;
				// Language names longer than eight characters are cut, so "Portuguese" becomes
				// "Portugue".
				if (language.Length > 8) {
					language = language.Substring(0, 8);
				}
                // The identifier joins five dash-separated parts: hex seconds, hex of Time.time in
                // microseconds since startup, a hex random number below 1000000000, the platform
                // number from GetPlateform and the language; for example
                // "5F3A1B2C-1E8480-2A3B4C5D-1-English".
                _cacheUniqueIdentifier = String.Format("{0:X}", Convert.ToInt32(timeSinceEpoch)) + "-"
                                        + String.Format("{0:X}", Convert.ToInt64(Time.time * 1000000)) + "-"
                                        + String.Format("{0:X}", new System.Random().Next(1000000000)) + "-"
                                        + GetPlateform() + "-"
                                        + language;
                // Truncate it!
                if (_cacheUniqueIdentifier.Length > 29) {
                    // Only the first 29 characters are kept and saved, so the language, and with
                    // long hex parts even the platform, can be cut off.
                    _cacheUniqueIdentifier = _cacheUniqueIdentifier.Substring(0, 29);
                }
                // Save it
                PlayerPrefs.SetString(KEY_UNIQUE_IDENTIFIER, _cacheUniqueIdentifier);
			}
		}

		// Once saved, the same value is returned on every later launch because the empty check
		// above fails.
		return _cacheUniqueIdentifier;
	}

	/// <summary>
	/// Check if the unique identifier is stored in the preferences.
	/// </summary>
	/// <returns></returns>
	public static bool IsUniqueIdentifierSet() {
		// Checks PlayerPrefs directly, so it reports true even before GetUniqueIdentifier has
		// filled the cache in this run.
		return PlayerPrefs.HasKey(KEY_UNIQUE_IDENTIFIER);
	}

    /// <summary>
    /// Get the current version.
    /// </summary>
    /// <returns>the actual version of the game</returns>
    public static string GetVersion() {
        // If SetVersionIntoRegistry has never run, this caches and returns the empty string
        // PlayerPrefs gives for a missing key.
        if (_cacheVersion == null) {
            _cacheVersion = PlayerPrefs.GetString("VERSION");
        }
        return _cacheVersion;
    }

    /// <summary>
    /// Set the actual version (the .apk version) in the registry !
    /// </summary>
    public static void SetVersionIntoRegistry() {
		// Writes the constant VERSION, not a caller value, so after this GetVersion equals
		// VERSION.
		_cacheVersion = VERSION;
		PlayerPrefs.SetString("VERSION", VERSION);
	}
    
    /// <summary>
    /// Get the unity version.
    /// </summary>
    /// <returns>the actual version of the game</returns>
    public static string GetUnityVersion() {
        if (_cacheUnityVersion == null) {
			// Unlike GetVersion, a missing key falls back to GlobalUtils.UNITY_VERSION_FOR_BUNDLES
			// rather than an empty string.
			_cacheUnityVersion = PlayerPrefs.GetString("UNITY_VERSION", GlobalUtils.UNITY_VERSION_FOR_BUNDLES);
        }
        return _cacheUnityVersion;
    }

    /// <summary>
    /// Set the actual version (the .apk version) in the registry !
    /// </summary>
    public static void SetUnityVersionIntoRegistry() {
		// Cache and PlayerPrefs both receive the same constant, so GetUnityVersion returns it from
		// now on.
		_cacheUnityVersion = GlobalUtils.UNITY_VERSION_FOR_BUNDLES;
		PlayerPrefs.SetString("UNITY_VERSION", GlobalUtils.UNITY_VERSION_FOR_BUNDLES);
	}

    /// <summary>
    /// Is game in hack mode enabled.
    /// </summary>
    /// <returns></returns>
    public static bool IsHackMode() {
		// Only held in memory and never written to PlayerPrefs, so it resets to false on each
		// launch.
		return _isHackMode;
	}

    /// <summary>
    /// Set as enabled the hack mode.
    /// </summary>
    /// <param name="p_hackMode">if true hack mode is enabled</param>
    public static void SetHackMode(bool p_hackMode) {
		_isHackMode = p_hackMode;
	}

    /// <summary>
    /// Did we need to send to the server the registration.
    /// </summary>
    /// <returns></returns>
    public static bool IsNeedToSendRegistration() {
		// Defaults to 0, so until SetNeedToSendRegistration(true) is called this reports false.
		return (PlayerPrefs.GetInt(NEED_TO_SEND_REGISTRATION, 0) != 0);
	}
	
    /// <summary>
    /// Set the need to resend a registration.
    /// </summary>
    /// <param name="p_value"></param>
    public static void SetNeedToSendRegistration(bool p_value) {
		// Stored as 1 or 0 because PlayerPrefs holds ints, not bools.
		PlayerPrefs.SetInt(NEED_TO_SEND_REGISTRATION, p_value == true ? (int)1 : (int)0);
	}
	
	/// <summary>
	/// Must be called when game is first launched. By default game is unset
	/// which returns true in IsFirstTimeGameLaunched.
	/// </summary>
	/// <param name="p_v">set value</param>
	public static void SetIsFirstTimeGameLaunched(bool p_v){
		// The flag is inverted on read: storing 0 makes IsFirstTimeGameLaunched return false from
		// then on.
		PlayerPrefs.SetInt(IS_FIRST_TIME_GAME_LAUNCHED, (p_v==true?1:0));
	}
	
	/// <summary>
	/// Must be called when game is first launched. By default game is unset
	/// which returns true.
	/// </summary>
	/// <returns>
	/// if game is run for the first time
	/// </returns>
	public static bool IsFirstTimeGameLaunched(){
		// The default of 1 makes a fresh install report true until
		// SetIsFirstTimeGameLaunched(false) is stored.
		return (PlayerPrefs.GetInt(IS_FIRST_TIME_GAME_LAUNCHED, 1)!=0);
	}
	
    /// <summary>
    /// Create all the players (if needed).
    /// </summary>
    public static void CreateAllPlayers() {
        // Only PLAYER_0 is checked; if it has a definition, the other three are assumed to exist
        // too and none are created.
        if (PlayerPrefs.GetString(IDENTIFIER_PLAYER_0) == String.Empty) { // do only if players non existings
            PlayerDefinition definition = new PlayerDefinition();
            // The default name is the id without its underscore, so PLAYER_0 gets the name
            // "PLAYER0".
            definition.SetName(IDENTIFIER_PLAYER_0.Replace("_",String.Empty));
            UpdatePlayerDefinition(IDENTIFIER_PLAYER_0, definition);
            
            definition = new PlayerDefinition();
            definition.SetName(IDENTIFIER_PLAYER_1.Replace("_",String.Empty));
            UpdatePlayerDefinition(IDENTIFIER_PLAYER_1, definition);

            definition = new PlayerDefinition();
            definition.SetName(IDENTIFIER_PLAYER_2.Replace("_",String.Empty));
            UpdatePlayerDefinition(IDENTIFIER_PLAYER_2, definition);

            definition = new PlayerDefinition();
            definition.SetName(IDENTIFIER_PLAYER_3.Replace("_",String.Empty));
            UpdatePlayerDefinition(IDENTIFIER_PLAYER_3, definition);
        }
    }
    
    
    /// <summary>
    /// Save a player definition.
    /// </summary>
    /// <param name="p_playerID">player id</param>
    /// <param name="p_definition">definition of the player</param>
	/// <returns>true of player recognized</returns>
    public static bool UpdatePlayerDefinition(string p_playerID, PlayerDefinition p_definition) {
        bool result = false;
        // An unrecognized id is rejected and logged, so nothing is ever written under an arbitrary
        // key.
        if (IsPlayerRecognized(p_playerID)) {
            PlayerPrefs.SetString(p_playerID, p_definition.ToString());
            result = true;
        } else {
            Debug.LogError("UserPreferences::UpdatePlayerDefinition() tries to update definition of unknown player: " + p_playerID);
        }
        return result;
    }
    
	/// <summary>
	/// Checks if definition exists for player.
	/// </summary>
	/// <param name="p_playerId">player id</param>
	/// <returns>true of player has definition</returns>
	public static bool IsPlayerExists(string p_playerId) {
        bool result = false;
        if (IsPlayerRecognized(p_playerId)) {
            string playerString = PlayerPrefs.GetString(p_playerId);
            // A missing key reads back as an empty string, so only a saved, non-empty definition
            // counts as existing.
            if (playerString != null && playerString != String.Empty){
                result = true;
            }
        }
        return result;
	}
	
    /// <summary>
    /// Get a player definition.
    /// </summary>
    /// <param name="p_playerID">player id</param>
    /// <returns>player's definition</returns>
    public static PlayerDefinition GetPlayerDefinition(string p_playerID) {
        PlayerDefinition result = null;
        if (IsPlayerRecognized(p_playerID)) {
            string playerString = PlayerPrefs.GetString(p_playerID);
            // A stored string is parsed back into a new PlayerDefinition by FromString, the
            // reverse of the ToString written by UpdatePlayerDefinition.
            if (playerString != null && playerString != String.Empty) {
                result = new PlayerDefinition();
                result.FromString(playerString);
            } else { // does not exists, create it now on the place.
                // A recognized player with no saved definition is created on the spot with the
                // default name and saved, so callers get a definition rather than null.
                Debug.LogError("UserPreferences::GetPlayerDefinition() tries to get unexisting definition from player: " + p_playerID + ", create it.");
                PlayerDefinition definition = new PlayerDefinition();
                definition.SetName(p_playerID.Replace("_",string.Empty));
                UpdatePlayerDefinition(p_playerID, definition);
                result = definition;
            }
        } else {
            // Only an unrecognized id leads to a null return.
            Debug.LogError("UserPreferences::GetPlayerDefinition() tries to get definition from unknown player: " + p_playerID);
        }
        return result;
    }
    
    /// <summary>
    /// Check if player is valid.
    /// </summary>
    /// <param name="p_playerID">player id</param>
    /// <returns>true if p_playerID is a well known player</returns>
    public static bool IsPlayerRecognized(string p_playerID) {
        // Plain string comparison, so case matters and null is never recognized.
        return (p_playerID == IDENTIFIER_PLAYER_0
                || p_playerID == IDENTIFIER_PLAYER_1
                || p_playerID == IDENTIFIER_PLAYER_2
                || p_playerID == IDENTIFIER_PLAYER_3);
    }
    
	/// <summary>
	/// Get current player from preferences.
	/// </summary>
	/// <returns>current player</returns>
	public static string GetCurrentPlayerID(){
		if (_cacheCurrentPlayerID == null){
			// With nothing stored, the current player is PLAYER_0.
			_cacheCurrentPlayerID = PlayerPrefs.GetString(KEY_CURRENT_PLAYER, CURRENT_PLAYER_DEFAULT);
		}

        // check validity
        if (!IsPlayerRecognized(_cacheCurrentPlayerID)) {
            // An unrecognized stored id is logged but still cached and returned unchanged.
            Debug.LogError("UserPreferences::GetCurrentPlayer() extracted an unknown player: " + _cacheCurrentPlayerID);
        }
		return _cacheCurrentPlayerID;
	}

	/// <summary>
	/// Set current player.
	/// </summary>
	/// <param name="p_playerID">player id</param>
	/// <returns>true of this player is valid</returns>
	public static bool SetCurrentPlayerID(string p_playerID) {
        bool result = false;
		// check validity
		if (IsPlayerRecognized(p_playerID)) {
            // The cache is changed only for recognized ids, so the current player always stays one
            // of the four known ids once set here.
            _cacheCurrentPlayerID = p_playerID;
	
            PlayerPrefs.SetString(KEY_CURRENT_PLAYER, p_playerID);
            result = true;
		} else {
			Debug.LogError("UserPreferences::SetCurrentPlayerID() tries to insert an unknown player: " + p_playerID);
		}
		
		return result;
	}
	
    /// <summary>
    /// Did we already rate the game.
    /// </summary>
    /// <returns>true if we already rated the game</returns>
    public static bool HasRateGame() {
		// Any non-zero stored value counts as rated; the default 0 means not rated.
		return !(PlayerPrefs.GetInt(HAS_RATE_GAME, 0) == 0);
	}
	
    /// <summary>
    /// Set the game as rated.
    /// </summary>
    /// <param name="p_hasRate">true if the game has been rated</param>
    public static void SetHasRateGame(bool p_hasRate) {
		PlayerPrefs.SetInt(HAS_RATE_GAME, (p_hasRate ? 1 : 0));
	}

    /// <summary>
    /// Get the current theme.
    /// </summary>
    /// <returns>current theme</returns>
    public static string GetCurrentTheme(){
		if (_cacheCurrentTheme == null){
			// Falls back to THEME_DEFAULT when no theme has been saved.
			_cacheCurrentTheme = PlayerPrefs.GetString(UserPreferences.KEY_THEME, UserPreferences.THEME_DEFAULT);
		}
			
		return _cacheCurrentTheme;
	}

	/// <summary>
	/// Sets the current theme.
	/// </summary>
	/// <param name="p_theme">new theme</param>
	public static void SetCurrentTheme(string p_theme) {
		_cacheCurrentTheme = p_theme;
		PlayerPrefs.SetString(KEY_THEME, p_theme);
	}
	
	/// <summary>
	/// Get the current language.
	/// </summary>
	/// <returns>current language</returns>
	public static string GetCurrentLanguage(){
		if (_cacheCurrentLanguage == null){
			// Falls back to CURRENT_LANGUAGE_DEFAULT when no language has been saved.
			_cacheCurrentLanguage = PlayerPrefs.GetString(KEY_CURRENT_LANGUAGE, CURRENT_LANGUAGE_DEFAULT);
		}
			
		return _cacheCurrentLanguage;
	}

	/// <summary>
	/// Sets the current language.
	/// </summary>
	/// <param name="p_language">new language</param>
	public static void SetCurrentLanguage(string p_language) {
		_cacheCurrentLanguage = p_language;
		PlayerPrefs.SetString(KEY_CURRENT_LANGUAGE, p_language);
	}

    /// <summary>
    /// Get the id of last layout played.
    /// </summary>
    /// <returns>the id of last layout played</returns>
    public static int GetLastLayoutPlayedIndex() {
		// Sentinel check: -10 means not yet loaded; a stored index of -10 would also match and be
		// read again on each call.
		if (_cacheLastLayoutPlayed == -10){ // this value must be different than default values
			_cacheLastLayoutPlayed = PlayerPrefs.GetInt(KEY_LAST_LAYOUT_PLAYED_INDEX, LAST_LAYOUT_PLAYED_INDEX_DEFAULT);
		}
		
		return _cacheLastLayoutPlayed;
	}
	
    /// <summary>
    /// Set the id of last layout played.
    /// </summary>
    /// <param name="p_layout">the id of last layout played</param>
    public static void SetLastLayoutPlayedIndex(int p_layout){
		_cacheLastLayoutPlayed = p_layout;
		PlayerPrefs.SetInt(KEY_LAST_LAYOUT_PLAYED_INDEX, p_layout);
	}
    
    
    /// <summary>
    /// Get the view id.
    /// </summary>
    /// <returns>the view id</returns>
    public static int GetViewID() {
        // Not cached, so each call reads PlayerPrefs; 0 is returned when nothing is stored.
        int viewID = PlayerPrefs.GetInt(KEY_VIEW_ID, 0);
		return viewID;
	}
	
    /// <summary>
    /// Set the view id.
    /// </summary>
    /// <param name="p_id">the view id</param>
    public static void SetViewID(int p_id){
        PlayerPrefs.SetInt(KEY_VIEW_ID, p_id);
	}
	
	/// <summary>
	/// Get the crc of last layout played.
	/// </summary>
	/// <returns>the CRC of last layout played</returns>
	public static int GetLastLayoutPlayedCRC(){
		// -999999 marks the cache as not loaded; the default CRC 0 differs from it, so a missing
		// key is loaded once and then kept.
		if (_cacheLastLayoutPlayedCRC == -999999){ // this value must be different than default values
			_cacheLastLayoutPlayedCRC = PlayerPrefs.GetInt(KEY_LAST_LAYOUT_PLAYED_CRC, LAST_LAYOUT_PLAYED_CRC_DEFAULT);
		}
		
		return _cacheLastLayoutPlayedCRC;
	}
	
	/// <summary>
	/// Set the crc of last layout played.
	/// </summary>
	/// <param name="p_layoutCRC">the CRC of last layout played</param>
	public static void SetLastLayoutPlayedCRC(int p_layoutCRC){
		_cacheLastLayoutPlayedCRC = p_layoutCRC;
		PlayerPrefs.SetInt(KEY_LAST_LAYOUT_PLAYED_CRC, p_layoutCRC);
	}
	
	/// <summary>
	/// Get the name of last layout played.
	/// </summary>
	/// <returns>the name of last layout played</returns>
	public static string GetLastLayoutPlayedName(){
		if (_cacheLastLayoutPlayedName == null){
			_cacheLastLayoutPlayedName = PlayerPrefs.GetString(KEY_LAST_LAYOUT_PLAYED_NAME, LAST_LAYOUT_PLAYED_NAME_DEFAULT);
		}
			
		return _cacheLastLayoutPlayedName;
	}
	
	/// <summary>
	/// Set the name of last layout played.
	/// </summary>
	/// <param name="p_layout">the name of last layout played</param>
	public static void SetLastLayoutPlayedName(string p_layout){
		_cacheLastLayoutPlayedName = p_layout;
		PlayerPrefs.SetString(KEY_LAST_LAYOUT_PLAYED_NAME, p_layout);
	}
	
    /// <summary>
    /// Get the difficulty of last played layout.
    /// </summary>
    /// <returns>the difficulty of last played layout</returns>
    public static StatisticEntry.Difficulty GetCurrentDifficulty(){
		// DIFFICULTY_UNDEFINED marks the cache as not loaded, and SetCurrentDifficulty never
		// writes it to PlayerPrefs.
		if (_cacheDifficulty == StatisticEntry.Difficulty.DIFFICULTY_UNDEFINED){
			_cacheDifficulty = (StatisticEntry.Difficulty)PlayerPrefs.GetInt(KEY_LAST_DIFFICULTY_PLAYED, LAST_DIFFICULTY_PLAYED_DEFAULT);
			// Any stored int outside the NOVICE to EXPERT range is replaced by NORMAL and logged, so
			// callers always get a difficulty in that range after a load.
			if ((int)_cacheDifficulty < (int)StatisticEntry.Difficulty.DIFFICULTY_NOVICE
			    || (int)_cacheDifficulty > (int)StatisticEntry.Difficulty.DIFFICULTY_EXPERT){
				_cacheDifficulty = StatisticEntry.Difficulty.DIFFICULTY_NORMAL;
                Debug.LogError("Registry difficulty has no sens");
			}
		}
		
		return _cacheDifficulty;
	}
	
    /// <summary>
    /// Set the new difficulty of last played layout.
    /// </summary>
    /// <param name="p_difficulty">the new difficulty of last played layout</param>
    public static void SetCurrentDifficulty(StatisticEntry.Difficulty p_difficulty){
		_cacheDifficulty = p_difficulty ;
		// UNDEFINED is never written to PlayerPrefs, so the stored value stays the last defined
		// difficulty.
		if (p_difficulty == StatisticEntry.Difficulty.DIFFICULTY_UNDEFINED){
			// it can't not be undefined
			Debug.LogError("Try to write dumb difficulty to registry");
		} else {
			PlayerPrefs.SetInt(KEY_LAST_DIFFICULTY_PLAYED, (int)p_difficulty);
		}
	}
	
	/// <summary>
	/// Get the Fx volume last have been played.
	/// </summary>
	/// <returns>the Fx volume last have been played</returns>
	public static int GetLastFxVolume(){
		if (_cacheLastFxVolume == -10){ // this value must be different than default values
			// Defaults to 70 when no fx volume has been saved.
			_cacheLastFxVolume = PlayerPrefs.GetInt(LAST_FX_VOLUME, 70);
		}

		return _cacheLastFxVolume;
	}
	
	/// <summary>
	/// Set the the Fx volume last have been played.
	/// </summary>
	/// <param name="p_volume">the new Fx volume last have been played</param>
	public static void SetLastFxVolume(int p_volume){
		_cacheLastFxVolume = p_volume ;
		// Only values from 0 to 100 inclusive are written to PlayerPrefs; others are logged
		// instead.
		if (p_volume < 0 || p_volume > 100){
			// it must be between 0 and 100
			Debug.LogError("Try to write dumb fx volume to registry: " + p_volume);
		} else {
			PlayerPrefs.SetInt(LAST_FX_VOLUME, p_volume);
		}
	}
	
	/// <summary>
	/// Get the music volume last have been played.
	/// </summary>
	/// <returns>the music volume last have been played</returns>
	public static int GetLastMusicVolume(){
		if (_cacheLastMusicVolume == -10){ // this value must be different than default values
			// Defaults to 70 when no music volume has been saved.
			_cacheLastMusicVolume = PlayerPrefs.GetInt(LAST_MUSIC_VOLUME, 70);
		}
		
		return _cacheLastMusicVolume;
	}
	
	/// <summary>
	/// Set the the music volume last have been played.
	/// </summary>
	/// <param name="p_volume">the new music volume last have been played</param>
	public static void SetLastMusicVolume(int p_volume){
		_cacheLastMusicVolume = p_volume ;
		if (p_volume < 0 || p_volume > 100){
			// it must be between 0 and 100
			Debug.LogError("Try to write dumb music volume to registry: " + p_volume);
		} else {
			PlayerPrefs.SetInt(LAST_MUSIC_VOLUME, p_volume);
		}
	}
	
	/// <summary>
	/// Get the value to show or not score when changing lytout
	/// </summary>
	/// <returns>a bool to show score when changing layout</returns>
	public static bool GetDialogChangeLayoutShowsScore() {
		// -1 marks the cache as not loaded; the stored values are only 1 or 0.
		if (_cacheIsDialogChangeLayoutShowsScore == -1) {
			// this value must be different than default values
			_cacheIsDialogChangeLayoutShowsScore = PlayerPrefs.GetInt(LAST_DIALOG_CHANGE_LAYOUT_SHOW_SCORE, 1);
		}
		
		// The default 1 means the score is shown until the user turns it off.
		return _cacheIsDialogChangeLayoutShowsScore == 0 ? false : true;
	}
	
	/// <summary>
	/// Set the the new value to show score when changing layout
	/// </summary>
	/// <param name="p_isShow">the new value to show score when changing layout</param>
	public static void SetDialogChangeLayoutShowsScore(bool p_isShow) {
		// The cache holds 1 or 0 so it matches what is stored and never returns to the -1
		// sentinel.
		_cacheIsDialogChangeLayoutShowsScore = (p_isShow ? 1 : 0);
		PlayerPrefs.SetInt(LAST_DIALOG_CHANGE_LAYOUT_SHOW_SCORE, (p_isShow ? 1 : 0));
	}
	
	/// <summary>
	/// Get the lighting for a specific theme
	/// </summary>
	/// <returns>lighting value</returns>
	public static float GetLightingForTheme(string p_themeName){
		// For theme "asian" the key is "LIGHTING_FOR_THEME_asian"; 0.0 is returned when that theme
		// has no saved lighting.
		string key = LIGHTING_FOR_THEME_ + p_themeName;
		return PlayerPrefs.GetFloat(key, 0.0f);
	}
	
	/// <summary>
	/// Set the lighting for the current theme
	/// </summary>
	/// <param name="p_value">current theme lighting value</param>
	public static void SetLightingForTheme(float p_value, string p_themeName){
		// The key is the one GetLightingForTheme reads for p_themeName.
		string key = LIGHTING_FOR_THEME_ + p_themeName;
		PlayerPrefs.SetFloat(key, p_value);
	}
	
    
    /// <summary>
    /// Get current plateform.
    /// </summary>
    /// <returns>plateform int value : 1 -> iOS</returns>
    public static int GetPlateform() {
		// Always returns 1, which the doc comment gives as iOS; this number is part of the device
		// identifier.
		return 1;
    }
    
	/// <summary>
	/// set game as unregistered.
	/// </summary>
	public static void SetNotRegistered(){
		// Deleting the key makes the next IsRegistered call store a fresh unregistered code.
		PlayerPrefs.DeleteKey(IS_REGISTERED);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Sets the game as registered.
	/// </summary>
	public static void SetIsRegistered(){
		// A new random code is used as the base, so the saved value differs between registrations.
		int p_regCode = GenerateUnregisteredCode();

		// Mask 0x07ffffc0 keeps bits 6 to 26 and clears the low six bits and everything above bit
		// 26.
		p_regCode &= 0x07ffffc0; // keeping bits 6 to 26, clearing the 6 lowest bits
		p_regCode |= 40; // setting the 6 lowest bits to 40
		// For a base of 1234567 (0x12D687) the mask gives 1234560 and the OR gives 1234600, whose
		// value mod 64 is 40, the mark IsRegistered looks for.
		PlayerPrefs.SetString(IS_REGISTERED, p_regCode.ToString()) ;
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Determines if is registered.
	/// </summary>
	/// <returns>
	/// <c>true</c> if is registered; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsRegistered() {
		bool p_result = false ;
		// A missing key is filled with an unregistered code so the read below always finds a
		// number.
		if (! PlayerPrefs.HasKey(IS_REGISTERED)){
			PlayerPrefs.SetString(IS_REGISTERED, GenerateUnregisteredCode().ToString());
		}
		string p_registeredValueText = PlayerPrefs.GetString(IS_REGISTERED);
		
		
		int p_registeredValue = 0 ;
		// If the text is not an int, TryParse leaves 0, whose low six bits are not 40, so the
		// result is unregistered.
		int.TryParse(p_registeredValueText, out p_registeredValue);
		
		// Registration is decided only by the low six bits being 40; all higher bits are ignored.
		if ((p_registeredValue & 63) == 40) { // registered
			p_result = true ;
		}

		return p_result ;
	}
	
	/// <summary>
	/// Produces a number whose low six bits are never 40, so the stored value always reads as
	/// unregistered in IsRegistered.
	/// </summary>
	private static int GenerateUnregisteredCode() {
		int p_result = 0 ;
		// A result whose low six bits equal 40 is rejected and drawn again until it differs.
		do {
			p_result = 1000000 + GlobalUtils.GetRandom(1, 9999999);
		} while ((p_result & 63) == 40) ;
		return p_result ;
	}
}
