/*
 * Uploads the statistics saved for later, one at a time. The constructor marks posting as in
 * progress and posts a task that reads the file. Each entry is then sent through
 * WebServerStatsADD_A_GAME_STATISTICS, whose callback triggers the next send, so uploads run
 * strictly in order. When all succeed the file is deleted and OK_FROM_SERVER is reported; on the
 * first failure, the failed entry and those after it are rewritten to the file and the failure
 * state is passed on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WebServerStatsUPLOAD_UNPOSTED_STATISTICS
{
	private System.Action<WebServerStatsUsingPlayer.State> onUpdateDone;
	private List<KeyValuePair<string, StatisticEntry>> statistics;
	private int currentStatisticIndex;
	private string filePath;
    /// <summary>
    /// Static flags shared with WebServerStatsUsingPlayer, which starts an upload only when
    /// hasUnpostedData is set and _isPostingData is not.
    /// </summary>
    public static bool _isPostingData;
    public static bool hasUnpostedData = false;
    public WebServerStatsUPLOAD_UNPOSTED_STATISTICS(System.Action<WebServerStatsUsingPlayer.State> p_onUpdateDone)
    {
        _isPostingData = true;
		onUpdateDone = p_onUpdateDone;
        filePath = GlobalUtils.GetStatisticsToSendLatterOnPath();
		MessageDispatcher.Instance.postMessage(
			MessageAsyncAction.Create(new AsyncTaskStatsReadListOfStatisticsToUpload(filePath, OnStatisticsToSendRead))
		);
	}
	private void OnStatisticsToSendRead(AsyncTask p_task)
	{
		if(p_task.IsSuccess())
		{
			statistics = (p_task as AsyncTaskStatsReadListOfStatisticsToUpload).statisticsToUpload;
			currentStatisticIndex = 0;
			SendStatisticsToServer();
		}
        else
        {
            _isPostingData = false;
            
            // A failed read of an existing file means some line did not parse, so the file is
            // deleted and NOK is reported; a missing file means there is nothing to send.
            if (FilesUtils.IsFileExists(filePath))
            {
                Debug.LogError("File containing statistics to post latter on is corrupted, delete it.");
                RemoveFile();
                onUpdateDone(WebServerStatsUsingPlayer.State.NOK);
            }
            else
            {
                onUpdateDone(WebServerStatsUsingPlayer.State.OK_FROM_SERVER);
            }
        }
	}

	private void RemoveFile()
	{
        FilesUtils.DeleteFile(filePath);
	}

	
	private void SendStatisticsToServer()
	{
		if (currentStatisticIndex < statistics.Count)
		{
			string playerId = statistics[currentStatisticIndex].Key;
			StatisticEntry se = statistics[currentStatisticIndex].Value;
			// Incremented before sending, so currentStatisticIndex - 1 is the entry in flight, and
			// the progress message counts from 1; for the first of three entries it shows 1 of 3.
			currentStatisticIndex++;
			MessageDispatcher.Instance.postMessage(MessageSendingOfflineScoreToServer.Create(statistics.Count, currentStatisticIndex));
			webServerAddGameStat = new WebServerStatsADD_A_GAME_STATISTICS(se, playerId, OnStatisticUploaded);
			webServerAddGameStat.DoUpdate();
		}
		else
		{
            // Also reached at once when the file held no entries, which then deletes it.
            hasUnpostedData = false;
            _isPostingData = false;
			Debug.Log("All the statistics to post latter on have been sent, delete the file.");
			RemoveFile();
			onUpdateDone(WebServerStatsUsingPlayer.State.OK_FROM_SERVER);
		}
	}
    WebServerStatsADD_A_GAME_STATISTICS webServerAddGameStat;
	private void OnStatisticUploaded(WebServerStatsUsingPlayer.State p_state)
	{
		if(p_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER)
		{
			SendStatisticsToServer();
		}
		else
		{
            _isPostingData = false;
			// Only the statistic that failed and those after it are left to post
			List<string> linesLeft = new List<string>();
			// currentStatisticIndex - 1 is the entry that just failed. With 5 entries and the
			// third failing, the index is 3, so zero-based entries 2 to 4 are written back.
			for (int i = currentStatisticIndex - 1; i < statistics.Count; i++)
			{
				linesLeft.Add(statistics[i].Key + GlobalUtils.INNER_STRING_SEPARATOR + statistics[i].Value.ToString() + "\n");
			}
			// hasUnpostedData stays set, so a later player update tries the remaining entries
			// again.
			FilesUtils.WriteAllLinesToFile(linesLeft.ToArray(), filePath);
			onUpdateDone(p_state);
		}
	}
}
