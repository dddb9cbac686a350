/*
 * Describes a web server request: its request type, target url, form data and the callbacks for
 * success and failure. It also holds a result text and a connection flag, which the constructor
 * leaves at their defaults.
 */
using UnityEngine;
using System;

public class MessageWebServer : IMessage
{
	/// <summary>
	/// Values are explicit and not contiguous, so renumbering a member changes what (int)type
	/// yields.
	/// </summary>
	public enum Type
	{
		TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES = 3,
		TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT = 11,
		TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL = 12,
		TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME = 15,
		TYPE_CREATE_PLAYER = 16,
		TYPE_UPDATE_PLAYER = 17,
		TYPE_ADD_A_GAME_STATISTICS = 18,
		TYPE_ADD_GAME_SESSION = 19,
		ABORT_UPDATE_PLAYER_WORLD_RANKING_FROM_SERVER = 20,
	}

	// parameters.
	public Type type;

	public string url;
	public WWWForm wwwForm;
	public Action<MessageWebServer> onSuccess;
	public Action<MessageWebServer> onFailure;

    /// <summary>
    /// Protected, so instances come only from subclasses such as MessageWebServerAbort; unlike the
    /// other messages, each request is a separate object rather than one shared instance.
    /// </summary>
    protected MessageWebServer(Type p_type, string p_url, WWWForm p_wwwForm, Action<MessageWebServer> p_onSuccess, Action<MessageWebServer> p_onFailure)
    {
        type = p_type;
        url = p_url;
        wwwForm = p_wwwForm;
        onSuccess = p_onSuccess;
        onFailure = p_onFailure;
    }



	// results.
	public string result;
	public bool isConnectionToTheServerWorked;

}
