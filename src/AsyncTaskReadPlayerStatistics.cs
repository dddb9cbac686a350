/*
 * Reads a statistics file line by line into a PlayerStatistics object in OnThreadRun, adding each
 * line as a string entry. OnTaskDone then hands that same object to up to two optional callbacks,
 * the first of which also receives the player ID.
 */
using System;
using UnityEngine;

public class AsyncTaskReadPlayerStatistics : AsyncTask
{
    private string absFilePath;
    private string playerID;

    private Action<string,PlayerStatistics> onStatisticsReady1;
    private Action<PlayerStatistics> onStatisticsReady2;
    private PlayerStatistics readPlayerStatistics;

    // Methods **************************************

    public AsyncTaskReadPlayerStatistics(string p_absFilePath, string p_playerID, Action<string,PlayerStatistics> p_onStatisticsReady1, Action<PlayerStatistics> p_onStatisticsReady2)
	{
        absFilePath = p_absFilePath;
        playerID = p_playerID;

        onStatisticsReady1 = p_onStatisticsReady1;
        onStatisticsReady2 = p_onStatisticsReady2;
        // The field has no initializer, so this check always passes and each task starts with a
        // fresh, empty statistics object.
        if (readPlayerStatistics == null)
        {
            readPlayerStatistics = new PlayerStatistics();
        }
	}

	public override void OnThreadRun()
	{
        bool isSuccess = false;
        string[] lines = FilesUtils.ReadFileAsStringArray(absFilePath);
        if (lines != null)
        {
            for (int i = 0; i < lines.Length; ++i)
            {
                readPlayerStatistics.AddAStringEntry(lines[i]);
            }
            // Success depends only on getting a line array back; a file with zero lines still
            // succeeds with empty statistics.
            isSuccess = true;
        }
        SetTaskDone(isSuccess);
    }

    /// <summary>
    /// Both callbacks run whether or not the read succeeded, so on failure they receive the empty
    /// statistics object.
    /// </summary>
    public override void OnTaskDone()
    {
        if (onStatisticsReady1 != null)
        {
            onStatisticsReady1(playerID, readPlayerStatistics);
        }

        if (onStatisticsReady2 != null)
        {
            onStatisticsReady2(readPlayerStatistics);
        }
    }
}
