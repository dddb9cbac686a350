// The game's own code running on the engine stand-in.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the game's own classes on the test host, one concern per test: layout descriptions,
/// preferences and statistics across a restart, file helpers, the message dispatcher, theme
/// descriptions, downloads and scene 0's first frames. Most tests begin with TestGame.NewRun or
/// StartPlayer for a fresh data folder. Persistence is checked by writing, calling
/// TestGame.Restart, which keeps the files but resets objects and static state, then reading back.
/// Asynchronous work is awaited with TestGame.RunUntil on a flag set by a callback or a message.
/// </summary>
public class StartTests
{
    [Fact]
    public void LayoutDescriptionIsParsedAndSavedBack()
    {
        MahjongLayout l_layout = new MahjongLayout();
        // The counts below show that this description gives four tiles over two depths.
        Assert.True(l_layout.loadFromStringDescription("c4i0,0,0i2,0,0i0,2,0i2,0,1"));
        Assert.Equal(4, l_layout.getCountOfTiles());
        Assert.Equal(2, l_layout.getCountOfDepths());

        MahjongLayout l_copy = new MahjongLayout();
        // A round trip: the saved text, loaded into a new layout and saved again, gives the same
        // text and the same CRC.
        Assert.True(l_copy.loadFromStringDescription(l_layout.saveToStringDescription()));
        Assert.Equal(l_layout.saveToStringDescription(), l_copy.saveToStringDescription());
        Assert.Equal(l_layout.computeCRC(), l_copy.computeCRC());
        // A description that is only "c0" is refused.
        Assert.False(new MahjongLayout().loadFromStringDescription("c0"));
    }

    [Fact]
    public void PreferencesAndPlayersSurviveARestart()
    {
        TestGame.NewRun();
        // The default players are created first, so that player 2 exists to be edited.
        UserPreferences.CreateAllPlayers();
        PlayerDefinition l_player = UserPreferences.GetPlayerDefinition(UserPreferences.IDENTIFIER_PLAYER_2);
        l_player.SetName("Alice");
        UserPreferences.UpdatePlayerDefinition(UserPreferences.IDENTIFIER_PLAYER_2, l_player);
        UserPreferences.SetCurrentPlayerID(UserPreferences.IDENTIFIER_PLAYER_2);
        UserPreferences.SetLastLayoutPlayedIndex(7);
        UserPreferences.SetCurrentDifficulty(StatisticEntry.Difficulty.DIFFICULTY_EXPERT);
        Application.Quit();

        // After the restart player 2 keeps its new name while player 1 still has its default
        // PLAYER1.
        TestGame.Restart();
        Assert.Equal("Alice", UserPreferences.GetPlayerDefinition(UserPreferences.IDENTIFIER_PLAYER_2).GetName());
        Assert.Equal("PLAYER1", UserPreferences.GetPlayerDefinition(UserPreferences.IDENTIFIER_PLAYER_1).GetName());
        Assert.Equal(UserPreferences.IDENTIFIER_PLAYER_2, UserPreferences.GetCurrentPlayerID());
        Assert.Equal(7, UserPreferences.GetLastLayoutPlayedIndex());
        Assert.Equal(StatisticEntry.Difficulty.DIFFICULTY_EXPERT, UserPreferences.GetCurrentDifficulty());
        // Updating an identifier that is not one of the players returns false.
        Assert.False(UserPreferences.UpdatePlayerDefinition("PLAYER_9", l_player));
    }

    [Fact]
    public void StatisticEntryIsWrittenAndReadBack()
    {
        TestGame.NewRun();
        // The statistics write and read below complete over frames, with a GlobalAsyncActions
        // component on a Globals object.
        new GameObject("Globals").AddComponent<GlobalAsyncActions>();
        StatisticEntry l_entry = StatisticEntry.CreateRandom("asian", "Layout 1");
        StatisticsManager.Instance.AddPlayerStatisticEntry("PLAYER_0", l_entry);
        bool? l_written = null;
        // The callback receives whether the write succeeded; null means it has not run yet.
        StatisticsManager.Instance.WritePlayerStatistics("PLAYER_0", p_ok => l_written = p_ok);
        Assert.True(TestGame.RunUntil(() => l_written != null));
        Assert.True(l_written);

        TestGame.Restart();
        // The restart removed every object, so the component is added again.
        new GameObject("Globals").AddComponent<GlobalAsyncActions>();
        PlayerStatistics l_read = null;
        StatisticsManager.Instance.GetPlayerStatistics("PLAYER_0", p_stats => l_read = p_stats);
        Assert.True(TestGame.RunUntil(() => l_read != null));
        // Exactly one entry is read back, with the same text and a valid CRC.
        StatisticEntry l_back = Assert.Single(l_read.statistics);
        Assert.Equal(l_entry.ToString(), l_back.ToString());
        Assert.True(l_back.IsCRCValid());
        // A string of only three fields gives no entry.
        Assert.Null(StatisticEntry.CreateFromString("0|1|asian"));
    }

