// Issue 6 of 8: the dialogs' jobs from the player, where a mend was needed.
using System.Reflection;
using UnityEngine;
using Xunit;

public class JobsTests
{
    [Fact]
    public void ShareInTheWinDialogPostsThePerformance()
    {
        TestGame.StartPlayer();
        TestGame.Deal("c4i0,0,0i2,0,0i4,0,0i6,0,0", 42);
        TestGame.ClickTile(0);
        TestGame.ClickTile(3);
        TestGame.ClickTile(1);
        TestGame.ClickTile(2);
        Assert.Contains("== WinDialog", ScreenView.Describe());
        Program.Execute("send WinDialog OnButtonFacebook");
        string l_response = (string)typeof(FacebookIntegration).GetField("lastResponse", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scenes.Find<FacebookIntegration>("Facebook"));
        Assert.Contains("Theme ASIAN, layout TEST: score", l_response);
        Assert.Contains("ref MahjongScore", l_response);
    }
}
