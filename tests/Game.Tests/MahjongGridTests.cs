/*
 * Tests MahjongGrid on its own, with no scene: each test builds a layout from a description
 * string, deals it with a seed and drives the grid through commandSelectTile, commandUndo,
 * commandAddNewAdvices and commandShuffle. Grid, Spread and Pyramid make the layouts, Find looks
 * up a tile by its face, and Pair clicks two tiles at times 1 and 2 after checking that the first
 * one becomes selected. Solve is a depth-first search that plays free matching pairs and takes
 * them back with undo. It proves a deal can be cleared and also exercises undo on many boards. The
 * checks cover freedom, matching, counts, undo order, advice cycling, deal repeatability,
 * shuffling and shadow masks.
 */
using System.Collections.Generic;
using System.Text;
using Xunit;

public class MahjongGridTests
{
    // Layouts are description strings, as MahjongLayout loads them ("c<count>" then "i<x>,<y>,<z>" per tile).
    static MahjongGrid Grid(int p_seed, IList<int[]> p_tiles)
    {
        // For example, the tiles {1,1,0} and {1,1,1} give "c2i1,1,0i1,1,1".
        StringBuilder l_description = new StringBuilder("c" + p_tiles.Count);
        foreach (int[] t in p_tiles)
        {
            l_description.Append("i" + t[0] + "," + t[1] + "," + t[2]);
        }
        MahjongLayout l_layout = new MahjongLayout();
        // A description that fails to load stops the test here instead of giving an empty grid.
        Assert.True(l_layout.loadFromStringDescription(l_description.ToString()));
        return new MahjongGrid(l_layout, p_seed);
    }

    // The whole tile set, every tile alone and free.
    static MahjongGrid Spread(int p_seed)
    {
        List<int[]> l_tiles = new List<int[]>();
        for (int i = 0; i < 144; i++)
        {
            // 144 tiles on a 12 × 12 grid, 4 units apart on x and y; for example, i = 13 gives (4,
            // 5, 0).
            l_tiles.Add(new[] { (i % 12) * 4, (i / 12) * 4 + 1, 0 });
        }
        return Grid(p_seed, l_tiles);
    }

    // Three levels: 8 x 4, 6 x 2 and 4 x 1 tiles, each level centred on the one below.
    static MahjongGrid Pyramid(int p_seed)
    {
        List<int[]> l_tiles = new List<int[]>();
        int[][] l_levels = { new[] { 8, 4 }, new[] { 6, 2 }, new[] { 4, 1 } };
        for (int z = 0; z < 3; z++)
        {
            for (int i = 0; i < l_levels[z][0] * l_levels[z][1]; i++)
            {
                // Each level is shifted by 2 per level on x and y, which centres it: level 0 spans
                // x 0 to 14, level 1 x 2 to 12 and level 2 x 4 to 10. That makes 32 + 12 + 4 = 48
                // tiles, few enough for Solve's 64-bit board key.
                l_tiles.Add(new[] { 2 * z + 2 * (i % l_levels[z][0]), 2 * z + 1 + 2 * (i / l_levels[z][0]), z });
            }
        }
        return Grid(p_seed, l_tiles);
    }

    static int Find(MahjongGrid p_grid, int p_type, int p_value, int p_other = -1)
    {
        for (int i = 0; i < p_grid.getCountOfTiles(); i++)
        {
            // Passing the first copy's index as p_other finds a second copy of the same face.
            // Returns -1 when no tile has the face.
            if (i != p_other && p_grid.getTypeOfTileAt(i) == p_type && p_grid.getValueOfTileAt(i) == p_value)
            {
                return i;
            }
        }
        return -1;
    }

    static MahjongGrid.SelectResult Pair(MahjongGrid p_grid, int p_tile1, int p_tile2)
    {
        // The first click must select. Times 1 and 2 are the clock values given to the two clicks,
        // and the association test reads the first one back through getFullySelectedTimeOfTile.
        Assert.Equal(MahjongGrid.SelectResult.SELECT_RESULT_SELECTED, p_grid.commandSelectTile(p_tile1, 1f));
        return p_grid.commandSelectTile(p_tile2, 2f);
    }

