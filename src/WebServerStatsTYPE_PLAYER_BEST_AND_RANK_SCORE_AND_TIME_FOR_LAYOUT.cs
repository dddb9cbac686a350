/*
 * Fetches one layout's best, player and rank score and time for a difficulty and theme, and keeps
 * the raw reply as a cache file. A server reply is parsed by the same reader that later parses the
 * cache; a usable reply is written to disk and reported as OK_FROM_SERVER. A failed or malformed
 * reply falls back to reading the cache and reports OK_FROM_CACHE or NOK, and the parsed figures
 * are left in the public readTask.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Parses one separator-joined line of ten fields: id, layout, difficulty and key2, then best,
/// player and rank score, then best, player and rank time.
/// </summary>
public class AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT : AsyncTaskReadFromFile {
	
	//--------- PUBLIC
	
	public string answerId;
	public int answerKey2;	
	public int answerDifficulty;
	public string answerLayout;
	
	public int playerScore;
	public int bestScore;
	public int rankScore;
	public int playerTime;
	public int bestTime;
	public int rankTime;
	
	//--------- PUBLIC
	public AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(string p_absFilePath, Action<AsyncTask> p_onTaskDone) 
		:base(p_absFilePath, p_onTaskDone) {}

	/// <summary>
	/// Returns true only when at least ten tokens exist, and extra tokens are ignored. A token that
	/// fails to parse sets its field to 0, while a shorter line leaves every field untouched.
	/// </summary>
	public override bool OnLineRead(string p_line) {

		bool result = false;

		string[] tokens = p_line.Split(GlobalUtils.INNER_STRING_SEPARATOR_ARRAY, System.StringSplitOptions.None);
		if(tokens.Length >= 10) {	
			answerId = tokens[0];
			answerLayout = tokens[1];
			int.TryParse(tokens[2], out answerDifficulty);
			int.TryParse(tokens[3], out answerKey2);
			
			int.TryParse(tokens[4], out bestScore);
			int.TryParse(tokens[5], out playerScore);
			int.TryParse(tokens[6], out rankScore);

			int.TryParse(tokens[7], out bestTime);
			int.TryParse(tokens[8], out playerTime);
			int.TryParse(tokens[9], out rankTime);
			
			result = true;
		}
		return result;
	}
}

public class WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT : WebServerStatsUsingPlayer {	
	
	//-------- FIELDS
	//-------- PROPERTIES	
	public StatisticEntry.Difficulty difficulty {get; private set;}
	public string theme {get; private set;}
	public string layout {get; private set;}
	/// <summary>
	/// Replaced by each server reply or cache read; it holds the figures available after
	/// UpdateDone.
	/// </summary>
	public AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT readTask {get; private set;}

	//-------- PUBLIC
	public WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(
		StatisticEntry.Difficulty p_difficulty, string p_theme, string p_layout, string p_playerId, System.Action<WebServerStatsUsingPlayer.State> p_onUpdateDone) 
		: base(false, p_playerId, p_onUpdateDone)
	{     
		difficulty = p_difficulty;
		theme = p_theme;
		layout = p_layout;
	}
	
	//-------- OVERRIDES
	protected override bool OnUpdateFromServer() {
		bool result = false;
		
		int k1=0, k2=0, k3=0;
		if(GetKeys(out k1, out k2, out k3)) {
		
			WWWForm wwwForm = new WWWForm();
			// Sent because the medal-page request posts to the same server page.
			wwwForm.AddField("requestType", (int)MessageWebServer.Type.TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT);
			wwwForm.AddField("difficulty", (int)difficulty);
			wwwForm.AddField("theme", theme);
			wwwForm.AddField("layout", layout);
			wwwForm.AddField("key1", k1);
			wwwForm.AddField("key2", k2);
			wwwForm.AddField("key3", k3);
			
			MessageDispatcher.Instance.postMessage(new MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(wwwForm, OnServerRequestSucceed, OnServerRequestFailed));
			result = true;
		}
		return result;
	}	
	
	//-------- CALLBACKS
	void OnServerRequestSucceed(MessageWebServer p_msg) {	
		MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT messageReceived = p_msg as MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT;
		// Reuses the cache reader with no file and no callback, only to parse the reply text in
		// place.
		readTask = new AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(string.Empty, null);		
		readTask.OnLineRead(messageReceived.result);
		// A difficulty of 0 or an empty layout, as left by a reply with under ten tokens, is
		// treated as a failure.
		if(readTask.answerDifficulty > 0 && readTask.answerLayout != null && readTask.answerLayout.Length > 0) {
			string[] linesToWriteInCache = { messageReceived.result };
			// The path uses the server's key2 but the requested difficulty; the fallback builds it
			// from the local key2, so a cache hit needs both keys to match.
			string pathToCacheFile = GlobalUtils.GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(readTask.answerKey2, (int)difficulty, theme, layout);
			MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(new AsyncTaskWriteLinesToFile(linesToWriteInCache, pathToCacheFile, null)));
			Debug.Log("Successful update of layout best/rank score/time world performances from server"+messageReceived.result);
			UpdateDone(WebServerStatsUsingPlayer.State.OK_FROM_SERVER);
		}
		else {
			Debug.LogWarning("Weird result from server (no valid difficulty or layout name):"+messageReceived.result);
			// Falls back to the cache as if the network had failed.
			OnServerRequestFailed(p_msg);
		}
	}
	
	void OnServerRequestFailed(MessageWebServer p_msg) {
		
		Debug.LogWarning("Failed to establish network connection to Update layouts world performances:\n"+p_msg.result+"\nTry to update layouts performances from cache.");
		
		//There was a network failure, trying to update layouts world performances from local cache...
		int k1, k2, k3;		
		// Without keys no cache path can be built, so the update ends with NOK.
		if(GetKeys(out k1, out k2, out k3)) {
			string pathToCacheFile = GlobalUtils.GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(k2, (int)difficulty, theme, layout);			
			readTask = new AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(pathToCacheFile, OnDataReadyInAsyncTask);
			MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(readTask));
		}
		else {
			UpdateDone(WebServerStatsUsingPlayer.State.NOK);
		}
	}		
	
	//-------- CALLBACKS
	
	void OnDataReadyInAsyncTask(AsyncTask p_onExtractFromCacheDone) {	
		// Only the task stored last counts; a completion from any other task reports NOK.
		if(readTask == p_onExtractFromCacheDone) {
			UpdateDone(readTask.IsSuccess() ? WebServerStatsUsingPlayer.State.OK_FROM_CACHE : WebServerStatsUsingPlayer.State.NOK);
		}
		else {
			UpdateDone(WebServerStatsUsingPlayer.State.NOK);
		}
	}
}
