/*
 * On start-up, creates all players, writes the game and Unity versions, then loads default
 * textures and the available themes.
 */
using UnityEngine;


using Facebook;
using Facebook.MiniJSON;

public class GlobalFirstScript : MonoBehaviour {
	
	void Awake ()
	{
		UserPreferences.CreateAllPlayers();
		UserPreferences.SetVersionIntoRegistry();
		UserPreferences.SetUnityVersionIntoRegistry();
		ThemeManager.Instance.loadDefaultTextures();
		ThemeManager.Instance.loadAvailableThemes();
	}
	
}
