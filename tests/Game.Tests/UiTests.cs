// Issue 2 of 8: scene 1's user interface through the player's commands and the game's own dialogs.
using UnityEngine;
using Xunit;

public class UiTests
{
	private static void StartUi()
	{
		Host.RegisterScene(1, () =>
		{
			GameObject l_camera = Scenes.Make("GameCamera");
			Scenes.Add<Camera>(l_camera);
			GameObject[] l_fx = { Scenes.Make("FxAudio0") };
			Scenes.Add<AudioSource>(l_fx[0]);
			GameObject l_music = Scenes.Make("MusicAudio");
			Scenes.Add<AudioSource>(l_music);
			UiScene.Build(l_camera.GetComponent<Camera>(), l_fx, l_music);
			Scenes.BuildScene1();
		});
		new GameObject("Globals").AddComponent<GlobalAsyncActions>();
		Host.LoadLevel(1);
		Host.Run(1f);
	}

	[Fact]
	public void SoundVolumesGoToTheSourcesAndAreSaved()
	{
		TestGame.NewRun();
		StartUi();
		Program.Execute("send MainToolbar OpenSoundDialog");
		Program.Execute("type SoundFxSlider 0.3");
		Program.Execute("type SoundMusicSlider 0.6");
		Assert.Contains("SoundFxValue: 30% | Music | SoundMusicValue: 60%", ScreenView.Describe());
		Assert.Equal(0.3f, Scenes.Find<AudioSource>("FxAudio0").volume, 3);
		Assert.Equal(0.6f, Scenes.Find<AudioSource>("MusicAudio").volume, 3);
		Program.Execute("send SoundDialog CloseDialog");

		TestGame.Restart();
		StartUi();
		Assert.Equal(30, UserPreferences.GetLastFxVolume());
		Program.Execute("send MainToolbar OpenSoundDialog");
		Assert.Contains("SoundMusicSlider 0.60", ScreenView.Describe());
		Assert.Equal(60, UserPreferences.GetLastMusicVolume());
	}

	[Fact]
	public void WrongSerialsGetTheAlertAndTheThirdClosesTheDialog()
	{
		TestGame.NewRun();
		StartUi();
		Program.Execute("send MainToolbar OpenRegisterDialog");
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
		Program.Execute("send RegisterDialog OnButtonValidate");
		Host.Run(0.5f);
		Assert.DoesNotContain("== RegisterDialog", ScreenView.Describe());
		Assert.DoesNotContain("== MessageBox", ScreenView.Describe());
		Assert.False(UserPreferences.IsRegistered());
	}

	[Fact]
	public void EveryLocalizedLabelHasItsText()
	{
		TestGame.NewRun();
		StartUi();
		foreach (UILocalize l_localize in Object.FindObjectsOfType(typeof(UILocalize)))
		{
			Assert.NotEqual(l_localize.key, Localization.instance.Get(l_localize.key));
		}
	}
}