    [Fact]
    public void CoveredTilesAndTilesClosedOnBothSidesAreNotFree()
    {
        // A row of three with one tile on the left one: sorted by level, then x.
        MahjongGrid l_grid = Grid(1, new[] { new[] { 1, 1, 0 }, new[] { 3, 1, 0 }, new[] { 5, 1, 0 }, new[] { 1, 1, 1 } });
        // Tile 0 is covered by tile 3, and tile 1 is closed between tiles 0 and 2. The right end
        // and the top tile are free.
        Assert.False(l_grid.isTileAssociable(0));
        Assert.False(l_grid.isTileAssociable(1));
        Assert.True(l_grid.isTileAssociable(2));
        Assert.True(l_grid.isTileAssociable(3));
        // An index past the four tiles is simply reported as not free.
        Assert.False(l_grid.isTileAssociable(143));
        Assert.Equal(MahjongGrid.SelectResult.SELECT_RESULT_NOT_FREE, l_grid.commandSelectTile(1, 0f));
        // A refused click leaves nothing selected.
        Assert.Equal(-1, l_grid.getSelectedTile());
    }

    [Fact]
    public void SameFacesAssociateAndOpenTheirNeighbours()
    {
        MahjongGrid l_grid = Grid(3, new[] { new[] { 1, 1, 0 }, new[] { 3, 1, 0 }, new[] { 5, 1, 0 }, new[] { 7, 1, 0 } });
        // A solvable deal of a row puts a pair on its two ends.
        Assert.True(l_grid.isMatching(0, 3));
        Assert.Equal(MahjongGrid.SelectResult.SELECT_RESULT_ASSOCIATION, Pair(l_grid, 0, 3));
        Assert.True(l_grid.isTileAssociated(0) && l_grid.isTileAssociated(3));
        // The association result keeps the two tiles in the order they were clicked.
        Assert.Equal(0, l_grid.resultLastAssociationTile1);
        Assert.Equal(3, l_grid.resultLastAssociationTile2);
        Assert.Equal(1f, l_grid.getFullySelectedTimeOfTile(0));
        Assert.False(l_grid.isTileAssociable(0));
        // Removing the ends makes the two middle tiles the new ends.
        Assert.True(l_grid.isTileAssociable(1) && l_grid.isTileAssociable(2));
        Assert.Equal(2, l_grid.commandGetCountOfRestingTiles());
    }

    [Fact]
    public void DifferentFacesAreRefusedAndTheSelectionEnds()
    {
        MahjongGrid l_grid = Spread(5);
        int l_tile1 = Find(l_grid, 1, 1), l_tile2 = Find(l_grid, 1, 2);
        Assert.Equal(MahjongGrid.SelectResult.SELECT_RESULT_INVALID_ASSOCIATION, Pair(l_grid, l_tile1, l_tile2));
        Assert.False(l_grid.isTileAssociated(l_tile2));
        // A wrong pair ends the selection, so the next click starts a new pair, and Pair can
        // select l_tile2 again at once.
        Assert.Equal(-1, l_grid.getSelectedTile());
        Assert.Equal(MahjongGrid.SelectResult.SELECT_RESULT_ASSOCIATION, Pair(l_grid, l_tile2, Find(l_grid, 1, 2, l_tile2)));
    }

    [Fact]
    public void SingleFacesMatchWithinTheirGroupAndAreCountedTogether()
    {
        MahjongGrid l_grid = Spread(5);
        int l_flower1 = Find(l_grid, 6, 1), l_flower2 = Find(l_grid, 6, 2);
        // Type 6 faces match across values, but not with type 7.
        Assert.False(l_grid.isMatching(l_flower1, Find(l_grid, 7, 1)));
        // Counting the rest by a type 6 tile counts its whole group, 4 tiles, the same as the 4
        // copies of a plain face such as type 2 value 9.
        Assert.Equal(4, l_grid.commandGetCountOfRestingTiles(l_flower1));
        Assert.Equal(4, l_grid.commandGetCountOfRestingTiles(Find(l_grid, 2, 9)));
        Assert.Equal(MahjongGrid.SelectResult.SELECT_RESULT_ASSOCIATION, Pair(l_grid, l_flower1, l_flower2));
        // After one group pair, 2 remain, whichever member is used to ask.
        Assert.Equal(2, l_grid.commandGetCountOfRestingTiles(Find(l_grid, 6, 3)));
        Assert.Equal(142, l_grid.commandGetCountOfRestingTiles());
    }

