/*
 * Request type for a page of layouts' best and rank figures; it posts to the same page as the
 * single-layout request, so the Type value sent as requestType tells them apart.
 */
using UnityEngine;
using System;

public class MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL : MessageWebServer {
	
	//--------- PUBLIC
	public MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure) 
		: base(MessageWebServer.Type.TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL, 
		       GlobalUtils.SERVER_PATH_FOR_STATS_PAGES+"GetLayoutsStatistics.php", 
		       p_wwwForm, p_onSuccess, p_onFailure) {}
}
