// Issue 8 of 8: the SDK stand-ins through the game's own scripts, in the frame loop.
using System.Reflection;
using UnityEngine;
using Xunit;

public class SdkTests
{
	[Fact]
	public void RestoreInInformationsAnswersRestoreFailed()
	{
		TestGame.NewRun();
		DialogInformations l_dialog = null;
		Host.RegisterScene(0, () =>
		{
			l_dialog = new GameObject("informations").AddComponent<DialogInformations>();
			l_dialog.version = new GameObject("version").AddComponent<UILabel>();
			l_dialog.closeButton = new GameObject("close");
			l_dialog.restoreButton = new GameObject("restore");
			new GameObject("label").AddComponent<UILabel>().transform.parent = l_dialog.restoreButton.transform;
			l_dialog.unibillScript = new GameObject("unibill").AddComponent<UnibillScript>();
		});
		Host.LoadLevel(0);
		Host.Frame(1f / 30f);
		// Awake hides the restore button; a platform that offers restoring shows it.
		l_dialog.restoreButton.SetActive(true);
		l_dialog.OnRestoreItem();
		Assert.Equal("Restore failed", l_dialog.restoreButton.GetComponentInChildren<UILabel>().text);
	}

	[Fact]
	public void FeedRunsToItsCallback()
	{
		TestGame.NewRun();
		FacebookIntegration l_facebook = null;
		Host.RegisterScene(0, () => l_facebook = new GameObject("facebook").AddComponent<FacebookIntegration>());
		Host.LoadLevel(0);
		Host.Frame(1f / 30f);
		l_facebook.Feed("asian", "l01", 1200, 3, 95, 7);
		string l_response = (string)typeof(FacebookIntegration).GetField("lastResponse", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_facebook);
		Assert.StartsWith("Success Response:", l_response);
		Assert.Contains("ref MahjongScore", l_response);
	}
}
