/*
 * Request type that posts a theme statistics form to GetThemesStatistics.php, forwarding the
 * caller's success and failure callbacks without handling them.
 */
using UnityEngine;
using System;

public class MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME : MessageWebServer {
	
	//--------- PUBLIC
	public MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure) 
		: base(MessageWebServer.Type.TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME, 
		       GlobalUtils.SERVER_PATH_FOR_STATS_PAGES+"GetThemesStatistics.php", 
		       p_wwwForm, p_onSuccess, p_onFailure) {}
}