    [Fact]
    public void FilesAreWrittenUnderAPlainNameAndNamedThroughADottedFolder()
    {
        string l_folder = TestGame.NewRun();
        string l_current = Directory.GetCurrentDirectory();
        // The current folder becomes the data folder so that the plain name resolves there; it is
        // restored in finally.
        Directory.SetCurrentDirectory(l_folder);
        try
        {
            Assert.True(FilesUtils.WriteAllLinesToFile(new[] { "line" }, "plain.txt"));
        }
        finally
        {
            Directory.SetCurrentDirectory(l_current);
        }
        Assert.Equal("line", File.ReadAllText(Path.Combine(l_folder, "plain.txt")));
        // Only the part after the last slash is stripped of its extension, so "themes.v2/file"
        // gives "file" and the dot in the folder is ignored.
        Assert.Equal("file", FilesUtils.ExtractFileNameWithoutExtention("themes.v2/file"));
    }

    [Fact]
    public void AnObserverThatDetachesItselfLeavesTheMessageToTheNextOne()
    {
        TestGame.NewRun();
        TestGame.Recorder l_first = new TestGame.Recorder(typeof(MessageEnableInputs));
        // The first recorder detaches itself while the message is dispatched to it, and the one
        // attached after it must still receive that message exactly once.
        l_first.onMessage = p_msg => MessageDispatcher.Instance.detachObserver(l_first);
        TestGame.Recorder l_next = new TestGame.Recorder(typeof(MessageEnableInputs));
        MessageDispatcher.Instance.postMessage(MessageEnableInputs.Create());
        Assert.Single(l_next.posted);
    }

    [Fact]
    public void ShippedThemeDescriptionIsParsed()
    {
        // Reads the description of the asian theme from the data folder.
        string l_path = Path.Combine(Application.dataPath, "Resources", "descriptions", "theme_asian_description.json");
        JSONObject l_json = new JSONObject();
        l_json.BuildFromString(File.ReadAllText(l_path));
        ThemeStructure l_theme = new ThemeStructure(l_path, l_json);
        Assert.True(l_theme.isValid());
        // At least one file identifier carries the layout prefix.
        Assert.Contains(l_theme.GetFilesDictionary().Keys, p_id => p_id.StartsWith(ThemeStructure.LAYOUT_IDENTIFIER_PREFIX));

        JSONObject l_broken = new JSONObject();
        l_broken.BuildFromString("{\"theme description\": {\"version\": 1}}");
        // A description holding only its version is invalid.
        Assert.False(new ThemeStructure("broken", l_broken).isValid());

        JSONObject l_twice = new JSONObject();
        // An extra English entry is put at the front of infos; reading "A" back shows that the
        // first entry for a language is the one kept.
        l_twice.BuildFromString(File.ReadAllText(l_path).Replace("\"infos\": [", "\"infos\": [{\"lang\": \"en\", \"name\": \"A\", \"desc\": \"B\"}, "));
        Assert.Equal("A", new ThemeStructure(l_path, l_twice).GetInfos()["en"].Key);
    }

    [Fact]
    public void AThemeWhoseFileFailsToLoadIsNotLoaded()
    {
        TestGame.StartPlayer();
        string l_path = Path.Combine(Application.dataPath, "Resources", "descriptions", "theme_asian_description.json");
        JSONObject l_json = new JSONObject();
        // One layout's file name is replaced by a file that does not exist, so loading that file
        // fails.
        l_json.BuildFromString(File.ReadAllText(l_path).Replace("layout_Hut.txt", "layout_Missing.txt"));
        bool? l_loaded = null;
        TestGame.Recorder l_recorder = new TestGame.Recorder(typeof(MessageThemeLoaded));
        l_recorder.onMessage = p_msg => l_loaded = ((MessageThemeLoaded)p_msg).isSuccess;
        // Building the cache starts the theme's load; its result arrives in a MessageThemeLoaded.
        new ThemeStructureCache(new ThemeStructure(l_path, l_json), "asian");
        Assert.True(TestGame.RunUntil(() => l_loaded != null));
        Assert.False(l_loaded);
    }

    [Fact]
    public void FilesAreLoadedThroughTheLocationsOrFail()
    {
        TestGame.StartPlayer();
        string l_loaded = null, l_failed = null;
        System.Action<WWWIP> l_onLoaded = p_www => l_loaded = p_www.identifier + " " + p_www.www.text;
        System.Action<WWWIP> l_onFailed = p_www => l_failed = p_www.identifier;
        // One existing theme description and one missing layout file are requested together; the
        // wait below lasts until both callbacks have run.
        MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(new WWWIP(WWWIP.Type.TypeThemeDescriptionFile, "theme_easter_description.json", "easter"), l_onLoaded, l_onFailed));
        MessageDispatcher.Instance.postMessage(MessageDownloadFile.Create(new WWWIP(WWWIP.Type.TypeAssetFile, "layout_Missing.txt", "LAYOUT_0"), l_onLoaded, l_onFailed));
        Assert.True(TestGame.RunUntil(() => l_loaded != null && l_failed != null));
        Assert.StartsWith("easter ", l_loaded);
        // The loaded text holds the theme's quoted name.
        Assert.Contains("\"Easter\"", l_loaded);
        Assert.Equal("LAYOUT_0", l_failed);
    }

    [Fact]
    public void SceneZeroRunsItsFirstFrames()
    {
        TestGame.NewRun();
        // Starts the program and runs one second of frames, then expects the splash camera and the
        // first splash plane to be active.
        Program.Start();
        Host.Run(1f);
        Assert.NotNull(Scenes.Find<SplashScreen>("SplashCamera"));
        Assert.True(Scenes.Find("SplashPlane1").activeSelf);
    }
}
