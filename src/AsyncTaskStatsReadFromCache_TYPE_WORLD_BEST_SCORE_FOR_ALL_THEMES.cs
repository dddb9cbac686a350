/*
 * Parses a line holding an id, a difficulty, a count, and then that many pairs of theme name and
 * score into the id, difficulty and scores fields. It serves both as a cache-file reader and as a
 * direct parser of a server reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class AsyncTaskStatsReadFromCache_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES : AsyncTaskReadFromFile
{
    public string id;
    public int difficulty;
	public Dictionary<string, int> scores = new Dictionary<string, int>();
    
    //--------------------------------------------------------------------------

    public AsyncTaskStatsReadFromCache_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(
        string p_absFilePath, System.Action <AsyncTask> p_onTaskDone):
        base(p_absFilePath, p_onTaskDone)
    {
    }

    //--------------------------------------------------------------------------

    public override bool OnLineRead(string p_line)
    {
		bool lineReadOk = false;
			
		string[] tab = p_line.Split(GlobalUtils.INNER_STRING_SEPARATOR_ARRAY);
		if (tab.Length >= 4)
		{
			//0 id, 1 difficulté, 2 len, 2*(p)+3 : le nom du theme, 2*(p)+4 le score
			id = tab[0];
			int.TryParse(tab[1], out this.difficulty);
			int len = 0;
			if ( int.TryParse(tab[2], out len) )
			{
				// The loop stops after len pairs or when pair p's score field would lie past the
				// end. With len 3 and 8 fields, pairs 0 and 1 (fields 3 to 6) are read, and pair 2
				// stops because field 8 does not exist.
				for( int p=0, f = len; p<f && 4 + 2 * p < tab.Length; ++p )
				{
					string themeName = tab[3 + 2 * p];
					int themeScore = 0;
					if ( int.TryParse(tab[4 + 2 * p], out themeScore) )
					{
						// A theme name repeated in the line, or already present from an earlier
						// line, makes Add throw, since scores is never cleared here.
						scores.Add(themeName, themeScore);
					}
				}
				// Success depends only on the count parsing, and scores that fail to parse are
				// skipped without failing the line.
				lineReadOk = true;
			}
		}
           
        return lineReadOk;
    }

}
