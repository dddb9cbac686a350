/*
 * Creates or updates a player's record on the server and reports back through onResultAvailable. A
 * player without keys is created first; the creation reply supplies keys, which are stored and
 * trigger a second, update request carrying name, email, password, country and an optional photo.
 * The device-only path reuses the creation form with a flag set and reports success with an empty
 * ID and no definition.
 */
using UnityEngine;
using System;

public class WebServerStatsCREATE_UPDATE_PLAYER {	
	//-------- FIELDS

	private string playerID;
	private PlayerDefinition playerDefinition;
	private byte[] pngPhoto;

	/// <summary>
	/// Called with a success flag, the player ID and the definition; it is not invoked when a
	/// device-only request fails.
	/// </summary>
	private System.Action<bool, string, PlayerDefinition> onResultAvailable;
	
	//-------- PROPERTIES	
	
	//-------- PUBLIC
	public WebServerStatsCREATE_UPDATE_PLAYER(string p_playerID, PlayerDefinition p_pd, byte[] p_pngPhoto, Action<bool, string, PlayerDefinition> p_onResultAvailable)
	{               
		playerID = p_playerID;
		playerDefinition = p_pd;
		pngPhoto = p_pngPhoto;
		onResultAvailable = p_onResultAvailable;
	}

	public void UpdateFromServer()
	{             
		WWWForm wwwForm = null;
		// Dereferences playerDefinition, so this path needs a non-null one, unlike the device-only
		// path.
		if(playerDefinition.IsKeysDefined()) {
			wwwForm = CreateFormForUpdate();
			MessageDispatcher.Instance.postMessage(new MessageWebServer_UPDATE_PLAYER(wwwForm, OnUpdateSucceed, OnUpdateFailed));
		}
		else {
			wwwForm = CreateFormForCreation(false);
			MessageDispatcher.Instance.postMessage(new MessageWebServer_CREATE_PLAYER(wwwForm, OnCreateSucceed, OnCreateFailed));
		}
	}
	
	public void UpdateFromServer_DeviceOnly() {
		WWWForm wwwForm = CreateFormForCreation(true);
		MessageDispatcher.Instance.postMessage(new MessageWebServer_CREATE_PLAYER(wwwForm, OnUpdateDeviceOnlySucceed, OnUpdateDeviceOnlyFailed));
	}

	private WWWForm CreateFormForUpdate() {
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("key1", playerDefinition.GetKey1());
			wwwForm.AddField("key2", playerDefinition.GetKey2());
			wwwForm.AddField("key3", playerDefinition.GetKey3());

			wwwForm.AddField("newPlayerName", playerDefinition.GetName());
			wwwForm.AddField("email", playerDefinition.GetEmail());
			wwwForm.AddField("password_for_sync", playerDefinition.GetPassword());

			wwwForm.AddField("country", playerDefinition.GetCountry());

			// The photo part is sent only when PNG bytes were given.
			if(pngPhoto != null) {
				wwwForm.AddBinaryData("photo", pngPhoto);
			}
		return wwwForm;
	}

	/// <summary>
	/// Shared by the creation and device-only requests; a null playerDefinition sends an empty
	/// name, which lets the device-only path run without a player.
	/// </summary>
	private WWWForm CreateFormForCreation(bool p_isOnlyDeviceUpdate) {
		WWWForm wwwForm = new WWWForm();
		
		string deviceUniqueIdentifier = UserPreferences.GetUniqueIdentifier();
		wwwForm.AddField("deviceUniqueIdentifier", deviceUniqueIdentifier);
		wwwForm.AddField("deviceCRC", GlobalUtils.ComputeASCIIStringCRC(deviceUniqueIdentifier));

		wwwForm.AddField("playerName", playerDefinition != null ? playerDefinition.GetName() : string.Empty);
		
		wwwForm.AddField("plateform", UserPreferences.GetPlateform());
		wwwForm.AddField("version", UserPreferences.VERSION);
		wwwForm.AddField("isRegistered", UserPreferences.IsRegistered() ? 1 : 0);

		wwwForm.AddField("isOnlyDeviceUpdate", p_isOnlyDeviceUpdate ? 1 : 0);

		return wwwForm;
	}
	
	//-------- CALLBACKS

	void OnCreateSucceed(MessageWebServer p_msg) {	
		MessageWebServer_CREATE_PLAYER messageReceived = p_msg as MessageWebServer_CREATE_PLAYER;
		string result = messageReceived.result;

		// Token 0 is ignored; tokens 1 to 3 must parse as the three keys, so a reply with fewer
		// than four tokens counts as bad.
		string[] tokens = result.Split(GlobalUtils.INNER_STRING_SEPARATOR_ARRAY, System.StringSplitOptions.None);
		int answerKey1, answerKey2, answerKey3;
		if(tokens.Length >= 4 &&
		      int.TryParse(tokens[1], out answerKey1) && int.TryParse(tokens[2], out answerKey2) && int.TryParse(tokens[3], out answerKey3))
		{
			Debug.Log("Player: "+playerDefinition.GetName()+" has been created on server.");
			playerDefinition.SetKeys123(answerKey1, answerKey2, answerKey3);
			playerDefinition.SetIsUpdatedOnServer(true);
			UserPreferences.UpdatePlayerDefinition(playerID, playerDefinition);
			// The keys are now defined, so this posts the update request; onResultAvailable fires
			// from its callbacks rather than here.
			UpdateFromServer();
		}
		
		// Also reached after a good parse, but then the keys are set and this branch is skipped.
		if(!playerDefinition.IsKeysDefined()) {
			Debug.LogError("Unexpected error in result from server when creating new player: "+result);
			onResultAvailable(false, playerID, playerDefinition);
		}
	}
	
	void OnCreateFailed(MessageWebServer p_msg) {
		Debug.LogWarning("Failed to establish network connection to create player: "+p_msg.result);
		onResultAvailable(false, playerID, playerDefinition);
	}
	
	void OnUpdateSucceed(MessageWebServer p_msg) {
		Debug.Log("Player update succeed: "+p_msg.result);
		playerDefinition.SetIsUpdatedOnServer(true);
		onResultAvailable(true, playerID, playerDefinition);
	}
	
	void OnUpdateFailed(MessageWebServer p_msg) {
		Debug.LogWarning("Failed to establish network connection to update player: "+p_msg.result);
		onResultAvailable(false, playerID, playerDefinition);
	}

	void OnUpdateDeviceOnlySucceed(MessageWebServer p_msg) {
		Debug.Log("Device update only succeed: "+p_msg.result);
		// Success with no player: an empty ID and a null definition.
		onResultAvailable(true, string.Empty, null);
	}
	
	void OnUpdateDeviceOnlyFailed(MessageWebServer p_msg) {
		Debug.LogWarning("Failed to establish network connection to update device only: "+p_msg.result);
	}
}
