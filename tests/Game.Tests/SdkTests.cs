// The SDK stand-ins through the game's own scripts, in the frame loop.
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs two SDK paths through the game's scripts in the frame loop. One is the credits dialog's
/// restore action, reached by commands and read from the screen description. The other is
/// FacebookIntegration.Feed, whose private lastResponse is read by reflection one frame after the
/// scene loads.
/// </summary>
public class SdkTests
{
	[Fact]
	public void RestoreInInformationsAnswersRestoreFailed()
	{
		TestGame.StartPlayer();
		Program.Execute("send MainToolbar ShowCreditsDialog");
		// Waits until the dialog lists its restore action before sending it.
		Assert.True(TestGame.RunUntil(() => ScreenView.Describe().Contains("CreditsDialog OnRestoreItem")));
		Program.Execute("send CreditsDialog OnRestoreItem");
		Assert.Contains("Restore failed", ScreenView.Describe());
	}

	[Fact]
	public void FeedRunsToItsCallback()
	{
		TestGame.NewRun();
		FacebookIntegration l_facebook = null;
		Host.RegisterScene(0, () => l_facebook = new GameObject("facebook").AddComponent<FacebookIntegration>());
		Host.LoadLevel(0);
		Host.Frame(Program.STEP);
		l_facebook.Feed("asian", "l01", 1200, 3, 95, 7);
		string l_response = (string)typeof(FacebookIntegration).GetField("lastResponse", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_facebook);
		Assert.StartsWith("Success Response:", l_response);
		Assert.Contains("ref MahjongScore", l_response);
	}
}
