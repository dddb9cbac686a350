// MahjongManager, the game controller, in the player's scenes and the frame loop.
using UnityEngine;
using Xunit;

public class ControllerTests
{
    // Four tiles in a row: the two ends are free, the middle ones are closed on both sides.
    private const string ROW = "c4i0,0,0i2,0,0i4,0,0i6,0,0";

    [Fact]
    public void StartLoadsTheThemeAndDealsTheLastPlayedLayoutAtScoreZero()
    {
        // Run before the layout name is set, so that Start reads the name set next.
        TestGame.NewRun();
        // The name is stored before Start so that the first deal uses it. The later index check
        // shows that Start turned the name into the theme's index for "Bridge".
        UserPreferences.SetLastLayoutPlayedName("Bridge");
        Program.Start();
        // A clock above zero shows that a board is dealt and play has begun. RunUntil returns
        // false if the condition is not met within the limit of 30.
        Assert.True(TestGame.RunUntil(() => MahjongManager.Instance.GetCurrentTime() > 0f, 30f));
        Assert.Equal("asian", ThemeManager.Instance.GetThemeName());
        Assert.Equal(ThemeManager.Instance.GetThemeLayoutIndex("Bridge"), UserPreferences.GetLastLayoutPlayedIndex());
        MahjongGrid l_grid = MahjongManager.Instance.mahjongGrid;
        // Every tile of the fresh deal is still resting, so no pair was taken while starting.
        Assert.Equal(l_grid.getCountOfTiles(), l_grid.commandGetCountOfRestingTiles());
        Assert.Contains("Score: 0 |", ScreenView.Describe());
    }

    [Fact]
    public void PairsScoreUndoGivesBackAndTheLastPairWins()
    {
        MahjongManager l_manager = TestGame.StartPlayer();
        MahjongGrid l_grid = TestGame.Deal(ROW, 42);
        Assert.Equal(42, l_grid.getSeed());
        TestGame.Recorder l_recorder = new TestGame.Recorder(typeof(MessageMahjongEventNewAssociation), typeof(MessageMahjongEventFailedToSelect),
            typeof(MessageMahjongEventNewUndo), typeof(MessageMahjongGameIsWon));

        // Tile 1 lies between tiles 0 and 2 and is closed on both sides, so its click is refused.
        TestGame.ClickTile(1);
        Assert.Contains(typeof(MessageMahjongEventFailedToSelect), l_recorder.posted);
        TestGame.ClickTile(0);
        // The two free ends form the pair here, as the grid tests check for a row of four.
        TestGame.ClickTile(3);
        Assert.Contains(typeof(MessageMahjongEventNewAssociation), l_recorder.posted);
        // One pair scores exactly SCORE_PER_ASSOCIATION, with no combo yet.
        Assert.Equal(MahjongManager.SCORE_PER_ASSOCIATION, l_manager.GetCurrentScore());
        Assert.Equal(2, l_grid.commandGetCountOfRestingTiles());

        // Undo is asked for by message, and it gives back both the points and the two tiles.
        MessageDispatcher.Instance.postMessage(MessageMahjongAskForUndo.Create());
        Assert.Contains(typeof(MessageMahjongEventNewUndo), l_recorder.posted);
        Assert.Equal(0, l_manager.GetCurrentScore());
        Assert.Equal(4, l_grid.commandGetCountOfRestingTiles());

        TestGame.ClickTile(0);
        TestGame.ClickTile(3);
        // Running COMBO_DELAY puts that much time between the two pairs. In the combo test, by
        // contrast, the pairs follow at once.
        Host.Run(MahjongManager.COMBO_DELAY);
        // With the ends gone, tiles 1 and 2 are the new free ends, and taking them empties the
        // board.
        TestGame.ClickTile(1);
        TestGame.ClickTile(2);
        Assert.Contains(typeof(MessageMahjongGameIsWon), l_recorder.posted);
        Assert.Equal(0, l_grid.commandGetCountOfRestingTiles());
    }

