/*
 * Parses one text line into six per-theme records, each holding an answer id, a theme, a
 * difficulty, a second key, a best score, a player score and a rank. It runs as a file-reading
 * task for the cached copy. It is also built with an empty path and no callback and called
 * directly as a parser for a fresh server reply, after which the caller inspects dataRead.
 */
using UnityEngine;
using System.Collections.Generic;

public class AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME : AsyncTaskReadFromFile
{
    public List<ServerResultBestAndScoreAndRankForTheme> dataRead = new List<ServerResultBestAndScoreAndRankForTheme>();

    //--------------------------------------------------------------------------

    public AsyncTaskStatsReadFromCache_TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME(
        string p_absFilePath, System.Action <AsyncTask> p_onTaskDone):
        base(p_absFilePath, p_onTaskDone)
    {
    }

    //--------------------------------------------------------------------------

    public override bool OnLineRead(string p_line)
    {
        bool lineReadOk = false;

        Debug.Log("ANSWER TYPE_PLAYER_BEST_SCORE_AND_WORLD_RANK_AND_BEST_SCORE_FOR_THEME\n" + p_line);
        
        // Each call replaces the previous records, so only the last line read is kept.
        dataRead.Clear();
        string answerId, answerTheme;
        int answerDiff, answerKey2, playerScore, bestScore, rankScore;
        string[] tab = p_line.Split(GlobalUtils.INNER_STRING_SEPARATOR_ARRAY);
        // The line needs at least 42 fields, six groups of seven. Extra fields are ignored, and a
        // shorter line leaves the list empty so the read fails.
        if (tab.Length >= 6 * 7)
        {
            for (int i = 0; i < 6; i++)
            {
				// Group i starts at field 7*i; for example, group 2 covers fields 14 to 20. A
				// numeric field that TryParse rejects becomes 0 rather than failing the line.
				int p = i * 7;
                answerId = tab[p];
                answerTheme = tab[p + 1];
                int.TryParse(tab[p + 2], out answerDiff);
                int.TryParse(tab[p + 3], out answerKey2);
                int.TryParse(tab[p + 4], out bestScore);
                int.TryParse(tab[p + 5], out playerScore);
                int.TryParse(tab[p + 6], out rankScore);
                ServerResultBestAndScoreAndRankForTheme srbst = new ServerResultBestAndScoreAndRankForTheme();
                srbst.answerId = answerId;
                srbst.answerKey2 = answerKey2;
                srbst.answerDifficulty = answerDiff;
                srbst.answerTheme = answerTheme;
                srbst.playerScore = playerScore;
                srbst.bestScore = bestScore;
                srbst.rankScore = rankScore;
                dataRead.Add(srbst);
            }
        }
        // The line counts as read only when all six records were built.
        lineReadOk = dataRead.Count == 6;
        
        return lineReadOk;
    }


}
