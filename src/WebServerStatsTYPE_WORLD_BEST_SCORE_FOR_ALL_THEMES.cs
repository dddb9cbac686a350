/*
 * Fetches the world best score of every theme for one difficulty and hands the name-to-score
 * dictionary to the callback. UpdateFromServer posts a web request. A reply with a positive
 * difficulty is parsed, delivered and written to a cache file keyed by that difficulty, while a
 * failed request or a bad reply falls back to reading that cache file asynchronously. readTask
 * holds the task whose result is delivered.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebServerStatsTYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES
{
	/// <summary>
	/// Shared by all instances and incremented per request, so successive requests send distinct
	/// callCounter values.
	/// </summary>
	static int requestCounter = 0;
	StatisticEntry.Difficulty difficulty;
	System.Action<StatisticEntry.Difficulty, Dictionary<string, int>> onResultAvailable;
	
	public WebServerStatsTYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(
		StatisticEntry.Difficulty p_difficulty,
		System.Action<StatisticEntry.Difficulty, Dictionary<string, int>> p_onResultAvailable)
	{
		difficulty = p_difficulty;
		onResultAvailable = p_onResultAvailable;
	}
	
	public void UpdateFromServer()
	{
		WWWForm info = new WWWForm();
		info.AddField("requestType", (int)MessageWebServer.Type.TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES );
		info.AddField("difficulty", (int)difficulty);
		info.AddField("callPlateform", UserPreferences.GetPlateform());
		info.AddField("callCounter", requestCounter++);
		MessageDispatcher.Instance
			.postMessage(new MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(
				info,
				OnUpdateFromServerSucceed,
				OnUpdateFromServerFailed));
	}
	
	private void OnUpdateFromServerSucceed(MessageWebServer p_msg)
	{
		MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES msg=
			p_msg as MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES;
		// The read task serves only as a parser here, with an empty path and no callback, so the
		// reply is parsed synchronously.
		readTask = new AsyncTaskStatsReadFromCache_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(string.Empty, null);
		readTask.OnLineRead(msg.result);
		// A difficulty of 0 or below, including a field that did not parse, marks the reply as
		// unusable.
		if (readTask.difficulty > 0)//la difficulté est la clé du fichier stats type 3
		{
			// readTask is the task just parsed, so the callback fires here, before the cache write
			// is even posted.
			OnDataReadyInAsyncTask(readTask);
			// The raw reply is cached verbatim, so a later cache read parses exactly the same
			// line.
			string[] lines = { msg.result };
			string filepathUsedAsKey = GlobalUtils.GetPathToStatisticCacheFor_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(readTask.difficulty);
			MessageDispatcher.Instance
				.postMessage(MessageAsyncAction.Create(
					new AsyncTaskWriteLinesToFile(lines, filepathUsedAsKey, null)));
			Debug.Log("Successful update of themes world performances from server" + msg.result);
		}
		else
		{
			Debug.LogWarning("Weird result from server (no valid difficulty):" + msg.result);
			ExtractFromCache();
		}
	}
	
	private void OnUpdateFromServerFailed(MessageWebServer p_msg)
	{
		Debug.Log("Failed to establish network connection to Update themes world performances, try from cache...");
		ExtractFromCache();
	}
	
	private void ExtractFromCache()
	{
		string filepathUsedAsKey = GlobalUtils.GetPathToStatisticCacheFor_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES((int)difficulty);
		readTask = new AsyncTaskStatsReadFromCache_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(filepathUsedAsKey, OnDataReadyInAsyncTask);
		MessageDispatcher.Instance
			.postMessage(MessageAsyncAction.Create(readTask));
	}

	AsyncTaskStatsReadFromCache_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES readTask;

	private void OnDataReadyInAsyncTask(AsyncTask p_onExtractFromCacheDone)
	{
		// Only the current readTask's result is delivered, and the callback runs even when the
		// cache read failed, possibly with an empty dictionary.
		if(readTask == p_onExtractFromCacheDone )
		{
			onResultAvailable.Invoke(difficulty, readTask.scores);
		}
	}

}