    [Fact]
    public void UndoGivesBackTheLastPairOnly()
    {
        MahjongGrid l_grid = Spread(9);
        Pair(l_grid, Find(l_grid, 3, 4), Find(l_grid, 3, 4, Find(l_grid, 3, 4)));
        int l_tile1 = Find(l_grid, 4, 2), l_tile2 = Find(l_grid, 4, 2, l_tile1);
        Pair(l_grid, l_tile1, l_tile2);
        Assert.True(l_grid.commandUndo());
        // The undo result is ordered by index, smaller first, whatever order the tiles were
        // clicked in.
        Assert.Equal(System.Math.Min(l_tile1, l_tile2), l_grid.resultLastUndoTile1);
        Assert.Equal(System.Math.Max(l_tile1, l_tile2), l_grid.resultLastUndoTile2);
        Assert.False(l_grid.isTileAssociated(l_tile1) || l_grid.isTileAssociated(l_tile2));
        Assert.True(l_grid.isTileAssociable(l_tile1));
        Assert.Equal(-1, l_grid.getSelectedTile());
        Assert.Equal(142, l_grid.commandGetCountOfRestingTiles());
        Assert.True(l_grid.commandUndo());
        // Each undo takes back one pair. With both pairs gone, the third call returns false and
        // all 144 tiles rest.
        Assert.False(l_grid.commandUndo());
        Assert.Equal(144, l_grid.commandGetCountOfRestingTiles());
    }

    [Fact]
    public void AdviceGivesFreeMatchingPairsInTurn()
    {
        MahjongGrid l_grid = Pyramid(4);
        HashSet<int> l_seen = new HashSet<int>();
        // The call returns the number of advised pairs, and each further call moves on to the next
        // pair.
        int l_count = l_grid.commandAddNewAdvices(true);
        Assert.True(l_count > 0);
        for (int i = 0; i < l_count; i++)
        {
            int l_tile1 = l_grid.resultLastAdviceTile1, l_tile2 = l_grid.resultLastAdviceTile2;
            Assert.True(l_grid.isTileAssociable(l_tile1) && l_grid.isTileAssociable(l_tile2) && l_grid.isMatching(l_tile1, l_tile2));
            // tile1 × 1000 + tile2 is a unique key, since indices stay below 1000, so any repeat
            // within count calls fails.
            Assert.True(l_seen.Add(l_tile1 * 1000 + l_tile2));
            Assert.Equal(l_count, l_grid.commandAddNewAdvices(true));
        }
        // The call made in the last round is call count + 1, and it gives back a pair already
        // seen, so advice cycles with period count.
        Assert.Contains(l_grid.resultLastAdviceTile1 * 1000 + l_grid.resultLastAdviceTile2, l_seen);
    }

    [Fact]
    public void SameSeedDealsTheSameFullSet()
    {
        MahjongGrid l_grid1 = Spread(42), l_grid2 = Spread(42), l_grid3 = Spread(43);
        bool l_isDifferent = false;
        int[] l_perType = new int[8];
        for (int i = 0; i < 144; i++)
        {
            Assert.Equal(l_grid1.getTypeOfTileAt(i), l_grid2.getTypeOfTileAt(i));
            Assert.Equal(l_grid1.getValueOfTileAt(i), l_grid2.getValueOfTileAt(i));
            // Seed 43 must differ from seed 42 in at least one face.
            l_isDifferent |= l_grid1.getTypeOfTileAt(i) != l_grid3.getTypeOfTileAt(i) || l_grid1.getValueOfTileAt(i) != l_grid3.getValueOfTileAt(i);
            l_perType[l_grid1.getTypeOfTileAt(i)]++;
        }
        Assert.True(l_isDifferent);
        // Per type: none of type 0, 36 each of types 1 to 3, 16 of type 4, 12 of type 5 and 4 each
        // of types 6 and 7, 144 in all.
        Assert.Equal(new[] { 0, 36, 36, 36, 16, 12, 4, 4 }, l_perType);
        Assert.Equal(42, l_grid1.getSeed());
    }

