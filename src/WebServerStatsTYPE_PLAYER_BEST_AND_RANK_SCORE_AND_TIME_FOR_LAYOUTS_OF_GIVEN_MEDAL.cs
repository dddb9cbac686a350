/*
 * Fetches a page of ten layouts' best, player and rank score and time for a difficulty and theme,
 * and caches the raw reply on disk. The reader class turns one line of at least 100 tokens into
 * ten records, and it parses both fresh replies and the cache file. A usable reply writes the
 * cache and reports OK_FROM_SERVER, while a failed or unusable reply reads the cache and reports
 * OK_FROM_CACHE or NOK; the records then sit in readTask.dataRead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One layout's record, filled from ten consecutive reply tokens.
/// </summary>
public class ServerResultBestAndRankForScoreAndTimeForLayout {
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
}

public class AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL : AsyncTaskReadFromFile {
	//--------- PUBLIC
	public List<ServerResultBestAndRankForScoreAndTimeForLayout> dataRead = new List<ServerResultBestAndRankForScoreAndTimeForLayout>();
	//--------- PUBLIC
	public AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(string p_absFilePath, Action<AsyncTask> p_onTaskDone) 
		:base(p_absFilePath, p_onTaskDone) {}
	
	public override bool OnLineRead(string p_line) {	
		bool result = false;		
		Debug.Log("ANSWER TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL"+"\n"+p_line);
		// Clearing first means the list holds one page's records or none.
		dataRead.Clear();
		string[] tokens = p_line.Split(GlobalUtils.INNER_STRING_SEPARATOR_ARRAY, System.StringSplitOptions.None);		
		// Ten records of ten tokens each: record i starts at token i*10, so record 3 reads its id
		// from token 30 and its rank time from token 39; tokens past 100 are ignored.
		if(tokens.Length >= 100) {
			for(int i=0; i<10; i++) {
				int offset = i*10;
				ServerResultBestAndRankForScoreAndTimeForLayout layoutResult = new ServerResultBestAndRankForScoreAndTimeForLayout();
				layoutResult.answerId = tokens[offset+0];
				layoutResult.answerLayout = tokens[offset+1];
				// A failed parse sets the field to 0 rather than rejecting the record.
				int.TryParse(tokens[offset+2], out layoutResult.answerDifficulty);
				int.TryParse(tokens[offset+3], out layoutResult.answerKey2);

				int.TryParse(tokens[offset+4], out layoutResult.bestScore);
				int.TryParse(tokens[offset+5], out layoutResult.playerScore);
				int.TryParse(tokens[offset+6], out layoutResult.rankScore);

				int.TryParse(tokens[offset+7], out layoutResult.bestTime);
				int.TryParse(tokens[offset+8], out layoutResult.playerTime);
				int.TryParse(tokens[offset+9], out layoutResult.rankTime);

				dataRead.Add(layoutResult);
			}
		}
		// True only when the line had enough tokens for all ten records; otherwise the list is
		// empty.
		result = dataRead.Count == 10;
		return result;
	}
}

public class WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL : WebServerStatsUsingPlayer {

	//-------- FIELDS
	
	//-------- PROPERTIES	
	public StatisticEntry.Difficulty difficulty {get; private set;}
	public string theme {get; private set;}
	/// <summary>
	/// Sent as layoutsPage and used in the cache path, so each page is cached separately.
	/// </summary>
	public int layoutsPage {get; private set;}
	public AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL readTask {get; private set;}
	
	//-------- PUBLIC
	public WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(
		StatisticEntry.Difficulty p_difficulty, string p_theme, int p_layoutsPage, string p_playerId, System.Action<WebServerStatsUsingPlayer.State> p_onUpdateDone) 
		: base(false, p_playerId, p_onUpdateDone)
	{     
		difficulty = p_difficulty;
		theme = p_theme;
		layoutsPage = p_layoutsPage;
	}
	
	protected override bool OnUpdateFromServer() {
		bool result = false;
		
		int k1=0, k2=0, k3=0;
		if(GetKeys(out k1, out k2, out k3)) {
		
			WWWForm wwwForm = new WWWForm();
			// Tells this request apart from the single-layout one, which posts to the same page.
			wwwForm.AddField("requestType", (int)MessageWebServer.Type.TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL);
			wwwForm.AddField("difficulty", (int)difficulty);
			wwwForm.AddField("theme", theme);
			wwwForm.AddField("layoutsPage", layoutsPage);
			wwwForm.AddField("key1", k1);
			wwwForm.AddField("key2", k2);
			wwwForm.AddField("key3", k3);
			
			MessageDispatcher.Instance.postMessage(new MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(wwwForm, OnServerRequestSucceed, OnServerRequestFailed));
			result = true;
		}
		return result;
	}	
	
	//-------- CALLBACKS
	void OnServerRequestSucceed(MessageWebServer p_msg) {	
		MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL messageReceived = p_msg as MessageWebServer_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL;
		// Parses the reply text directly; the empty path and null callback mean no file is read.
		readTask = new AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(string.Empty, null);		
		readTask.OnLineRead(messageReceived.result);		
		// Count is 0 or 10 here; a first record with difficulty 0 is treated as an unusable reply.
		if(readTask.dataRead.Count > 0 && readTask.dataRead[0].answerDifficulty > 0) {
			string[] linesToWriteInCache = { messageReceived.result };
			// Built from the first record's key2 and the server's difficulty, while the fallback
			// uses the local key2 and the requested difficulty, so a cache hit needs these to
			// agree.
			string pathToCacheFile = GlobalUtils.GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(readTask.dataRead[0].answerKey2, readTask.dataRead[0].answerDifficulty, theme, layoutsPage);
			MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(new AsyncTaskWriteLinesToFile(linesToWriteInCache, pathToCacheFile, null)));
			Debug.Log("Successful update of layout best/rank score/time world performances from server"+messageReceived.result);
			UpdateDone(WebServerStatsUsingPlayer.State.OK_FROM_SERVER);
		}
		else {
			Debug.LogWarning("Weird result from server (no line read or no valid difficulty):"+messageReceived.result);
			// Treated like a network failure so the cache is tried.
			OnServerRequestFailed(p_msg);
		}
	}
	
	void OnServerRequestFailed(MessageWebServer p_msg) {
		
		Debug.LogWarning("Failed to establish network connection to Update layouts world performances:\n"+p_msg.result+"\nTry to update layouts performances from cache.");
		
		//There was a network failure, trying to update layouts world performances from local cache...
		int k1, k2, k3;		
		// No keys means no cache path, so the update ends with NOK.
		if(GetKeys(out k1, out k2, out k3)) {
			string pathToCacheFile = GlobalUtils.GetPathToStatisticCacheFor_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(k2, (int)difficulty, theme, layoutsPage);			
			readTask = new AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUTS_OF_GIVEN_MEDAL(pathToCacheFile, OnDataReadyInAsyncTask);
			MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(readTask));
		}
		else {
			UpdateDone(WebServerStatsUsingPlayer.State.NOK);
		}
	}		
	
	//-------- CALLBACKS
	
	void OnDataReadyInAsyncTask(AsyncTask p_onExtractFromCacheDone) {	
		// Only a completion of the current readTask counts; any other task reports NOK.
		if(readTask == p_onExtractFromCacheDone) {
			UpdateDone(readTask.IsSuccess() ? WebServerStatsUsingPlayer.State.OK_FROM_CACHE : WebServerStatsUsingPlayer.State.NOK);
		}
		else {
			UpdateDone(WebServerStatsUsingPlayer.State.NOK);
		}
	}
}
