// The renderers' meshes built through MahjongRenderingComponent, driven by the controller's messages, and the end
// of a selection's boards with it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the tile meshes that the Tiles object draws. It reads that object's private boards by
/// reflection and inspects the static board's vertex and index buffers. Each tile owns a fixed
/// block of 12 vertices and 18 indices in that mesh: a tile drawn there has a block centred on its
/// grid position, and a tile not drawn has every index zero. Each test deals a known layout with
/// TestGame, acts through clicks or the toolbar's advice button, and runs frames with Host.Run
/// before checking which blocks draw and which dynamic boards are active.
/// </summary>
public class RenderingTests
{
    /// <summary>
    /// The same four-tile row the other test classes deal, so tile indices 0 to 3 are the whole
    /// layout.
    /// </summary>
    private const string ROW = "c4i0,0,0i2,0,0i4,0,0i6,0,0";
    /// <summary>
    /// Sizes of one tile's block: tile 2's vertices start at 24 and its indices at 36, since 18
    /// indices make six triangles.
    /// </summary>
    private const int VERTICES_PER_TILE = 12;
    private const int INDICES_PER_TILE = 18;

    /// <summary>
    /// Reads a private instance field by name; a wrong name makes GetField return null and the call
    /// throw.
    /// </summary>
    private static T Field<T>(object p_object, string p_name)
    {
        return (T)p_object.GetType().GetField(p_name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_object);
    }

    /// <summary>
    /// A tile draws nothing when all of its 18 indices are 0, as its triangles collapse onto one
    /// vertex. For tile 4 the indices 72 to 89 are read; if the mesh is shorter, Take yields fewer
    /// and All on an empty sequence is true, so a missing block also counts as degenerate.
    /// </summary>
    private static bool IsDegenerate(Mesh p_mesh, int p_tile)
    {
        return p_mesh.triangles.Skip(p_tile * INDICES_PER_TILE).Take(INDICES_PER_TILE).All(p_index => p_index == 0);
    }

    [Fact]
    public void StaticBoardHoldsABlockPerRestingTileAtItsPlace()
    {
        MahjongManager l_manager = TestGame.StartPlayer();
        MahjongGrid l_grid = TestGame.Deal(ROW, 5);
        // The static board is the staticBoard field of the TilesBehaviour found on the object
        // named Tiles.
        MahjongRenderingComponent l_board = Field<MahjongRenderingComponent>(Scenes.Find<TilesBehaviour>("Tiles"), "staticBoard");
        Mesh l_mesh = l_board.gameObject.GetComponent<MeshFilter>().mesh;
        for (int l_tile = 0; l_tile < 4; ++l_tile)
        {
            // The block's centre is the midpoint of its smallest and largest coordinates, compared
            // to two decimals with the manager's start plus increment times the grid coordinate,
            // the same formula ClickTile aims at.
            Vector3[] l_block = l_mesh.vertices.Skip(l_tile * VERTICES_PER_TILE).Take(VERTICES_PER_TILE).ToArray();
            Assert.Equal(l_manager.l_xStart + l_manager.l_xInc * l_grid.getXOfTileAt(l_tile), (l_block.Min(p_v => p_v.x) + l_block.Max(p_v => p_v.x)) / 2f, 2);
            Assert.Equal(l_manager.l_yStart + l_manager.l_yInc * l_grid.getYOfTileAt(l_tile), (l_block.Min(p_v => p_v.y) + l_block.Max(p_v => p_v.y)) / 2f, 2);
            Assert.False(IsDegenerate(l_mesh, l_tile));
        }
        // The block after the four dealt tiles has to draw nothing.
        Assert.True(IsDegenerate(l_mesh, 4));

        // The two free ends are clicked as a pair; after half a second of frames their blocks are
        // empty while tile 1 still draws.
        TestGame.ClickTile(0);
        TestGame.ClickTile(3);
        Host.Run(0.5f);
        Assert.True(IsDegenerate(l_mesh, 0));
        Assert.True(IsDegenerate(l_mesh, 3));
        Assert.False(IsDegenerate(l_mesh, 1));
    }

