/*
 * Request type that posts a finished game's statistics form to the stats server's
 * AddAGameStatistics page, passing the success and failure callbacks through.
 */
using UnityEngine;
using System;

public class MessageWebServer_ADD_A_GAME_STATISTICS : MessageWebServer {

	//--------- PUBLIC
	public MessageWebServer_ADD_A_GAME_STATISTICS(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure) 
		: base(MessageWebServer.Type.TYPE_ADD_A_GAME_STATISTICS, GlobalUtils.SERVER_PATH_FOR_STATS_PAGES+"AddAGameStatistics.php", p_wwwForm, p_onSuccess, p_onFailure) {}
}