    // Searches a way down to empty through associations and undos, skipping boards already found dead.
    static bool Solve(MahjongGrid p_grid, HashSet<ulong> p_dead)
    {
        ulong l_board = 0;
        for (int i = 0; i < p_grid.getCountOfTiles(); i++)
        {
            // One bit per associated tile. 1UL << i only works for fewer than 64 tiles, which
            // Pyramid's 48 stay within.
            l_board |= p_grid.isTileAssociated(i) ? 1UL << i : 0;
        }
        if (p_grid.isGameWon() || p_dead.Contains(l_board))
        {
            // True when the board is won; false for a board already found dead.
            return p_grid.isGameWon();
        }
        for (int i = 0; i < p_grid.getCountOfTiles(); i++)
        {
            for (int j = i + 1; j < p_grid.getCountOfTiles(); j++)
            {
                if (p_grid.isTileAssociable(i) && p_grid.isTileAssociable(j) && p_grid.isMatching(i, j))
                {
                    Assert.Equal(MahjongGrid.SelectResult.SELECT_RESULT_ASSOCIATION, Pair(p_grid, i, j));
                    if (Solve(p_grid, p_dead))
                    {
                        return true;
                    }
                    // Returns to this board before trying the next pair. On success nothing is
                    // undone, so the grid stays won.
                    Assert.True(p_grid.commandUndo());
                }
            }
        }
        // Every pair from this board has failed, so this set of removed tiles is never searched
        // again.
        p_dead.Add(l_board);
        return false;
    }

    [Fact]
    public void DealsCanBePlayedDownToEmpty()
    {
        for (int seed = 0; seed < 5; seed++)
        {
            MahjongGrid l_grid = Pyramid(seed);
            // Each deal gets a fresh dead set, since a dead board under one seed's faces says
            // nothing about another seed.
            Assert.True(Solve(l_grid, new HashSet<ulong>()));
            // A won board does not count as stuck.
            Assert.False(l_grid.isGameStuck());
        }
    }

    [Fact]
    public void AStuckBoardIsShuffledIntoPlayableFaces()
    {
        // Taking always the first advised pair sooner or later leaves no free pair.
        for (int seed = 0; seed < 100; seed++)
        {
            MahjongGrid l_grid = Pyramid(seed);
            // Playing the first advised pair until none is left ends with the board either won or
            // stuck.
            while (l_grid.commandAddNewAdvices(false) > 0)
            {
                Pair(l_grid, l_grid.resultLastAdviceTile1, l_grid.resultLastAdviceTile2);
            }
            if (l_grid.isGameStuck())
            {
                int l_resting = l_grid.commandGetCountOfRestingTiles();
                // Shuffling keeps the resting count, ends the stuck state and leaves a solvable
                // board. The test stops at the first stuck seed and fails if none of the 100 seeds
                // gets stuck.
                Assert.True(l_grid.commandShuffle());
                Assert.False(l_grid.isGameStuck());
                Assert.Equal(l_resting, l_grid.commandGetCountOfRestingTiles());
                Assert.True(Solve(l_grid, new HashSet<ulong>()));
                return;
            }
        }
        Assert.Fail("never stuck");
    }

    [Fact]
    public void ABoardWithLessThanTwoFreeTilesCannotBeShuffled()
    {
        MahjongGrid l_grid = Grid(2, new[] { new[] { 1, 1, 0 }, new[] { 1, 1, 1 } });
        // Two stacked tiles leave one free tile: this counts as stuck, but is too few to shuffle.
        Assert.True(l_grid.isGameStuck());
        Assert.False(l_grid.commandShuffle());
    }

    [Fact]
    public void ShadowsFallWhereNoNeighbourLies()
    {
        // Alone: left quarters get left and lower-left, lower quarters lower and lower-left; beside a left neighbour
        // only the lower side stays.
        MahjongGrid l_grid = Grid(1, new[] { new[] { 1, 1, 0 }, new[] { 3, 1, 0 }, new[] { 9, 1, 0 }, new[] { 11, 9, 0 } });
        // Tile 0 stands alone on its left, while tile 1 has tile 0 beside it on the left, so tile
        // 1's mask keeps fewer shadows.
        Assert.Equal(0x5076, l_grid.getShadowMasks(0));
        Assert.Equal(0x0066, l_grid.getShadowMasks(1));
        l_grid.commandAddNewAdvices(false);
        Pair(l_grid, l_grid.resultLastAdviceTile1, l_grid.resultLastAdviceTile2);
        // An associated tile casts no shadow at all.
        Assert.Equal(0, l_grid.getShadowMasks(l_grid.resultLastAdviceTile1));
    }
}
