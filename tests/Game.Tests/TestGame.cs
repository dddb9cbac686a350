// Test helper: each test runs the game in its own persistent data folder, with the engine and the
// game's singletons as a fresh start would find them.
using System;
using System.Collections;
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
        typeof(UserPreferences).TypeInitializer.Invoke(null, null);
        // The two singletons' instances stay (static readonly): their contents are emptied.
        Clear(MessageDispatcher.Instance, "observers");
        Clear(StatisticsManager.Instance, "playersStatistics");
    }

    private static void Clear(object p_singleton, string p_dictionary)
    {
        ((IDictionary)p_singleton.GetType().GetField(p_dictionary, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_singleton)).Clear();
    }

    /// <summary>
    /// A fresh run of the player's scenes until the first game is dealt and its tiles have arrived.
    /// </summary>
    public static MahjongManager StartPlayer()
    {
        NewRun();
        Program.Start();
        Xunit.Assert.True(RunUntil(() => MahjongManager.Instance != null && MahjongManager.Instance.GetCurrentTime() > 0f, 30f));
        return MahjongManager.Instance;
    }

    /// <summary>
    /// Deals the layout description with the seed through the controller's messages, as the theme's first layout
    /// under the name given; returns once the tiles have arrived and the clock runs.
    /// </summary>
    public static MahjongGrid Deal(string p_layout, int p_seed, string p_name = "Test")
    {
        MessageDispatcher.Instance.postMessage(MessageLoadNewGameLayout.Create(0, p_name, p_layout));
        MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(p_seed));
        Xunit.Assert.True(RunUntil(() => MahjongManager.Instance.GetCurrentTime() > 0f));
        return MahjongManager.Instance.mahjongGrid;
    }

    /// <summary>
    /// A click of the player on the tile's centre, as seen through the game camera.
    /// </summary>
    public static void ClickTile(int p_tile)
    {
        MahjongManager l_manager = MahjongManager.Instance;
        MahjongGrid l_grid = l_manager.mahjongGrid;
        Vector3 l_screen = l_manager.gameCamera.WorldToScreenPoint(new Vector3(
            l_manager.l_xStart + l_manager.l_xInc * l_grid.getXOfTileAt(p_tile),
            l_manager.l_yStart + l_manager.l_yInc * l_grid.getYOfTileAt(p_tile),
            l_manager.l_zStart + l_manager.l_zInc * l_grid.getZOfTileAt(p_tile)));
        Program.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "click {0} {1}", l_screen.x, l_screen.y));
    }

    /// <summary>
    /// The types of the messages posted while it is attached.
    /// </summary>
    public class Recorder : IMessageObserver
    {
        public System.Collections.Generic.List<Type> posted = new System.Collections.Generic.List<Type>();
        public Action<IMessage> onMessage;

        public Recorder(params Type[] p_types)
        {
            foreach (Type l_type in p_types)
            {
                MessageDispatcher.Instance.attachObserver(this, l_type);
            }
        }

        void IMessageObserver.OnMessage(IMessage p_msg)
        {
            posted.Add(p_msg.GetType());
            if (onMessage != null)
            {
                onMessage(p_msg);
            }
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
            Host.Frame(Program.STEP);
            if (l_frame > p_seconds * 30f)
            {
                System.Threading.Thread.Sleep(10);
            }
        }
        return true;
    }
}
