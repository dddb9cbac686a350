// Test helper: each test runs the game in its own persistent data folder, with the engine and the
// game's singletons as a fresh start would find them.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    /// <summary>
    /// A new empty persistent data folder, then a fresh start.
    /// </summary>
    public static string NewRun()
    {
        string l_folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(l_folder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", l_folder);
        Restart();
        return l_folder;
    }

    /// <summary>
    /// What a restart of the program does: no object, no observer, and the static state of the
    /// game's classes as when they were first loaded; the files stay.
    /// </summary>
    public static void Restart()
    {
        Host.Reset();
        foreach (Type l_type in new[] { typeof(MessageDispatcher), typeof(UserPreferences), typeof(StatisticsManager) })
        {
            l_type.TypeInitializer.Invoke(null, null);
        }
    }

    /// <summary>
    /// Runs frames until the condition holds, for at most p_seconds of game time (and real time,
    /// for loads that go through the network).
    /// </summary>
    public static bool RunUntil(Func<bool> p_condition, float p_seconds = 10f)
    {
        DateTime l_end = DateTime.Now.AddSeconds(p_seconds);
        for (int l_frame = 0; !p_condition(); ++l_frame)
        {
            if (l_frame > p_seconds * 30f && DateTime.Now > l_end)
            {
                return false;
            }
            Host.Frame(1f / 30f);
            if (l_frame > p_seconds * 30f)
            {
                System.Threading.Thread.Sleep(10);
            }
        }
        return true;
    }
}
