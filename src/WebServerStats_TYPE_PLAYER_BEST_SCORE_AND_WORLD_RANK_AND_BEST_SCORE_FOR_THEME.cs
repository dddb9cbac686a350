/*
 * Requests the player's best score, world rank and theme best scores for one difficulty, parsed as
 * six records by the matching read task. OnUpdateFromServer posts the request with the player's
 * keys, and a valid reply is cached under its difficulty and key2 and reported as OK_FROM_SERVER.
 * A failed request, or a reply without a positive difficulty, falls back to reading that cache
 * file and reports OK_FROM_CACHE or NOK. The parsed records stay in readTask for the caller.
 */
using UnityEngine;

public class WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME : WebServerStatsUsingPlayer
{
    StatisticEntry.Difficulty difficulty;

    public WebServerStats_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(
        StatisticEntry.Difficulty p_difficulty, string p_playerId,
        System.Action<WebServerStatsUsingPlayer.State> p_onUpdateDone) :
        base(false, p_playerId, p_onUpdateDone)
    {
        difficulty = p_difficulty;
    }

    protected override bool OnUpdateFromServer()
    {
        // Returning false when the player has no keys posts no request, and the base class reports
        // NOK.
        bool launchUpdateAttempt = false;
        int key1, key2, key3;
        if (GetKeys(out key1, out key2,out key3))
        {
            WWWForm info = new WWWForm();
            info.AddField("requestType", (int)MessageWebServer.Type.TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME);
            info.AddField("difficulty", (int)difficulty);
            info.AddField("key1", key1);
            info.AddField("key2", key2);
            info.AddField("key3", key3);
			MessageDispatcher.Instance
				.postMessage(new MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(
					info,
					OnServerRequestSucceed,
					OnServerRequestFailed));
            launchUpdateAttempt = true;
        }
        return launchUpdateAttempt;
    }

    private void OnServerRequestSucceed(MessageWebServer p_msg)
    {
        MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME msg =
            p_msg as MessageWebServer_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME;
        // Parsed synchronously with no path or callback, so readTask holds the reply's records by
        // the time OK_FROM_SERVER is reported.
        readTask = new AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(string.Empty, null);
        readTask.OnLineRead(msg.result);
        // The parser yields either six records or none, so this checks that the reply parsed and
        // that its first record carries a positive difficulty.
        if ( readTask.dataRead.Count > 0 && readTask.dataRead[0].answerDifficulty > 0)
        {
            string[] lines = { msg.result };
            // The file is named from the reply's difficulty and key2, while the fallback reads the
            // path built from the requested difficulty and the player's own key2.
            string filepathUsedAsKey = GlobalUtils.GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(readTask.dataRead[0].answerDifficulty, readTask.dataRead[0].answerKey2);
			MessageDispatcher.Instance
				.postMessage(MessageAsyncAction.Create(
					new AsyncTaskWriteLinesToFile(lines, filepathUsedAsKey, null)));
            Debug.Log("Successful update of TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME from server" + msg.result);
            UpdateDone(WebServerStatsUsingPlayer.State.OK_FROM_SERVER);
        }
        else
        {
            Debug.LogWarning("Weird result from server (no line read or no valid difficulty returned in TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME):" + msg.result);
            // A bad reply is handled like a network failure, so the cached copy is tried.
            OnServerRequestFailed(p_msg);
        }
    }

    private void OnServerRequestFailed(MessageWebServer p_msg)
    {
		Debug.LogWarning("Failed to establish network connection for TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME, try from cache...");
        int key1, key2, key3;
        if (GetKeys(out key1, out key2, out key3))
        {
            string filepathUsedAsKey = GlobalUtils.GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME((int)difficulty,key2);
            // readTask is replaced by the cache task, which is the one the callback below expects.
            readTask = new AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(filepathUsedAsKey, OnDataReadyInAsyncTask);
			MessageDispatcher.Instance
				.postMessage(MessageAsyncAction.Create(readTask));
        }
        else
        {
            UpdateDone(WebServerStatsUsingPlayer.State.NOK);
        }
    }

    public AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME readTask { get; private set; }

    private void OnDataReadyInAsyncTask(AsyncTask p_onExtractFromCacheDone)
    {
        // Only the current cache task can report OK_FROM_CACHE, and only when every line parsed;
        // any other task is reported as NOK.
        if(readTask == p_onExtractFromCacheDone )
        { 
                UpdateDone( readTask.IsSuccess() ?
                    WebServerStatsUsingPlayer.State.OK_FROM_CACHE
                    : WebServerStatsUsingPlayer.State.NOK
                );
        }
        else
        {
            UpdateDone(WebServerStatsUsingPlayer.State.NOK);
        }
    }
}
