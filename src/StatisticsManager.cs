/*
 * Keeps an in-memory cache of statistics per player ID and moves it to and from disk through
 * asynchronous tasks posted to the MessageDispatcher. Reads are served from the cache when
 * present, or else loaded from the player's file, which then fills the cache. Writes turn the
 * cached object into lines and write them to that same per-player path.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatisticsManager {

	/// <summary>
	/// Keyed by player ID; the dictionary holds at most one PlayerStatistics per ID.
	/// </summary>
	private Dictionary<string,PlayerStatistics> playersStatistics = new Dictionary<string,PlayerStatistics>();

	// Private constructor. No Init() needed.
	private StatisticsManager () {
	}
	
	//the instance is created by the first call to Instance()
	private static readonly StatisticsManager instance = new StatisticsManager();

	public void AddPlayerStatisticEntry(string p_playerID, StatisticEntry p_entry) {
		
		// Creating an empty entry here means a later GetPlayerStatistics for this ID finds it
		// cached and does not read the file.
		if(!playersStatistics.ContainsKey(p_playerID)) {
			playersStatistics.Add(p_playerID, new PlayerStatistics());
		}
		PlayerStatistics ps = null;
		if(playersStatistics.TryGetValue(p_playerID, out ps)) {
			ps.AddEntry(p_entry);
		}
	}
	
	/// <summary>
	/// When the ID is cached, the callback runs at once inside this call; otherwise it is handed to
	/// the reload task and runs later.
	/// </summary>
	public void GetPlayerStatistics(string p_playerID, System.Action<PlayerStatistics> p_onStatisticsReady) {
		PlayerStatistics ps = null;
		if(playersStatistics.TryGetValue(p_playerID, out ps)) {
			if(p_onStatisticsReady != null) {
				p_onStatisticsReady(ps);
			}
		}
		else {
			ReloadPlayerStatistics(p_playerID, p_onStatisticsReady);
		}
	}
		
	
	public void WritePlayerStatistics(string p_playerID, System.Action<bool> p_onWriteFinished) {
		PlayerStatistics ps = null;
		if(playersStatistics.TryGetValue(p_playerID, out ps)) {
			if(ps != null) {
				string[] statsAsStrings = ps.ConvertToStrings();
				string path = GlobalUtils.GetPlayerStatisticsPath(p_playerID);
				MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(new AsyncTaskWriteLinesToFile(statsAsStrings, path, p_onWriteFinished)));
			}
		}
		else if(p_onWriteFinished != null) {
			// Unknown player ID: failure is reported right away without touching disk.
			p_onWriteFinished(false);
		}
	}
	
	public static StatisticsManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	private void ReloadPlayerStatistics(string p_playerID, System.Action<PlayerStatistics> p_onStatisticsReady) {
		
		string playerStatsFilePath = GlobalUtils.GetPlayerStatisticsPath(p_playerID);
		MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(
			new AsyncTaskReadPlayerStatistics(playerStatsFilePath, p_playerID,
			                                  delegate(string p_playerId, PlayerStatistics p_ps) {
			UpdatePlayerStatistics(p_playerId, p_ps);
			}
			, p_onStatisticsReady)));
	}

	/// <summary>
	/// Called from the reload task with the loaded result; a null result leaves the cache as it
	/// was.
	/// </summary>
	private void UpdatePlayerStatistics(string p_playerID, PlayerStatistics p_ps) {
		if(p_ps != null) {
			// Removing first is needed because Dictionary.Add throws on a duplicate key.
			if(playersStatistics.ContainsKey(p_playerID)) {
				playersStatistics.Remove(p_playerID);
			}
			playersStatistics.Add(p_playerID, p_ps);
		}
	}
}
