/*
 * Holds a player's list of statistic entries and converts it to and from text, one entry per line.
 * Text is parsed entry by entry through StatisticEntry.CreateFromString, which rejects any entry
 * whose check value doesn't match. ConvertToStrings produces lines in that same format.
 * InitializeAsDummyForTests appends three fixed sample entries.
 */
using System.Collections.Generic;

public class PlayerStatistics
{
    public PlayerStatistics()
    {
        statistics = new List<StatisticEntry>();
    }

    /// <summary>
    /// The setter is private, so the list object is fixed after construction, though callers can
    /// still change what it contains.
    /// </summary>
    public List<StatisticEntry> statistics
    {
        get;
        private set;
    }

    public void AddEntry(StatisticEntry p_se)
    {
        statistics.Add(p_se);
    }

    /// <summary>
    /// Appends one won, one lost and one draw entry, each with p_index added to its layout name;
    /// entries already in the list stay.
    /// </summary>
    public void InitializeAsDummyForTests(int p_index)
    {
        StatisticEntry se = new StatisticEntry();
        se.SetDate(20120103);
        se.SetDifficulty(StatisticEntry.Difficulty.DIFFICULTY_NOVICE);
        se.SetLayoutName("myasslevel" + p_index);
        se.SetMode(StatisticEntry.Mode.MODE_SINGLE_PLAYER);
        se.SetRandom(1234);
        se.SetScore(978349789);
        se.SetTime(103);
        se.SetState(StatisticEntry.State.STATE_WON);
        statistics.Add(se);

        StatisticEntry se2 = new StatisticEntry();
        se2.SetDate(20111203);
        se2.SetDifficulty(StatisticEntry.Difficulty.DIFFICULTY_NOVICE);
        se2.SetLayoutName("test " + p_index);
        se2.SetMode(StatisticEntry.Mode.MODE_SINGLE_PLAYER);
        se2.SetRandom(134);
        se2.SetScore(0);
        se2.SetTime(0);
        se2.SetState(StatisticEntry.State.STATE_LOST);
        statistics.Add(se2);

        StatisticEntry se3 = new StatisticEntry();
        se3.SetDate(20130109);
        se3.SetDifficulty(StatisticEntry.Difficulty.DIFFICULTY_NOVICE);
        se3.SetLayoutName("mymulty" + p_index);
        se3.SetMode(StatisticEntry.Mode.MODE_MULTI_PLAYER);
        se3.SetRandom(1234);
        se3.SetScore(3215);
        se3.SetTime(1);
        se3.SetState(StatisticEntry.State.STATE_DRAW);
        statistics.Add(se3);
    }

    /// <summary>
    /// Returns false for null or for text that CreateFromString rejects, and adds nothing in that
    /// case.
    /// </summary>
    public bool AddAStringEntry(string p_entry)
    {
        bool returnValue = false;

        if (p_entry != null)
        {
            StatisticEntry se = StatisticEntry.CreateFromString(p_entry);
            if (se != null)
            {
                statistics.Add(se);
                returnValue = true;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Creates the statistics entries from one string with many statistics entries.
    /// </summary>
    /// <returns><c>true</c>, if CreateFromFileContent was successful, <c>false</c> otherwise.</returns>
    /// <param name="p_fileContent">one string with many statistics entries, separated by line separators</param>
    public bool CreateFromFileContent(string p_fileContent)
    {
        bool returnValue = true;

        // p_fileContent must not be null. An empty piece, such as Split yields for empty content
        // or after a trailing separator, fails to parse and makes the result false.
        string[] entries = p_fileContent.Split(GlobalUtils.LINE_SEPARATOR_ARRAY);

        if (entries != null)
        {
            for (int statCounter = 0, statMax = entries.Length; statCounter < statMax; ++statCounter)
            {
                string stat = entries[statCounter];

                // Stops at the first bad line and returns false, but any lines added before it
                // stay in the list.
                if (!AddAStringEntry(stat))
                {
                    returnValue = false;
                    break;
                }
            }
        }
        else
        {
            returnValue = false;
        }


        return returnValue;
    }

    public string[] ConvertToStrings()
    {
        string[] resultEntries = new string[statistics.Count];

        for (int statCounter = 0, statMax = statistics.Count; statCounter < statMax; ++statCounter)
        {
            // Each line ends with a freshly computed check value, so it parses back through
            // CreateFromFileContent.
            resultEntries[statCounter] = statistics[statCounter].ToString();
        }

        return resultEntries;
    }
}
