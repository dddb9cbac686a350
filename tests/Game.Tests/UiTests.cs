// Scene 1's user interface, driven through the player's commands as a user would.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Works scene 1's dialogs through Program.Execute commands, as a user would: send an action to a
/// named object, type a value into a control, or click a screen position. Results are read back
/// from ScreenView.Describe's text, from scene objects or from UserPreferences. Each test starts
/// the player anew. Some run frames with Host.Run so that a closing dialog has gone before the next
/// check.
/// </summary>
public class UiTests
{
	[Fact]
	public void NewGameQuestionDealsAgainOnlyOnYes()
	{
		MahjongGrid l_first = TestGame.StartPlayer().mahjongGrid;
		Program.Execute("send MainToolbar OnButtonStartNewGame");
		Assert.Contains("MessageBoxBody: Do you want to start a new game?", ScreenView.Describe());
		Program.Execute("send MessageBoxNo OnClick");
		Host.Run(1f);
		Assert.DoesNotContain("== MessageBox", ScreenView.Describe());
		// Answering No keeps the very same grid, so nothing was dealt.
		Assert.Same(l_first, MahjongManager.Instance.mahjongGrid);

		Program.Execute("send MainToolbar OnButtonStartNewGame");
		Program.Execute("send MessageBoxYes OnClick");
		// Answering Yes leads to a new grid being dealt.
		Assert.True(TestGame.RunUntil(() => MahjongManager.Instance.mahjongGrid != l_first));
	}

	[Fact]
	public void AnAnswerThatAsksAgainGetsTheSecondAnswerToo()
	{
		TestGame.StartPlayer();
		MainToolbarController l_toolbar = Scenes.Find<MainToolbarController>("MainToolbar");
		bool? l_second = null;
		// The first answer's callback opens a second question, so the No clicked below must reach
		// the inner callback.
		l_toolbar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_QUESTION, "maintoolbar.question.doyouwanttorestart",
			p_yes => l_toolbar.ShowMessageBox(MainToolbarController.MessageBoxType.TYPE_QUESTION, "maintoolbar.question.doyouwanttoreplay", p_again => l_second = p_again));
		Program.Execute("send MessageBoxYes OnClick");
		Assert.Contains("MessageBoxBody: Do you want to replay this game from the start?", ScreenView.Describe());
		Program.Execute("send MessageBoxNo OnClick");
		Assert.False(l_second);
	}

	[Fact]
	public void ShownClickPositionSelectsItsTile()
	{
		MahjongGrid l_grid = TestGame.StartPlayer().mahjongGrid;
		// The screen description lists each free tile with its index and its click position; the
		// first such tile is taken.
		Match l_free = Regex.Match(ScreenView.Describe(), @"tile (\d+) \d+ \d+ free click (\d+ \d+)");
		Assert.True(l_free.Success);
		Program.Execute("click " + l_free.Groups[2].Value);
		Assert.Equal(int.Parse(l_free.Groups[1].Value), l_grid.getSelectedTile());
	}

	[Fact]
	public void SoundVolumesGoToTheSourcesAndAreSaved()
	{
		TestGame.StartPlayer();
		Program.Execute("send MainToolbar OpenSoundDialog");
		Program.Execute("type SoundFxSlider 0.3");
		Program.Execute("type SoundMusicSlider 0.6");
		// Slider values 0.3 and 0.6 show as percentages and set the volume of the fx and music
		// sources.
		Assert.Contains("SoundFxValue: 30% | Music | SoundMusicValue: 60%", ScreenView.Describe());
		Assert.Equal(0.3f, Scenes.Find<AudioSource>("FxAudio3").volume, 3);
		Assert.Equal(0.6f, Scenes.Find<AudioSource>("MusicAudio").volume, 3);
		Program.Execute("send SoundDialog CloseDialog");

		TestGame.Restart();
		Program.Start();
		Assert.True(TestGame.RunUntil(() => Scenes.Find("SoundDialog") != null));
		Program.Execute("send MainToolbar OpenSoundDialog");
		// After a restart the fx slider is back at 0.30, and the music volume is stored as the
		// percentage 60.
		Assert.Contains("SoundFxSlider 0.30", ScreenView.Describe());
		Assert.Equal(60, UserPreferences.GetLastMusicVolume());
	}

	[Fact]
	public void WrongSerialsGetTheAlertAndTheThirdClosesTheDialog()
	{
		TestGame.StartPlayer();
		Program.Execute("send MainToolbar OpenRegisterDialog");
		// The serial "0000" is invalid: each of the first two tries shows the warning and leaves
		// the dialog open.
		Program.Execute("type RegisterSerial 0000");
		for (int l_try = 0; l_try < 2; ++l_try)
		{
			Program.Execute("send RegisterDialog OnButtonValidate");
			Assert.Contains("MessageBoxTitle: Warning | MessageBoxBody: This serial code is not valid.", ScreenView.Describe());
			Program.Execute("send MessageBoxOk OnClick");
			Host.Run(0.5f);
			Assert.DoesNotContain("== MessageBox", ScreenView.Describe());
			Assert.Contains("== RegisterDialog", ScreenView.Describe());
		}
		// The third try closes the dialog without a warning, and the game stays unregistered.
		Program.Execute("send RegisterDialog OnButtonValidate");
		Host.Run(0.5f);
		Assert.DoesNotContain("== RegisterDialog", ScreenView.Describe());
		Assert.DoesNotContain("== MessageBox", ScreenView.Describe());
		Assert.False(UserPreferences.IsRegistered());
	}

	[Fact]
	public void EveryLocalizedLabelHasItsText()
	{
		TestGame.StartPlayer();
		foreach (UILocalize l_localize in Scenes.Find("UIRoot").GetComponentsInChildren<UILocalize>(true))
		{
			// A label counts as translated when Get returns something other than its key; labels
			// without a key are skipped.
			Assert.True(l_localize.key == null || Localization.instance.Get(l_localize.key) != l_localize.key, l_localize.key);
		}
	}
}
