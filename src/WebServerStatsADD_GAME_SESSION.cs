/*
 * Posts a fire-and-forget game session record carrying the platform and registration flag; the
 * callbacks only log, so callers learn nothing about the outcome.
 */
using UnityEngine;

public class WebServerStatsADD_GAME_SESSION {	
	//-------- FIELDS
	//-------- PROPERTIES	
	
	//-------- PUBLIC
	public WebServerStatsADD_GAME_SESSION()
	{               
	}

	public bool DoUpdate()
	{
		// Always true: the result does not depend on the request, which completes later.
		bool result = true;

		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("plateform", UserPreferences.GetPlateform());
		wwwForm.AddField("isregistered", UserPreferences.IsRegistered() ? 1 : 0);

		MessageDispatcher.Instance.postMessage(new MessageWebServer_ADD_GAME_SESSION(wwwForm, OnUpdateSucceed, OnUpdateFailed));
		return result;
	}
	
	//-------- CALLBACKS

	void OnUpdateSucceed(MessageWebServer p_msg) {	
		Debug.Log("Game session successfully sent to server");
	}
	
	void OnUpdateFailed(MessageWebServer p_msg) {
		Debug.Log("No internet connection, can't send game session to server: "+p_msg.result);
	}
}
