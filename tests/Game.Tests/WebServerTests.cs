// Issue 7 of 8: the game's statistics through GlobalWebServerBehaviour, the WebServerStats* jobs and DialogWin,
// against the server stand-in started on a free loopback port as the player starts it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WebServerTests
{
	const string PLAYER = "PLAYER_0";

	// A fresh run with the globals of scene 0 that the jobs need, and the setting pointed at a free loopback port.
	static int NewRunOnFreePort()
	{
		TestGame.NewRun();
		WebServerStatsUPLOAD_UNPOSTED_STATISTICS.hasUnpostedData = WebServerStatsUPLOAD_UNPOSTED_STATISTICS._isPostingData = false; // as a start finds them
		UserPreferences.CreateAllPlayers();
		GameObject l_globals = new GameObject("Globals");
		l_globals.AddComponent<GlobalAsyncActions>();
		l_globals.AddComponent<GlobalWebServerBehaviour>();
		TcpListener l_listener = new TcpListener(IPAddress.Loopback, 0);
		l_listener.Start();
		int l_port = ((IPEndPoint)l_listener.LocalEndpoint).Port;
		l_listener.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + l_port + "/");
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", Path.Combine(Application.persistentDataPath, "server"));
		return l_port;
	}

	static StatisticEntry WonGame(int p_score)
	{
		StatisticEntry l_entry = StatisticEntry.CreateRandom("asian", "Turtle");
		l_entry.SetScore(p_score);
		return l_entry;
	}

	static void Post(StatisticEntry p_entry, string p_player)
	{
		WebServerStatsUsingPlayer.State? l_state = null;
		new WebServerStatsADD_A_GAME_STATISTICS(p_entry, p_player, p_state => l_state = p_state).DoUpdate();
		Assert.True(TestGame.RunUntil(() => l_state != null));
		Assert.Equal(WebServerStatsUsingPlayer.State.OK_FROM_SERVER, l_state);
	}

	// DialogWin with the widgets that posting a won game and showing its results use; the rest of the dialog needs the whole scene.
	static DialogWin NewDialogWin()
	{
		GameObject l_object = new GameObject("win");
		l_object.SetActive(false);
		DialogWin l_dialog = l_object.AddComponent<DialogWin>();
		l_dialog.mainToolBar = new GameObject("toolbar");
		l_dialog.mainToolBar.SetActive(false);
		l_dialog.mainToolBar.AddComponent<MainToolbarController>();
		l_dialog.playerStatisticsEvaluator = new GameObject("evaluator");
		l_dialog.playerStatisticsEvaluator.AddComponent<PlayerStatisticsEvaluator>();
		l_dialog.hearts = new GameObject("hearts");
		l_dialog.hearts.AddComponent<UITexture>();
		l_dialog.facebookButton = new GameObject("facebook");
		l_dialog.facebookButton.SetActive(false);
		l_dialog.rankScore = new GameObject("rankScore").AddComponent<UILabel>();
		l_dialog.playerScore = new GameObject("playerScore").AddComponent<UILabel>();
		l_dialog.worldwideScore = new GameObject("worldwideScore").AddComponent<UILabel>();
		l_dialog.rankTime = new GameObject("rankTime").AddComponent<UILabel>();
		l_dialog.playerTime = new GameObject("playerTime").AddComponent<UILabel>();
		l_dialog.worldwideTime = new GameObject("worldwideTime").AddComponent<UILabel>();
		l_object.SetActive(true);
		return l_dialog;
	}

	// The end of DialogWin.OnGameIsWon, whose first part needs the game controller and a loaded theme.
	static void PostFromDialogWin(DialogWin p_dialog, StatisticEntry p_entry)
	{
		BindingFlags l_flags = BindingFlags.NonPublic | BindingFlags.Instance;
		typeof(DialogWin).GetField("workingPlayerId", l_flags).SetValue(p_dialog, PLAYER);
		typeof(DialogWin).GetField("workingTheme", l_flags).SetValue(p_dialog, p_entry.GetThemeName());
		typeof(DialogWin).GetField("workingLayoutName", l_flags).SetValue(p_dialog, p_entry.GetLayoutName());
		WebServerStatsADD_A_GAME_STATISTICS l_post = new WebServerStatsADD_A_GAME_STATISTICS(p_entry, PLAYER,
			(Action<WebServerStatsUsingPlayer.State>)Delegate.CreateDelegate(typeof(Action<WebServerStatsUsingPlayer.State>), p_dialog, "OnPlayerStatisticsPostedToWebsite"));
		typeof(DialogWin).GetField("webServerStatsAddEntry", l_flags).SetValue(p_dialog, l_post);
		l_post.DoUpdate();
	}

	[Fact]
	public void WonGameIsPostedAndTheLayoutsBestAndRankAreShown()
	{
		NewRunOnFreePort();
		Process l_server = Program.StartServer();
		try
		{
			Post(WonGame(5000), UserPreferences.IDENTIFIER_PLAYER_1);
			DialogWin l_dialog = NewDialogWin();
			StatisticEntry l_won = WonGame(3000);
			PostFromDialogWin(l_dialog, l_won);
			Assert.True(TestGame.RunUntil(() => l_dialog.facebookButton.activeSelf));
			Assert.True(UserPreferences.GetPlayerDefinition(PLAYER).IsKeysDefined());
			Assert.Equal(GlobalUtils.ConvertScore(3000), l_dialog.playerScore.text);
			Assert.Equal(GlobalUtils.ConvertScore(5000), l_dialog.worldwideScore.text);
			Assert.Equal(GlobalUtils.ConvertScore(2), l_dialog.rankScore.text);
		}
		finally
		{
			l_server.Kill();
		}
	}

	[Fact]
	public void OfflineWinGoesToTheFileAndIsUploadedOnceTheServerAnswers()
	{
		NewRunOnFreePort();
		DialogWin l_dialog = NewDialogWin();
		StatisticEntry l_won = WonGame(4000);
		PostFromDialogWin(l_dialog, l_won);
		string l_file = GlobalUtils.GetStatisticsToSendLatterOnPath();
		Assert.True(TestGame.RunUntil(() => File.Exists(l_file) && new FileInfo(l_file).Length > 0));
		Assert.Equal(PLAYER + GlobalUtils.INNER_STRING_SEPARATOR + l_won.ToString(), File.ReadAllText(l_file).Trim());
		Assert.Equal(GlobalUtils.STRING_NO_DATA_AVAILABLE, l_dialog.rankScore.text);

		// The server answers: the upload that DialogChangeTheme starts creates the player and sends the file.
		Process l_server = Program.StartServer();
		try
		{
			WebServerStatsUsingPlayer.State? l_state = null;
			new WebServerStatsUPLOAD_UNPOSTED_STATISTICS(p_state => l_state = p_state);
			Assert.True(TestGame.RunUntil(() => l_state != null));
			Assert.Equal(WebServerStatsUsingPlayer.State.OK_FROM_SERVER, l_state);
			Assert.False(File.Exists(l_file));
			l_state = null;
			WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT l_best = new WebServerStatsTYPE_PLAYER_BEST_AND_RANK_SCORE_AND_TIME_FOR_LAYOUT(
				l_won.GetDifficulty(), l_won.GetThemeName(), l_won.GetLayoutName(), PLAYER, p_state => l_state = p_state);
			l_best.DoUpdate();
			Assert.True(TestGame.RunUntil(() => l_state == WebServerStatsUsingPlayer.State.OK_FROM_SERVER));
			Assert.Equal(4000, l_best.readTask.bestScore);
		}
		finally
		{
			l_server.Kill();
		}
	}
}
