// What a player does, driven from the player's scenes, one short test each: sharing a win; the camera, choosing a
// layout and changing theme, the player's profile and statistics, the view, the tutorial, quitting and the links;
// and the public calls that no file makes, against the server stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class JobsTests
{
    /// <summary>
    /// The same row of four as in the controller tests: the ends are free and the middle tiles are
    /// closed on both sides.
    /// </summary>
    private const string ROW = "c4i0,0,0i2,0,0i4,0,0i6,0,0";

    [Fact]
    public void ShareInTheWinDialogPostsThePerformance()
    {
        TestGame.StartPlayer();
        TestGame.Deal(ROW, 42);
        // Ends first, then the middle pair, the only order the free rule allows, ending in a win.
        TestGame.ClickTile(0);
        TestGame.ClickTile(3);
        TestGame.ClickTile(1);
        TestGame.ClickTile(2);
        Assert.Contains("== WinDialog", ScreenView.Describe());
        Program.Execute("send WinDialog OnButtonFacebook");
        // The response is read through reflection from the private field lastResponse of the
        // object found under the name Facebook.
        string l_response = (string)typeof(FacebookIntegration).GetField("lastResponse", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scenes.Find<FacebookIntegration>("Facebook"));
        // The shared text names the theme and the dealt layout in upper case, followed by the
        // score.
        Assert.Contains("Theme ASIAN, layout TEST: score", l_response);
        Assert.Contains("ref MahjongScore", l_response);
    }

    // The click position that `show` gives for the tile.
    private static string TileOnScreen(int p_tile)
    {
        // Group 1 is the pair of numbers after "click". The space after the tile number keeps tile
        // 1 from matching tile 10, and on no match the result is an empty string.
        return Regex.Match(ScreenView.Describe(), "tile " + p_tile + @" \d+ \d+ \w+ click (\d+ \d+)").Groups[1].Value;
    }

    [Fact]
    public void WheelAndRightDragMoveTheBoardAndADoubleTapPutsItBack()
    {
        TestGame.StartPlayer();
        string l_start = TileOnScreen(0);
        // Each step changes where tile 0 is drawn: the wheel zooms and the right drag moves the
        // board.
        Program.Execute("scroll 100");
        string l_zoomed = TileOnScreen(0);
        Assert.NotEqual(l_start, l_zoomed);
        Program.Execute("drag 0.2 0.1");
        Assert.NotEqual(l_zoomed, TileOnScreen(0));
        // Two taps at the same spot form a double tap, which puts the board back where it started.
        Program.Execute("tap 100 100");
        Program.Execute("tap 100 100");
        Assert.Equal(l_start, TileOnScreen(0));
        // A second tap a few pixels from the first is a double tap too.
        Program.Execute("scroll 100");
        Program.Execute("tap 100 100");
        Program.Execute("tap 104 103");
        Assert.Equal(l_start, TileOnScreen(0));
    }

    // Choose a layout and change theme, with the server stand-in answering.

    [Fact]
    public void LayoutPageShowsTheBestAndTheRankOfAWonLayout()
    {
        WebServerTests.StartPlayerOnFreePort();
        Process l_server = Program.StartServer();
        try
        {
            // The theme's first layout is dealt by name, so that its best score and rank appear on
            // the layout page.
            TestGame.Deal(ROW, 1, ThemeManager.Instance.GetThemeLayoutName(0));
            WebServerTests.WinTheRow();
            // Takes the run of non-space characters after the last "= " at the end of the recap
            // text.
            string l_total = Regex.Match(Scenes.Find<DialogWin>("WinDialog").recapText.text, @"= (\S+)$").Groups[1].Value;
            // Once the server has the game (the share button shows) and the countdown of an unregistered game is over.
            Assert.True(TestGame.RunUntil(() => ScreenView.Describe().Contains("send WinDialog OnButtonFacebook")));
            Assert.True(TestGame.RunUntil(() => ScreenView.Describe().Contains("send WinDialog OnButtonSelectLayout")));
            Program.Execute("send WinDialog OnButtonSelectLayout");
            // After this win the page must show world rank 1 and the recap total as the best
            // score.
            Assert.True(TestGame.RunUntil(() => ScreenView.Describe().Contains("LayoutRank1: World rank: 1 | LayoutBest1: Best score: " + l_total + " |")));
        }
        finally
        {
            l_server.Kill();
        }
    }

    [Fact]
    public void ThemeNotInstalledIsDownloadedThenItsLayoutIsDealtAndKept()
    {
        WebServerTests.StartPlayerOnFreePort();
        Process l_server = Program.StartServer();
        try
        {
            Program.Execute("send MainToolbar OpenChangeThemeDialog");
            // Halloween is not yet installed, so choosing it downloads the theme. The layout
            // dialog opens only after the theme has been switched.
            Program.Execute("send ThemeDialog OnHalloween");
            Assert.True(TestGame.RunUntil(() => ScreenView.Describe().Contains("== LayoutDialog")));
            // Exactly one halloween.zip is looked for anywhere under persistentDataPath, so a
            // second copy would also fail the check.
            Assert.Single(Directory.GetFiles(Application.persistentDataPath, "halloween.zip", SearchOption.AllDirectories));
            Assert.Equal("halloween", ThemeManager.Instance.GetThemeName());
            Program.Execute("send LayoutDialog StartLayout6");
            // The deal is ready once the board holds the layout's 26 tiles and the clock has
            // started.
            Assert.True(TestGame.RunUntil(() => MahjongManager.Instance.mahjongGrid.getCountOfTiles() == 26 && MahjongManager.Instance.GetCurrentTime() > 0f));
            // Here button StartLayout6 gives stored index 5, one less than the button's number.
            Assert.Equal("Twins", UserPreferences.GetLastLayoutPlayedName());
            Assert.Equal(5, UserPreferences.GetLastLayoutPlayedIndex());
        }
        finally
        {
            l_server.Kill();
        }
    }

    // The player's profile and statistics.

    [Fact]
    public void ProfileKeepsAValidNameAndEmailButNotAnInvalidEmail()
    {
        TestGame.StartPlayer();
        Program.Execute("send MainToolbar OpenChangePlayerDialog");
        Program.Execute("type PlayerName Alice");
        Program.Execute("type PlayerEmail alice@example.com");
        Program.Execute("send PlayerDialog CloseDialog");
        Program.Execute("send MainToolbar OpenChangePlayerDialog");
        // An address without @ is shown in red while the dialog is open.
        Program.Execute("type PlayerEmail alice.example.com");
        Assert.Contains("PlayerEmail: alice.example.com (red)", ScreenView.Describe());
        Program.Execute("send PlayerDialog CloseDialog");
        // Closing with the invalid address keeps the last valid one, and the name is kept as well.
        PlayerDefinition l_player = UserPreferences.GetPlayerDefinition(UserPreferences.GetCurrentPlayerID());
        Assert.Equal("Alice", l_player.GetName());
        Assert.Equal("alice@example.com", l_player.GetEmail());
    }

    [Fact]
    public void WinGivesTheLayoutsBestScoreAndTimeAndTheTotalPlayingTime()
    {
        // No server answers: the win dialog's "Your best" comes from the player's statistics evaluation alone.
        WebServerTests.StartPlayerOnFreePort();
        TestGame.Deal(ROW, 1, ThemeManager.Instance.GetThemeLayoutName(0));
        // Worked number: 121 seconds of play before the win is 2 min 1 s, shown as 02:01.
        Host.Run(121f);
        WebServerTests.WinTheRow();
        DialogWin l_win = Scenes.Find<DialogWin>("WinDialog");
        // The time field shows STRING_WAITING_FOR_DATA_AVAILABLE until the statistics are
        // evaluated.
        Assert.True(TestGame.RunUntil(() => l_win.playerTime.text != GlobalUtils.STRING_WAITING_FOR_DATA_AVAILABLE));
        Assert.Equal("02:01", l_win.playerTime.text);
        // The recap ends with the same total that is shown as the player's score.
        Assert.EndsWith("= " + l_win.playerScore.text, l_win.recapText.text);
        Program.Execute("send WinDialog OnButtonChangeTheme");
        // The total playing time shows 0 h 2 min, with the leftover seconds not shown.
        Assert.True(TestGame.RunUntil(() => ScreenView.Describe().Contains("Total playing time: 0 h 2 min")));
    }

    [Fact]
    public void LightingReachesTheBumpLightIsSavedAndCancelRestoresIt()
    {
        TestGame.StartPlayer();
        Light l_light = Scenes.Find<Light>("BumpLight");
        float l_themeIntensity = l_light.intensity;
        Program.Execute("send MainToolbar OnButton2D3D");
        Program.Execute("type ViewLightingSlider 0.8");
        // Worked number: the slider at 0.8 adds 0.3 to the theme's intensity, and at 0.1 it takes
        // 0.4 off. The light is therefore the theme value plus the slider minus 0.5, compared to 3
        // decimal places.
        Assert.Equal(l_themeIntensity + 0.3f, l_light.intensity, 3);
        // Validate stores the setting. The later Cancel falls back to this stored value, not to
        // the theme's own intensity.
        Program.Execute("send ViewDialog ValidateInputs");
        Host.Run(0.5f);
        Program.Execute("send MainToolbar OnButton2D3D");
        Program.Execute("type ViewLightingSlider 0.1");
        Assert.Equal(l_themeIntensity - 0.4f, l_light.intensity, 3);
        Program.Execute("send ViewDialog CancelInputs");
        Assert.Equal(l_themeIntensity + 0.3f, l_light.intensity, 3);

        TestGame.Restart();
        // After a restart, the stored value for the asian theme is the 0.3 offset, not the
        // slider's 0.8.
        Assert.Equal(0.3f, UserPreferences.GetLightingForTheme("asian"), 3);
    }

    [Fact]
    public void TutorialTurnsItsFivePagesAndItsAdvicePageShowsAnAdvice()
    {
        TestGame.StartPlayer();
        Program.Execute("send MainToolbar OpenTutorialDialog");
        Assert.Contains("TutorialPage: 1/5", ScreenView.Describe());
        Program.Execute("send TutorialDialog NextTutorialPage");
        Assert.Contains("TutorialPage: 2/5", ScreenView.Describe());
        // The second page is the one that shows an advice, recognised by the text new_advice on
        // screen.
        Assert.Contains("new_advice", ScreenView.Describe());
        // From page 2, four more Next steps would reach page 6, but the page stays at 5/5, so Next
        // stops at the last page.
        for (int l_page = 0; l_page < 4; ++l_page)
        {
            Program.Execute("send TutorialDialog NextTutorialPage");
        }
        Assert.Contains("TutorialPage: 5/5", ScreenView.Describe());
        Program.Execute("send TutorialDialog PrevTutorialPage");
        Assert.Contains("TutorialPage: 4/5", ScreenView.Describe());
    }

    [Fact]
    public void EscapeOpensTheQuitDialogWhoseButtonQuits()
    {
        TestGame.StartPlayer();
        Program.Execute("key Escape");
        Assert.Contains("== QuitDialog", ScreenView.Describe());
        // Escape only opens the dialog; quitting waits for its button.
        Assert.False(Host.QuitRequested);
        Program.Execute("send QuitDialog OnQuitGame");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void WebsiteFacebookAndTwitterButtonsOpenTheirAddresses()
    {
        TestGame.StartPlayer();
        Program.Execute("send MainToolbar ShowCreditsDialog");
        // The console is swapped for a StringWriter to capture the "OpenURL: " lines, and put back
        // in finally even if a click throws.
        TextWriter l_console = Console.Out;
        StringWriter l_output = new StringWriter();
        Console.SetOut(l_output);
        try
        {
            Program.Execute("send CreditsWebsite OnClick");
            Program.Execute("send CreditsFacebook OnClick");
            Program.Execute("send CreditsTwitter OnClick");
        }
        finally
        {
            Console.SetOut(l_console);
        }
        Assert.Contains("OpenURL: " + GlobalUtils.WEBSITE_ADDRESS_FOR_INFORMATIONS + Environment.NewLine, l_output.ToString());
        Assert.Contains("OpenURL: https://www.facebook.com/examplemahjonggame" + Environment.NewLine, l_output.ToString());
        // Only the start of the tweet address is checked, as a query part follows it.
        Assert.Contains("OpenURL: https://twitter.com/intent/tweet?", l_output.ToString());
    }

    [Fact]
    public void PublicCallsDoTheirWork()
    {
        WebServerTests.StartPlayerOnFreePort();
        Process l_server = Program.StartServer();
        try
        {
            // A game session added through the public call shows up as the line G|1|0 in data.txt,
            // in the folder named by GAME_SERVER_DATA.
            new WebServerStatsADD_GAME_SESSION().DoUpdate();
            string l_data = Path.Combine(Environment.GetEnvironmentVariable("GAME_SERVER_DATA"), "data.txt");
            Assert.True(TestGame.RunUntil(() => File.Exists(l_data) && File.ReadAllLines(l_data).Contains("G|1|0")));

            WebServerTests.WinTheRow();
            DialogWin l_win = Scenes.Find<DialogWin>("WinDialog");
            // The share button turns active once the server has taken the win, so the world best
            // is asked for only after that.
            Assert.True(TestGame.RunUntil(() => l_win.facebookButton.activeSelf));
            Dictionary<string, int> l_bests = null;
            // The callback receives the difficulty and a best score for each theme name.
            new WebServerStatsTYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(UserPreferences.GetCurrentDifficulty(), (p_difficulty, p_scores) => l_bests = p_scores).UpdateFromServer();
            Assert.True(TestGame.RunUntil(() => l_bests != null));
            Assert.Equal(l_win.worldwideScore.text, GlobalUtils.ConvertScore(l_bests["asian"]));
            // A theme with no score on the server gives -1.
            Assert.Equal(-1, l_bests["halloween"]);
        }
        finally
        {
            l_server.Kill();
        }

        List<string> l_listing = null;
        // Runs after the server is killed: the local theme description files are listed, and the
        // result arrives through the callback of a posted MessageAsyncAction.
        MessageDispatcher.Instance.postMessage(MessageAsyncAction.Create(new AsyncTaskDirectoryListing(
            AsyncTaskDirectoryListing.TypeOfSearch.LIST_OF_THEME_DESCRIPTION_FILES, p_files => l_listing = p_files)));
        Assert.True(TestGame.RunUntil(() => l_listing != null));
        // Six description files are expected, one of them Halloween's.
        Assert.Equal(6, l_listing.Count);
        Assert.Contains(l_listing, p_file => p_file.EndsWith("theme_halloween_description.json"));

        // For a 100 × 50 quad at the origin, the first eight points are two horizontal lines at y
        // 2 and 48 across the full width, then two vertical lines at x 2 and 98 running from y 4
        // to 46.
        LinesUtils.DrawOutlinesAroundQuad(new Color(1f, 0f, 0f, 1f), 4f, 2f, 0f, 0f, 100f, 50f);
        // points is private and static, so it is read through reflection, and only its first eight
        // entries are compared.
        Vector2[] l_points = (Vector2[])typeof(LinesUtils).GetField("points", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Equal(new[] { new Vector2(0, 2), new Vector2(100, 2), new Vector2(0, 48), new Vector2(100, 48),
            new Vector2(2, 4), new Vector2(2, 46), new Vector2(98, 4), new Vector2(98, 46) }, l_points.Take(8));
        LinesUtils.DrawLines();

        HermiteCurve l_curve = new HermiteCurve();
        l_curve.addControlPoint(0f, 0f, 0f);
        l_curve.addControlPoint(100f, 0f, 0f);
        // Two control points 100 apart on x give a straight curve of length 100, checked to one
        // decimal place.
        Assert.Equal(100f, l_curve.getCurveLength(), 1);
    }
}
