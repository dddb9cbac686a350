/*
 * Two request types for player records: one posts to the player creation page, the other to the
 * page that updates an existing player; both only forward form and callbacks.
 */
using UnityEngine;
using System;

public class MessageWebServer_CREATE_PLAYER : MessageWebServer {
	
	//--------- PUBLIC
	public MessageWebServer_CREATE_PLAYER(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure) 
		: base(MessageWebServer.Type.TYPE_CREATE_PLAYER, GlobalUtils.SERVER_PATH_FOR_STATS_PAGES+"AddNewPlayer.php", p_wwwForm, p_onSuccess, p_onFailure) {}
}

/// <summary>
/// Chosen by WebServerStatsCREATE_UPDATE_PLAYER once the player's keys are defined.
/// </summary>
public class MessageWebServer_UPDATE_PLAYER : MessageWebServer {
	
	//--------- PUBLIC
	public MessageWebServer_UPDATE_PLAYER(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure) 
		: base(MessageWebServer.Type.TYPE_UPDATE_PLAYER, GlobalUtils.SERVER_PATH_FOR_STATS_PAGES+"UpdateExistingPlayerInformations.php", p_wwwForm, p_onSuccess, p_onFailure) {}
}
