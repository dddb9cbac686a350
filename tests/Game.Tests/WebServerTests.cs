// The game's statistics on its web server, through the player's scenes (GlobalWebServerBehaviour,
// DialogWin, DialogChangeTheme and the WebServerStats* jobs), against the server stand-in started on a free
// loopback port as the player starts it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class WebServerTests
{
	// Four tiles in a row: the two ends are free, then the middle ones.
	private const string ROW = "c4i0,0,0i2,0,0i4,0,0i6,0,0";

	// The player's start with the setting pointed at a free loopback port, where nothing answers yet.
	internal static void StartPlayerOnFreePort()
	{
		TcpListener l_listener = new TcpListener(IPAddress.Loopback, 0);
		l_listener.Start();
		int l_port = ((IPEndPoint)l_listener.LocalEndpoint).Port;
		l_listener.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + l_port + "/");
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		WebServerStatsUPLOAD_UNPOSTED_STATISTICS.hasUnpostedData = WebServerStatsUPLOAD_UNPOSTED_STATISTICS._isPostingData = false; // as a start finds them
		TestGame.StartPlayer();
		TestGame.Deal(ROW, 1);
	}

	internal static void WinTheRow()
	{
		TestGame.ClickTile(0);
		TestGame.ClickTile(3);
		TestGame.ClickTile(1);
		TestGame.ClickTile(2);
	}

	[Fact]
	public void WonGameIsPostedAndTheLayoutsBestAndRankAreShown()
	{
		StartPlayerOnFreePort();
		Process l_server = Program.StartServer();
		try
		{
			StatisticEntry l_better = StatisticEntry.CreateRandom(UserPreferences.GetCurrentTheme(), UserPreferences.GetLastLayoutPlayedName());
			l_better.SetDifficulty(UserPreferences.GetCurrentDifficulty());
			l_better.SetScore(1000000);
			WebServerStatsUsingPlayer.State? l_state = null;
			new WebServerStatsADD_A_GAME_STATISTICS(l_better, UserPreferences.IDENTIFIER_PLAYER_1, p_state => l_state = p_state).DoUpdate();
			Assert.True(TestGame.RunUntil(() => l_state != null));
			Assert.Equal(WebServerStatsUsingPlayer.State.OK_FROM_SERVER, l_state);

			WinTheRow();
			DialogWin l_dialog = Scenes.Find<DialogWin>("WinDialog");
			Assert.True(TestGame.RunUntil(() => l_dialog.facebookButton.activeSelf));
			Assert.True(UserPreferences.GetPlayerDefinition(UserPreferences.GetCurrentPlayerID()).IsKeysDefined());
			Assert.Equal(GlobalUtils.ConvertScore(1000000), l_dialog.worldwideScore.text);
			Assert.Equal(GlobalUtils.ConvertScore(2), l_dialog.rankScore.text);
		}
		finally
		{
			l_server.Kill();
		}
	}

	[Fact]
	public void AnUploadRefusedHalfwayKeepsOnlyTheStatisticsLeft()
	{
		StartPlayerOnFreePort();
		Process l_server = Program.StartServer();
		try
		{
			// PLAYER_1 holds keys that the server never gave: its statistic is refused.
			PlayerDefinition l_stranger = UserPreferences.GetPlayerDefinition(UserPreferences.IDENTIFIER_PLAYER_1);
			l_stranger.SetKeys123(1, 99, 1);
			l_stranger.SetIsUpdatedOnServer(true);
			UserPreferences.UpdatePlayerDefinition(UserPreferences.IDENTIFIER_PLAYER_1, l_stranger);
			string l_refused = UserPreferences.IDENTIFIER_PLAYER_1 + "|" + StatisticEntry.CreateRandom("asian", "Hut");
			string l_file = GlobalUtils.GetStatisticsToSendLatterOnPath();
			File.WriteAllText(l_file, UserPreferences.IDENTIFIER_PLAYER_0 + "|" + StatisticEntry.CreateRandom("asian", "Hut") + "\n" + l_refused + "\n");
			WebServerStatsUsingPlayer.State? l_state = null;
			new WebServerStatsUPLOAD_UNPOSTED_STATISTICS(p_state => l_state = p_state);
			Assert.True(TestGame.RunUntil(() => l_state != null));
			Assert.Equal(WebServerStatsUsingPlayer.State.NOK, l_state);
			Assert.Equal(new[] { l_refused }, File.ReadAllLines(l_file).Where(p_line => p_line.Length > 0));
		}
		finally
		{
			l_server.Kill();
		}
	}

	[Fact]
	public void OfflineWinGoesToTheFileAndIsUploadedOnceTheServerAnswers()
	{
		StartPlayerOnFreePort();
		WinTheRow();
		string l_file = GlobalUtils.GetStatisticsToSendLatterOnPath();
		Assert.True(TestGame.RunUntil(() => File.Exists(l_file) && new FileInfo(l_file).Length > 0));
		string l_player = UserPreferences.GetCurrentPlayerID();
		Assert.StartsWith(l_player + GlobalUtils.INNER_STRING_SEPARATOR, File.ReadAllText(l_file));
		StatisticEntry l_won = StatisticEntry.CreateFromString(File.ReadAllText(l_file).Trim().Substring(l_player.Length + 1));
		Assert.Equal(UserPreferences.GetLastLayoutPlayedName(), l_won.GetLayoutName());
		Assert.Equal(GlobalUtils.STRING_NO_DATA_AVAILABLE, Scenes.Find<DialogWin>("WinDialog").rankScore.text);

		// The server answers: opening the theme dialog uploads the file, creating the player first.
		Process l_server = Program.StartServer();
		try
		{
			Program.Execute("send WinDialog OnButtonChangeTheme");
			Assert.True(TestGame.RunUntil(() => !File.Exists(l_file)));
			// Read back: the job calls back once, with the server's answer.
			List<WebServerStatsUsingPlayer.State> l_states = new List<WebServerStatsUsingPlayer.State>();
			WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT l_best = new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(
				l_won.GetDifficulty(), l_won.GetThemeName(), l_won.GetLayoutName(), l_player, l_states.Add);
			l_best.DoUpdate();
			Assert.True(TestGame.RunUntil(() => l_states.Count > 0));
			Host.Run(1f);
			Assert.Equal(new[] { WebServerStatsUsingPlayer.State.OK_FROM_SERVER }, l_states);
			Assert.Equal(l_won.GetScore(), l_best.readTask.bestScore);
		}
		finally
		{
			l_server.Kill();
		}
	}
}