    [Fact]
    public void QuickPairsMakeACombo()
    {
        MahjongManager l_manager = TestGame.StartPlayer();
        TestGame.Deal(ROW, 7);
        TestGame.Recorder l_recorder = new TestGame.Recorder(typeof(MessageMahjongGameTilesInsertedIntoComboList));
        TestGame.ClickTile(0);
        TestGame.ClickTile(3);
        TestGame.ClickTile(1);
        TestGame.ClickTile(2);
        // Two pairs in quick succession give a single combo message, not one per pair.
        Assert.Single(l_recorder.posted);
        // Worked number: two plain pairs would give 2 × SCORE_PER_ASSOCIATION, and the combo
        // brings the total to 3 ×.
        Assert.Equal(3 * MahjongManager.SCORE_PER_ASSOCIATION, l_manager.GetCurrentScore());
    }

    [Fact]
    public void PauseStopsTheClockAndRefusesClicks()
    {
        MahjongManager l_manager = TestGame.StartPlayer();
        MahjongGrid l_grid = TestGame.Deal(ROW, 3);
        MessageDispatcher.Instance.postMessage(MessageMahjongGamePause.Create(true));
        float l_time = l_manager.GetCurrentTime();
        // Two seconds run while paused must add nothing to the clock, and the click on free tile 0
        // must select nothing.
        Host.Run(2f);
        TestGame.ClickTile(0);
        Assert.Equal(l_time, l_manager.GetCurrentTime());
        Assert.Equal(-1, l_grid.getSelectedTile());

        MessageDispatcher.Instance.postMessage(MessageMahjongGamePause.Create(false));
        Host.Run(1f);
        // After unpausing, one second of run moves the clock by nearly that full second.
        Assert.True(l_manager.GetCurrentTime() > l_time + 0.9f);
    }

    [Fact]
    public void StuckBoardIsShuffledAndOneThatCantBeIsLost()
    {
        TestGame.StartPlayer();
        // With this seed, the pair 3 and 5 leaves two free tiles that don't match.
        MahjongGrid l_grid = TestGame.Deal("c6i0,0,0i0,0,1i2,0,0i4,0,0i4,0,1i6,0,0", 53);
        TestGame.Recorder l_recorder = new TestGame.Recorder(typeof(MessageMahjongGameIsBeingShuffled), typeof(MessageMahjongGameIsLost));
        // If tiles are indexed by level, then x, tile 3 is the right end of the ground row and
        // tile 5 is the top tile over x 4. Removing them opens tile 2 on its right, leaving it and
        // the top tile over x 0 as the free tiles.
        TestGame.ClickTile(3);
        TestGame.ClickTile(5);
        // Only the shuffle is posted: a stuck board that still has two free tiles is shuffled, not
        // lost.
        Assert.Equal(new[] { typeof(MessageMahjongGameIsBeingShuffled) }, l_recorder.posted);
        Assert.Contains("shuffled", ScreenView.Describe());

        // A stack of three and a single tile: once the top and the single go, one free tile is left.
        l_grid = TestGame.Deal("c4i0,0,0i0,0,1i0,0,2i10,0,0", 1);
        // At the start only the stack's top and the single tile are free, so the loop clicks
        // exactly those two. Afterwards the two stacked tiles leave a single free tile, too few to
        // shuffle.
        for (int l_tile = 0; l_tile < 4; ++l_tile)
        {
            if (l_grid.isTileAssociable(l_tile))
            {
                TestGame.ClickTile(l_tile);
            }
        }
        // The index is 1 because the recorder, made before the first deal, still holds that deal's
        // shuffle message at index 0.
        Assert.Equal(typeof(MessageMahjongGameIsLost), l_recorder.posted[1]);
        // The loss opens WinDialog as well.
        Assert.Contains("== WinDialog", ScreenView.Describe());
    }
}
