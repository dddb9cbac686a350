/*
 * Reads the file of statistics kept for later upload, one line per entry in the form player id,
 * separator, serialized statistic. Entries whose player is recognized and whose statistic parses
 * are collected in order in statisticsToUpload.
 */
using UnityEngine;
using System.Collections.Generic;

public class AsyncTaskStatsReadListOfStatisticsToUpload : AsyncTaskReadFromFile
{
    public List<KeyValuePair<string, StatisticEntry>> statisticsToUpload = new List<KeyValuePair<string, StatisticEntry>>();

    //--------------------------------------------------------------------------

    public AsyncTaskStatsReadListOfStatisticsToUpload(
        string p_absFilePath, System.Action <AsyncTask> p_onTaskDone):
        base(p_absFilePath, p_onTaskDone)
    {
    }

    //--------------------------------------------------------------------------

    public override bool OnLineRead(string p_line)
    {
        // An empty line counts as read without error.
        bool lineReadOk = p_line == string.Empty; // after the '\n' that ends each line (DialogWin)
        
        if( p_line != null && p_line.Length > 1)
        {
            int i = p_line.IndexOf(GlobalUtils.INNER_STRING_SEPARATOR);
            // Requiring i > 0 demands a non-empty player id before the separator, so a line
            // without a separator, or starting with one, fails the read.
            if( i > 0)
            {
                string playerID = p_line.Substring(0, i);
                string statLine = p_line.Substring(i+GlobalUtils.INNER_STRING_SEPARATOR.Length);
                StatisticEntry se = StatisticEntry.CreateFromString(statLine);
                if ( UserPreferences.IsPlayerRecognized(playerID) && se != null )
                {
                    statisticsToUpload.Add( new KeyValuePair<string, StatisticEntry>(playerID, se ) );
                }
                // The line counts as read even when the entry is dropped for an unrecognized
                // player or an unparsable statistic.
                lineReadOk = true;
            }
        }
        

        return lineReadOk;
    }


}
