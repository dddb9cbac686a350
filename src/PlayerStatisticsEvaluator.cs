/*
 * Answers best-score, best-time and completion-count queries over a PlayerStatistics and caches
 * each answer. Initialize sets the statistics and calls ClearCaches, which numbers every distinct
 * theme and layout name from 1 in order of first appearance. ComputeEvaluatorHash packs those
 * numbers with mode, state and difficulty into one int, and that int keys the per-query caches.
 * The queries filter entries with LINQ and store the result, including -1 for no match, so
 * repeated calls don't rescan. The component survives scene loads.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerStatisticsEvaluator : MonoBehaviour
{
    /// <summary>
    /// Must be set through Initialize before the query methods run; IsReady reports whether it has
    /// been.
    /// </summary>
    private PlayerStatistics playerStatistics;

    private Dictionary<string, int> layoutsHashIdentifiers = new Dictionary<string, int>();
    private Dictionary<string, int> themeHashIdentifiers = new Dictionary<string, int>();

    /// <summary>
    /// Static, so all instances share them; each holds the next id to hand out, and ClearCaches
    /// resets both to 1.
    /// </summary>
    private static int hashCounterThemes = 1;
    private static int hashCounterLayouts = 1;


    /// <summary>
    /// Four caches keyed by ComputeEvaluatorHash; each query method has its own, so equal keys in
    /// different caches don't clash.
    /// </summary>
    private Dictionary<int, int> cacheLayoutBestScore = new Dictionary<int, int>();
    private Dictionary<int, int> cacheLayoutBestTime = new Dictionary<int, int>();
    private Dictionary<int, int> cacheThemeBestScore = new Dictionary<int, int>();
    private Dictionary<int, int> cacheThemeMedals = new Dictionary<int, int>();

    private void Awake()
    {
        // Keeps this component, and its caches, alive when a new scene loads.
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
    }

    public bool IsReady()
    {
        return playerStatistics != null;
    }

	public void Initialize(PlayerStatistics p_ps)
    {
        playerStatistics = p_ps;
        ClearCaches();
    }

    /// <summary>
    /// Cached answers persist until this runs again. Entries added to the statistics afterwards are
    /// not reflected, and names first seen afterwards get id 0.
    /// </summary>
    public void ClearCaches()
    {
        layoutsHashIdentifiers.Clear();
        themeHashIdentifiers.Clear();
        hashCounterThemes = hashCounterLayouts = 1;

        cacheLayoutBestScore.Clear();
        cacheLayoutBestTime.Clear();
        cacheThemeBestScore.Clear();
        cacheThemeMedals.Clear();

        if (playerStatistics != null && playerStatistics.statistics != null)
        {
            foreach (StatisticEntry entry in playerStatistics.statistics)
            {
                // Entries with a null theme or layout name get no id for that name.
                if (entry.GetThemeName() != null && !themeHashIdentifiers.ContainsKey(entry.GetThemeName()))
                {
                    themeHashIdentifiers.Add(entry.GetThemeName(), hashCounterThemes++);
                }

                if (entry.GetLayoutName() != null && !layoutsHashIdentifiers.ContainsKey(entry.GetLayoutName()))
                {
                    layoutsHashIdentifiers.Add(entry.GetLayoutName(), hashCounterLayouts++);
                }
            }
        }
    }




    /// <summary>
    /// Unknown names yield 0, the default TryGetValue leaves, since real ids start at 1. The name
    /// must not be null, because Dictionary rejects null keys.
    /// </summary>
    private int GetLayoutHashIdentifier(string p_layoutName)
    {
        int theValue = 0;
        layoutsHashIdentifiers.TryGetValue(p_layoutName, out theValue);
        return theValue;
    }

    private int GetThemeHashIdentifier(string p_themeName)
    {
        int theValue = 0;
        themeHashIdentifiers.TryGetValue(p_themeName, out theValue);
        return theValue;
    }

    /// <summary>
    /// Bits 0-2 hold mode, 3-5 state, 6-8 difficulty, 9-18 the theme id, and bit 19 upward the
    /// layout id; keys stay distinct while theme ids are below 1024. Example: single player (1),
    /// won (1), normal (2), theme id 2 and layout id 3 give 1 + 8 + 128 + 1024 + 1572864 = 1574025.
    /// </summary>
    private int ComputeEvaluatorHash(string p_themeName, string p_layoutName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
    {
        int n = 0;

        n |= (int)p_mode;
        n |= (int)p_state << 3;
        n |= (int)p_difficulty << 6;
        n |= GetThemeHashIdentifier(p_themeName) << 9;
        // Theme-level queries pass null here, which leaves the layout bits at 0.
        if (p_layoutName != null)
        {
            n |= GetLayoutHashIdentifier(p_layoutName) << 19;
        }

        return n;
    }

    /// <summary>
    /// Returns the highest score among entries matching theme, mode, state and difficulty across
    /// all layouts, or -1 when none match. Call it only once IsReady is true, because the query
    /// reads playerStatistics.statistics directly.
    /// </summary>
    public int GetThemeBestScore(string p_themeName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
    {
        int result = 0;

        int hash = ComputeEvaluatorHash(p_themeName, null, p_mode, p_state, p_difficulty);
        if (!cacheThemeBestScore.TryGetValue(hash, out result))
        {
            IEnumerable<StatisticEntry> matchingEntries = from entry in playerStatistics.statistics
                                                                  where entry.GetThemeName() == p_themeName &&
                                                                  entry.GetDifficulty() == p_difficulty &&
                                                                  entry.GetState() == p_state &&
                                                                  entry.GetMode() == p_mode

                                                                  select entry;



            // The -1 for no match is cached too, so later calls skip the scan.
            if (matchingEntries.Count() > 0)
            {
                foreach (StatisticEntry entry in matchingEntries)
                {
                    // result starts at 0, so matches whose scores are all negative yield 0, not
                    // -1. Example: scores 500 and 1200 give 1200.
                    if (entry.GetScore() > result)
                    {
                        result = entry.GetScore();
                    }
                }
            }
            else
            {
                result = -1;
            }

            cacheThemeBestScore.Add(hash, result);
        }

        return result;
    }

    /// <summary>
    /// Works like GetThemeBestScore but also filters by layout name, and keeps its own cache.
    /// </summary>
    public int GetLayoutBestScore(string p_themeName, string p_layoutName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
    {
        int result = 0;

        int hash = ComputeEvaluatorHash(p_themeName, p_layoutName, p_mode, p_state, p_difficulty);
        if (!cacheLayoutBestScore.TryGetValue(hash, out result))
        {
            IEnumerable<StatisticEntry> matchingEntries = from entry in playerStatistics.statistics
                                                                  where entry.GetThemeName() == p_themeName &&
                                                                  entry.GetLayoutName() == p_layoutName &&
                                                                  entry.GetDifficulty() == p_difficulty &&
                                                                  entry.GetState() == p_state &&
                                                                  entry.GetMode() == p_mode

                                                                  select entry;



            if (matchingEntries.Count() > 0)
            {

                foreach (StatisticEntry entry in matchingEntries)
                {
                    if (entry.GetScore() > result)
                    {
                        result = entry.GetScore();
                    }
                }
            }
            else
            {
                result = -1;
            }

            cacheLayoutBestScore.Add(hash, result);
        }

        return result;
    }

    /// <summary>
    /// Returns the lowest time among entries matching theme, layout, mode, state and difficulty, or
    /// -1 when none match; call it only once IsReady is true.
    /// </summary>
    public int GetLayoutBestTime(string p_themeName, string p_layoutName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
    {
        int result = 0;

        int hash = ComputeEvaluatorHash(p_themeName, p_layoutName, p_mode, p_state, p_difficulty);
        if (!cacheLayoutBestTime.TryGetValue(hash, out result))
        {
            IEnumerable<StatisticEntry> matchingEntries = from entry in playerStatistics.statistics
                                                                  where entry.GetThemeName() == p_themeName &&
                                                                  entry.GetLayoutName() == p_layoutName &&
                                                                  entry.GetDifficulty() == p_difficulty &&
                                                                  entry.GetState() == p_state &&
                                                                  entry.GetMode() == p_mode

                                                                  select entry;



            if (matchingEntries.Count() > 0)
            {
                // The start value acts as a ceiling: if every match is at 99999 or more, the
                // result is 99999. Example: times 340 and 125 give 125.
                result = 99999;
                foreach (StatisticEntry entry in matchingEntries)
                {
                    if (entry.GetTime() < result)
                    {
                        result = entry.GetTime();
                    }
                }
            }
            else
            {
                result = -1;
            }

            cacheLayoutBestTime.Add(hash, result);
        }

        return result;
    }

    /// <summary>
    /// Builds the theme name, then one record per layout among matching entries: layout name,
    /// layout description CRC, best score and best time, each field followed by
    /// INNER_STRING_SEPARATOR. The result is not cached.
    /// </summary>
    private string SynthetizeTheResultsForTheme(string p_themeName, StatisticEntry.Mode p_mode, StatisticEntry.State p_state, StatisticEntry.Difficulty p_difficulty)
    {
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        result.Append(p_themeName);
        result.Append(GlobalUtils.INNER_STRING_SEPARATOR);

        IEnumerable<StatisticEntry> matchingEntries = from entry in playerStatistics.statistics
                                                              where entry.GetThemeName() == p_themeName &&
                                                              entry.GetDifficulty() == p_difficulty &&
                                                              entry.GetState() == p_state &&
                                                              entry.GetMode() == p_mode

                                                              select entry;

        // Grouping by layout name puts entries with a null layout name together in one group.
        IEnumerable<IGrouping<string, StatisticEntry>> queryGrouping =
            from entry in matchingEntries
            group entry
            by entry.GetLayoutName();

        foreach (var groupOfEntries in queryGrouping)
        {
            int l_score = 0;
            int l_time = 9999999;
            foreach (var entry in groupOfEntries)
            {
                if (entry.GetScore() > l_score)
                {
                    l_score = entry.GetScore();
                }
                if (entry.GetTime() < l_time)
                {
                    l_time = entry.GetTime();
                }
            }


            // Takes the layout description CRC of the first entry that reaches the best score and
            // of the first that reaches the best time. A layout is written only when both CRCs are
            // equal, so a record never mixes two layout descriptions.
            int valueScore = (from entry in groupOfEntries
                              where entry.GetScore() == l_score
                              select entry).First().GetLayoutDescriptionCRC();
            int valueTime = (from entry in groupOfEntries
                             where entry.GetTime() == l_time
                             select entry).First().GetLayoutDescriptionCRC();

            if (valueScore == valueTime)
            {
                result.Append(groupOfEntries.Key);
                result.Append(GlobalUtils.INNER_STRING_SEPARATOR);
                result.Append(valueScore);
                result.Append(GlobalUtils.INNER_STRING_SEPARATOR);
                result.Append(l_score);
                result.Append(GlobalUtils.INNER_STRING_SEPARATOR);
                result.Append(l_time);
                result.Append(GlobalUtils.INNER_STRING_SEPARATOR);
            }
        }

        return result.ToString();
    }

    // computes the number of levels done that has a medal.
    public int GetCountOfLayoutsDoneForMedals(string p_themeName, StatisticEntry.Difficulty p_difficulty)
    {
        // Counts distinct layout names with at least one single-player win for the given theme and
        // difficulty.
        int result = 0;

        // Uses the same key as GetThemeBestScore for single player and won, but stores it in a
        // separate cache.
        int hash = ComputeEvaluatorHash(p_themeName, null, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, p_difficulty);
        if (!cacheThemeMedals.TryGetValue(hash, out result))
        {
            // Without statistics it returns 0 and caches nothing, so the query runs again on a
            // later call.
            if (playerStatistics != null && playerStatistics.statistics != null)
            {
                IEnumerable<StatisticEntry> matchingEntries = from entry in playerStatistics.statistics
                                                                      where entry.GetThemeName() == p_themeName &&
                                                                      entry.GetDifficulty() == p_difficulty &&
                                                                      entry.GetState() == StatisticEntry.State.STATE_WON &&
                                                                      entry.GetMode() == StatisticEntry.Mode.MODE_SINGLE_PLAYER

                                                                      select entry;

                IEnumerable<IGrouping<string, StatisticEntry>> queryGrouping =
                    from entry in matchingEntries
                    group entry
                    by entry.GetLayoutName();

                result = queryGrouping.Count();

                cacheThemeMedals.Add(hash, result);
            }
        }

        return result;
    }

    /// <summary>
    /// Sums the time of every entry, whatever its mode or state, without caching; each entry left
    /// at the default time of -1 subtracts one.
    /// </summary>
    public int GetTotalPlayingTime()
    {
        int totalTime = 0;

        if (playerStatistics != null && playerStatistics.statistics != null)
        {
            foreach (StatisticEntry entry in playerStatistics.statistics)
            {
                totalTime += entry.GetTime();
            }
        }

        return totalTime;
    }
}