    [Fact]
    public void AdviceBoardRunsOnThenOffAndEndsInactive()
    {
        TestGame.StartPlayer();
        TestGame.Deal(ROW, 5);
        ((MainToolbarController)UnityEngine.Object.FindObjectsOfType(typeof(MainToolbarController))[0]).OnButtonAdvice();
        TilesBehaviour l_tiles = Scenes.Find<TilesBehaviour>("Tiles");
        // Single throws unless exactly one opaque dynamic board is active, so advice must show on
        // one board only.
        MahjongRenderingComponent l_advice = Field<MahjongRenderingComponent[]>(l_tiles, "dynamicBoardsOpaques").Single(p_board => p_board.gameObject.activeSelf);
        Mesh l_static = Field<MahjongRenderingComponent>(l_tiles, "staticBoard").gameObject.GetComponent<MeshFilter>().mesh;
        Host.Run(0.5f);
        Assert.True(l_advice.gameObject.activeSelf);
        // While the advice board is active, tile 0 is not drawn in the static mesh.
        Assert.True(IsDegenerate(l_static, 0));
        // Two more seconds: the advice board is off and tile 0 is drawn in the static mesh again.
        Host.Run(2f);
        Assert.False(l_advice.gameObject.activeSelf);
        Assert.False(IsDegenerate(l_static, 0));
    }

    [Fact]
    public void ARefusedPairEndsTheSelectionAndItsBoardsAndTheAdvicePairIsTaken()
    {
        TestGame.StartPlayer();
        MahjongGrid l_grid = TestGame.Deal("c4i0,0,0i4,0,0i8,0,0i12,0,0", 7);
        TestGame.ClickTile(0);
        // If tile 1 matches tile 0, tile 2 is clicked instead, so that the second click is meant
        // to be refused.
        TestGame.ClickTile(l_grid.isMatching(0, 1) ? 2 : 1);
        // A refused pair leaves no tile selected, shown as -1.
        Assert.Equal(-1, l_grid.getSelectedTile());
        Host.Run(1.5f);
        TilesBehaviour l_tiles = Scenes.Find<TilesBehaviour>("Tiles");
        // After 1.5 seconds no dynamic board of Tiles or of Targets is still active, and tile 0
        // draws in the static mesh again.
        Assert.DoesNotContain(Field<MahjongRenderingComponent[]>(l_tiles, "dynamicBoardsOpaques"), p_board => p_board.gameObject.activeSelf);
        Assert.DoesNotContain(Field<MahjongRenderingComponent[]>(Scenes.Find<TargetsBehaviour>("Targets"), "dynamicBoards"), p_board => p_board.gameObject.activeSelf);
        Assert.False(IsDegenerate(Field<MahjongRenderingComponent>(l_tiles, "staticBoard").gameObject.GetComponent<MeshFilter>().mesh, 0));

        ((MainToolbarController)UnityEngine.Object.FindObjectsOfType(typeof(MainToolbarController))[0]).OnButtonAdvice();
        // Clicking the advised pair removes it, so 2 of the 4 tiles rest.
        TestGame.ClickTile(l_grid.resultLastAdviceTile1);
        TestGame.ClickTile(l_grid.resultLastAdviceTile2);
        Assert.Equal(2, l_grid.commandGetCountOfRestingTiles());
    }

    [Fact]
    public void ASelectionLeftOnALargerLayoutEndsWithoutErrorsOnTheNextDeal()
    {
        MahjongGrid l_grid = TestGame.StartPlayer().mahjongGrid;
        // Selects the first selectable tile with index 4 or more on the start layout, an index the
        // four-tile row will not have; First throws if none exists.
        TestGame.ClickTile(Enumerable.Range(4, l_grid.getCountOfTiles() - 4).First(l_grid.isTileAssociable));
        // Error output is captured during the deal so that any error written there fails the test.
        TextWriter l_console = Console.Error;
        StringWriter l_errors = new StringWriter();
        Console.SetError(l_errors);
        try
        {
            TestGame.Deal(ROW, 5);
            Host.Run(2f);
        }
        finally
        {
            // Restored in finally, so later tests write to the real stream even if the deal's
            // assertion throws.
            Console.SetError(l_console);
        }
        Assert.Equal("", l_errors.ToString());
    }
}
