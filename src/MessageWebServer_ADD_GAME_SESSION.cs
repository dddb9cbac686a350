/*
 * Request type that posts a new game session form to the NewGameSession stats page, forwarding the
 * given callbacks unchanged.
 */
using UnityEngine;
using System;

public class MessageWebServer_ADD_GAME_SESSION : MessageWebServer {
	
	//--------- PUBLIC
	public MessageWebServer_ADD_GAME_SESSION(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure) 
		: base(MessageWebServer.Type.TYPE_ADD_GAME_SESSION, GlobalUtils.SERVER_PATH_FOR_STATS_PAGES+"NewGameSession.php", p_wwwForm, p_onSuccess, p_onFailure) {}
}
