// The player's statistics (PlayerStatisticsEvaluator), the layout dialog's first opening and the bottom
// line, through the player's scenes.
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the player's statistics as later sessions see them, through the player's scenes and
/// commands. The first test wins a row, waits for the statistics file, restarts and starts the
/// program again, then expects the score line to show an earlier best. The other two start with
/// WebServerTests.StartPlayerOnFreePort, where nothing answers until Program.StartServer launches
/// the server process that each test kills in finally.
/// </summary>
public class StatisticsTests
{
	// Four tiles in a row: the two ends are free, then the middle ones.
	private const string ROW = "c4i0,0,0i2,0,0i4,0,0i6,0,0";

	[Fact]
	public void AnEarlierRunsBestIsOnTheScoreLineOfANewSession()
	{
		TestGame.StartPlayer();
		TestGame.Deal(ROW, 1);
		WebServerTests.WinTheRow();
		string l_file = GlobalUtils.GetPlayerStatisticsPath(UserPreferences.GetCurrentPlayerID());
		// The statistics file is written over frames, so the test waits until it exists and is not
		// empty.
		Assert.True(TestGame.RunUntil(() => File.Exists(l_file) && new FileInfo(l_file).Length > 0));

		TestGame.Restart();
		Program.Start();
		// Up to 30 seconds for the Mahjong scene and a running clock after the new start.
		Assert.True(TestGame.RunUntil(() => Scenes.Find("Mahjong") != null && MahjongManager.Instance.GetCurrentTime() > 0f, 30f));
		TestGame.Deal(ROW, 1);
		// The score line shows the new game's 0, then a number in parentheses.
		Assert.Matches(@"score: Score: 0/\(\d", ScreenView.Describe());
	}

	[Fact]
	public void TheLayoutDialogsFirstOpeningShowsTheWorldRanks()
	{
		WebServerTests.StartPlayerOnFreePort();
		Process l_server = Program.StartServer();
		try
		{
			StatisticEntry l_won = StatisticEntry.CreateRandom(UserPreferences.GetCurrentTheme(), ThemeManager.Instance.GetThemeLayoutName(0));
			l_won.SetDifficulty(UserPreferences.GetCurrentDifficulty());
			WebServerStatsUsingPlayer.State? l_state = null;
			// A win is posted to the server first, so that the layout has a world rank when the
			// dialog opens after the restart.
			new WebServerStatsADD_A_GAME_STATISTICS(l_won, UserPreferences.GetCurrentPlayerID(), p_state => l_state = p_state).DoUpdate();
			Assert.True(TestGame.RunUntil(() => l_state != null));

			Application.Quit();
			TestGame.Restart();
			Program.Start();
			Assert.True(TestGame.RunUntil(() => Scenes.Find("Mahjong") != null && MahjongManager.Instance.GetCurrentTime() > 0f, 30f));
			Program.Execute("send MainToolbar OpenChangeLayoutDialog");
			// The dialog's first opening shows world rank 1 for the first layout.
			Assert.True(TestGame.RunUntil(() => ScreenView.Describe().Contains("LayoutRank1: World rank: 1 |")));
		}
		finally
		{
			l_server.Kill();
		}
	}

	[Fact]
	public void TheHiddenBottomLineTellsOfTheOfflineStatisticsBeingSent()
	{
		WebServerTests.StartPlayerOnFreePort();
		WebServerTests.WinTheRow();
		// With no server, the win goes to the file of statistics to send later and the bottom line
		// stays hidden.
		Assert.True(TestGame.RunUntil(() => File.Exists(GlobalUtils.GetStatisticsToSendLatterOnPath()) && !Scenes.Find("BottomLine").activeSelf, 20f));
		Process l_server = Program.StartServer();
		try
		{
			Program.Execute("send WinDialog OnButtonChangeTheme");
			// Once the server runs, opening the theme dialog shows the bottom line sending 1 of 1
			// kept statistics.
			Assert.True(TestGame.RunUntil(() => ScreenView.Describe().Contains("bottom line: Sending the scores kept offline: 1 of 1...")));
		}
		finally
		{
			l_server.Kill();
		}
	}
}
