using System;
using System.Collections.Generic;

/// <summary>
/// The rules of the game on one deal: tiles placed on a MahjongLayout with faces dealt from a seed, free tiles,
/// selection and association of matching pairs, undo, advices, shuffle and shadow masks. Times are passed in by
/// the caller (the game clock), so the grid holds no engine state.
/// </summary>
public class MahjongGrid : IMemento
{
    public const int MAX_TILES_PER_BOARD = 144;

    public enum BoardEvent
    {
        BOARD_EVENT_NEW_ASSOCIATION,
        BOARD_EVENT_NEW_ASSOCIATION_2,
        BOARD_EVENT_NEW_SELECTION,
        BOARD_EVENT_NEW_PARTIALLY_SELECTED,
        BOARD_EVENT_NEW_ADVICE,
        BOARD_EVENT_UNDO,
        BOARD_EVENT_COMBO
    }

    public enum SelectResult
    {
        SELECT_RESULT_NOT_FREE,
        SELECT_RESULT_SELECTED,
        SELECT_RESULT_ASSOCIATION,
        SELECT_RESULT_INVALID_ASSOCIATION
    }

    /// <summary>
    /// The tile set, by type (the index of ThemeManager.UV_SYMBOLS_U/V): count of values and copies of each face.
    /// Types 1 to 3 are the suits, 4 and 5 the honours, 6 and 7 the two groups of single faces, whose tiles match
    /// any tile of their own type.
    /// </summary>
    private static readonly int[] COUNT_OF_VALUES = { 0, 9, 9, 9, 4, 3, 4, 4 };
    private static readonly int[] COUNT_OF_COPIES = { 0, 4, 4, 4, 4, 4, 1, 1 };
    private const int MAX_DEAL_ATTEMPTS = 50;

    private TileFullDescription[] tiles;
    private int countOfTiles;
    private int seed;
    private Random random;
    private int selectedTile = -1;
    private Stack<IMemento> undoStates = new Stack<IMemento>();

    public int resultLastAdviceTile1 = -1;
    public int resultLastAdviceTile2 = -1;
    public int resultLastAssociationTile1 = -1;
    public int resultLastAssociationTile2 = -1;
    public int resultLastUndoTile1 = -1;
    public int resultLastUndoTile2 = -1;

    private MahjongGrid()
    {
    }

    /// <summary>Deals the faces on the layout's positions from the seed so that the deal can be played down to empty.</summary>
    public MahjongGrid(MahjongLayout p_layout, int p_seed)
    {
        seed = p_seed;
        random = new Random(p_seed);
        countOfTiles = p_layout.getCountOfTiles();
        tiles = new TileFullDescription[countOfTiles];
        for (int i = 0; i < countOfTiles; i++)
        {
            tiles[i].x = p_layout.getXOfTile(i);
            tiles[i].y = p_layout.getYOfTile(i);
            tiles[i].z = p_layout.getZOfTile(i);
        }
        // Faces listed in order pair up two by two: the copies of a face, or the next value of a single face's type.
        List<int> l_faces = new List<int>();
        for (int type = 1; type < COUNT_OF_VALUES.Length; type++)
        {
            for (int value = 1; value <= COUNT_OF_VALUES[type]; value++)
            {
                for (int copy = 0; copy < COUNT_OF_COPIES[type]; copy++)
                {
                    l_faces.Add(type * 16 + value);
                }
            }
        }
        List<int> l_pairs = new List<int>();
        for (int i = 0; i < l_faces.Count / 2; i++)
        {
            l_pairs.Add(i);
        }
        shuffleList(l_pairs);
        List<int> l_dealt = new List<int>();
        for (int i = 0; i < countOfTiles / 2; i++)
        {
            int pair = l_pairs[i % l_pairs.Count];
            l_dealt.Add(l_faces[2 * pair]);
            l_dealt.Add(l_faces[2 * pair + 1]);
        }
        List<int> l_positions = new List<int>();
        for (int i = 0; i < countOfTiles; i++)
        {
            l_positions.Add(i);
        }
        dealFaces(l_positions, l_dealt);
        computeShadowMasks();
        updateAssociableTiles();
    }

    public int getSeed()
    {
        return seed;
    }

    public int getCountOfTiles()
    {
        return countOfTiles;
    }

    public int getXOfTileAt(int p_tile)
    {
        return tiles[p_tile].x;
    }

    public int getYOfTileAt(int p_tile)
    {
        return tiles[p_tile].y;
    }

    public int getZOfTileAt(int p_tile)
    {
        return tiles[p_tile].z;
    }

    public int getTypeOfTileAt(int p_tile)
    {
        return tiles[p_tile].tileType;
    }

    public int getValueOfTileAt(int p_tile)
    {
        return tiles[p_tile].tileValue;
    }

    public bool isTileAssociated(int p_tile)
    {
        return tiles[p_tile].isTileAssociated;
    }

    /// <summary>True when the tile rests, no tile lies on it and its left or right side is open (false past the count).</summary>
    public bool isTileAssociable(int p_tile)
    {
        return p_tile < countOfTiles && tiles[p_tile].isTileAssociable;
    }

    public float getFullySelectedTimeOfTile(int p_tile)
    {
        return tiles[p_tile].tileFullySelectedTime;
    }

    /// <summary>The tile waiting for its pair, or -1.</summary>
    public int getSelectedTile()
    {
        return selectedTile;
    }

    /// <summary>Four 4-bit fields (top-left, top-right, bottom-left, bottom-right quarter); 0 for a removed tile.</summary>
    public int getShadowMasks(int p_tile)
    {
        TileFullDescription t = tiles[p_tile];
        return t.isTileAssociated ? 0 : (t.shadowMask1 << 12) | (t.shadowMask2 << 8) | (t.shadowMask3 << 4) | t.shadowMask4;
    }

    public bool isMatching(int p_tile1, int p_tile2)
    {
        return p_tile1 != p_tile2 && getMatchingKey(p_tile1) == getMatchingKey(p_tile2);
    }

    public int commandGetCountOfRestingTiles()
    {
        return commandGetCountOfRestingTiles(-1);
    }

    /// <summary>Resting tiles that match the given tile, itself included; all resting tiles for -1.</summary>
    public int commandGetCountOfRestingTiles(int p_tile)
    {
        int returnValue = 0;
        for (int i = 0; i < countOfTiles; i++)
        {
            if (!tiles[i].isTileAssociated && (p_tile < 0 || getMatchingKey(i) == getMatchingKey(p_tile)))
            {
                returnValue++;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Counts the free matching pairs; when there is one, resultLastAdviceTile1/2 get a pair (the one after the last
    /// advice when p_isNextAdvice, so that successive advices go through them all), marked as advice.
    /// </summary>
    public int commandAddNewAdvices(bool p_isNextAdvice)
    {
        int returnValue = 0;
        int l_first1 = -1, l_first2 = -1, l_next1 = -1, l_next2 = -1;
        for (int i = 0; i < countOfTiles; i++)
        {
            tiles[i].isTileAdvice = false;
            for (int j = i + 1; j < countOfTiles && tiles[i].isTileAssociable; j++)
            {
                if (tiles[j].isTileAssociable && isMatching(i, j))
                {
                    returnValue++;
                    if (l_first1 < 0)
                    {
                        l_first1 = i; l_first2 = j;
                    }
                    if (l_next1 < 0 && (i > resultLastAdviceTile1 || (i == resultLastAdviceTile1 && j > resultLastAdviceTile2)))
                    {
                        l_next1 = i; l_next2 = j;
                    }
                }
            }
        }
        if (returnValue > 0)
        {
            bool l_isNext = p_isNextAdvice && l_next1 >= 0;
            resultLastAdviceTile1 = l_isNext ? l_next1 : l_first1;
            resultLastAdviceTile2 = l_isNext ? l_next2 : l_first2;
            tiles[resultLastAdviceTile1].isTileAdvice = true;
            tiles[resultLastAdviceTile2].isTileAdvice = true;
        }
        return returnValue;
    }

    /// <summary>
    /// A click on a tile at p_time: refused when it is not free; with no tile waiting, it becomes the selected one
    /// (again SELECTED when it already is); else the selection ends, and the pair is associated when it matches, or
    /// refused. resultLastAssociationTile1/2 hold the pair tried (selected tile first).
    /// </summary>
    public SelectResult commandSelectTile(int p_tile, float p_time)
    {
        SelectResult returnValue = SelectResult.SELECT_RESULT_NOT_FREE;
        if (isTileAssociable(p_tile))
        {
            if (selectedTile < 0 || selectedTile == p_tile)
            {
                selectedTile = p_tile;
                tiles[p_tile].isTilePartiallySelected = true;
                tiles[p_tile].isTileFullySelected = true;
                tiles[p_tile].tilePartiallySelectedTime = p_time;
                tiles[p_tile].tileFullySelectedTime = p_time;
                returnValue = SelectResult.SELECT_RESULT_SELECTED;
            }
            else
            {
                resultLastAssociationTile1 = selectedTile;
                resultLastAssociationTile2 = p_tile;
                returnValue = SelectResult.SELECT_RESULT_INVALID_ASSOCIATION;
                clearSelection();
                if (isMatching(resultLastAssociationTile1, p_tile))
                {
                    undoStates.Push(createMementoFromCurrentState());
                    tiles[resultLastAssociationTile1].isTileAssociated = true;
                    tiles[resultLastAssociationTile2].isTileAssociated = true;
                    tiles[resultLastAssociationTile1].tileAssociatedTime = p_time;
                    tiles[resultLastAssociationTile2].tileAssociatedTime = p_time;
                    updateAssociableTiles();
                    returnValue = SelectResult.SELECT_RESULT_ASSOCIATION;
                }
            }
        }
        return returnValue;
    }

    /// <summary>Gives back the last associated pair (resultLastUndoTile1/2), with the faces it had; false when there is none.</summary>
    public bool commandUndo()
    {
        bool returnValue = false;
        if (undoStates.Count > 0)
        {
            MahjongGrid l_state = (MahjongGrid)undoStates.Peek();
            resultLastUndoTile1 = -1;
            for (int i = 0; i < countOfTiles; i++)
            {
                if (tiles[i].isTileAssociated && !l_state.tiles[i].isTileAssociated)
                {
                    resultLastUndoTile2 = i;
                    if (resultLastUndoTile1 < 0)
                    {
                        resultLastUndoTile1 = i;
                    }
                }
            }
            returnValue = restoreFromMemento(undoStates.Pop());
            clearSelection();
        }
        return returnValue;
    }

    /// <summary>No tile rests: the game is won.</summary>
    public bool isGameWon()
    {
        return commandGetCountOfRestingTiles() == 0;
    }

    /// <summary>Tiles rest but no free pair matches: the board must be shuffled.</summary>
    public bool isGameStuck()
    {
        for (int i = 0; i < countOfTiles; i++)
        {
            for (int j = i + 1; j < countOfTiles && tiles[i].isTileAssociable; j++)
            {
                if (tiles[j].isTileAssociable && isMatching(i, j))
                {
                    return false;
                }
            }
        }
        return !isGameWon();
    }

    /// <summary>
    /// Deals the faces of the resting tiles again on their positions, so that they can be played down to empty where
    /// the positions allow it; false, with nothing changed, when fewer than two of them are free (the game is lost).
    /// </summary>
    public bool commandShuffle()
    {
        bool[] l_present = new bool[countOfTiles];
        List<int> l_positions = new List<int>();
        int l_free = 0;
        for (int i = 0; i < countOfTiles; i++)
        {
            l_present[i] = !tiles[i].isTileAssociated;
            if (l_present[i])
            {
                l_positions.Add(i);
            }
        }
        foreach (int i in l_positions)
        {
            l_free += isTileFree(i, l_present) ? 1 : 0;
        }
        if (l_free < 2)
        {
            return false;
        }
        // Resting faces of a kind come in even counts: sorting them by matching key lines them up in pairs.
        List<int> l_faces = new List<int>();
        foreach (int i in l_positions)
        {
            l_faces.Add(tiles[i].tileType * 16 + tiles[i].tileValue);
        }
        l_faces.Sort((a, b) => (getMatchingKey(a >> 4, a & 15) * 256 + a).CompareTo(getMatchingKey(b >> 4, b & 15) * 256 + b));
        List<int> l_pairs = new List<int>();
        for (int i = 0; i < l_faces.Count / 2; i++)
        {
            l_pairs.Add(i);
        }
        shuffleList(l_pairs);
        List<int> l_dealt = new List<int>();
        foreach (int pair in l_pairs)
        {
            l_dealt.Add(l_faces[2 * pair]);
            l_dealt.Add(l_faces[2 * pair + 1]);
        }
        clearSelection();
        dealFaces(l_positions, l_dealt);
        return true;
    }

    //**************************************************************************
    // IMemento member(s)
    //**************************************************************************

    public IMemento createMementoFromCurrentState()
    {
        MahjongGrid memento = new MahjongGrid();
        memento.tiles = (tiles.Clone() as TileFullDescription[]);
        memento.countOfTiles = countOfTiles;
        memento.seed = seed;
        memento.selectedTile = selectedTile;
        return memento;
    }

    public bool restoreFromMemento(IMemento memento)
    {
        bool returnValue = false;
        if (memento is MahjongGrid)
        {
            MahjongGrid l_grid = (MahjongGrid)memento;
            tiles = (l_grid.tiles.Clone() as TileFullDescription[]);
            countOfTiles = l_grid.countOfTiles;
            seed = l_grid.seed;
            selectedTile = l_grid.selectedTile;
            updateAssociableTiles();
            returnValue = true;
        }
        return returnValue;
    }

    //**************************************************************************
    // Rules
    //**************************************************************************

    private int getMatchingKey(int p_tile)
    {
        return getMatchingKey(tiles[p_tile].tileType, tiles[p_tile].tileValue);
    }

    private static int getMatchingKey(int p_type, int p_value)
    {
        return p_type * 16 + (COUNT_OF_COPIES[p_type] == 1 ? 0 : p_value);
    }

    private static bool isOverlapping(TileFullDescription p_t1, TileFullDescription p_t2)
    {
        return Math.Abs(p_t1.x - p_t2.x) <= 1 && Math.Abs(p_t1.y - p_t2.y) <= 1;
    }

    /// <summary>Free among the present tiles: none lies on it (any higher level) and no tile closes its left or its right side.</summary>
    private bool isTileFree(int p_tile, bool[] p_present)
    {
        bool l_isLeftClosed = false, l_isRightClosed = false;
        TileFullDescription t = tiles[p_tile];
        for (int i = 0; i < countOfTiles; i++)
        {
            TileFullDescription o = tiles[i];
            if (i == p_tile || !p_present[i] || Math.Abs(o.y - t.y) > 1)
            {
                continue;
            }
            if (o.z > t.z && isOverlapping(o, t))
            {
                return false;
            }
            if (o.z == t.z)
            {
                l_isLeftClosed |= o.x == t.x - 2;
                l_isRightClosed |= o.x == t.x + 2;
            }
        }
        return !(l_isLeftClosed && l_isRightClosed);
    }

    private void updateAssociableTiles()
    {
        bool[] l_present = new bool[countOfTiles];
        for (int i = 0; i < countOfTiles; i++)
        {
            l_present[i] = !tiles[i].isTileAssociated;
        }
        for (int i = 0; i < countOfTiles; i++)
        {
            tiles[i].isTileAssociable = l_present[i] && isTileFree(i, l_present);
        }
    }

    private void clearSelection()
    {
        if (selectedTile >= 0)
        {
            tiles[selectedTile].isTilePartiallySelected = false;
            tiles[selectedTile].isTileFullySelected = false;
        }
        selectedTile = -1;
    }

    private void shuffleList(List<int> p_list)
    {
        for (int i = p_list.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int l_swap = p_list[i];
            p_list[i] = p_list[j];
            p_list[j] = l_swap;
        }
    }

    /// <summary>
    /// Gives the faces, two by two (p_faces[2k] matches p_faces[2k + 1]), to the positions in the order of a random
    /// play of pairs of free tiles taken off those positions: that play then solves the deal. A play that runs out of
    /// free pairs is tried again; past the last attempt, the positions it could not take get the faces left in turn.
    /// </summary>
    private void dealFaces(List<int> p_positions, List<int> p_faces)
    {
        List<int> l_order = new List<int>();
        for (int attempt = 0; attempt < MAX_DEAL_ATTEMPTS; attempt++)
        {
            bool[] l_present = new bool[countOfTiles];
            foreach (int i in p_positions)
            {
                l_present[i] = true;
            }
            l_order.Clear();
            List<int> l_free = new List<int>();
            do
            {
                l_free.Clear();
                foreach (int i in p_positions)
                {
                    if (l_present[i] && isTileFree(i, l_present))
                    {
                        l_free.Add(i);
                    }
                }
                if (l_free.Count >= 2)
                {
                    int l_index1 = random.Next(l_free.Count);
                    int l_index2 = (l_index1 + 1 + random.Next(l_free.Count - 1)) % l_free.Count;
                    l_order.Add(l_free[l_index1]);
                    l_order.Add(l_free[l_index2]);
                    l_present[l_free[l_index1]] = false;
                    l_present[l_free[l_index2]] = false;
                }
            } while (l_free.Count >= 2);
            if (l_order.Count == p_positions.Count || attempt == MAX_DEAL_ATTEMPTS - 1)
            {
                foreach (int i in p_positions)
                {
                    if (l_present[i])
                    {
                        l_order.Add(i);
                    }
                }
                break;
            }
        }
        for (int i = 0; i < l_order.Count; i++)
        {
            tiles[l_order[i]].tileType = p_faces[i] >> 4;
            tiles[l_order[i]].tileValue = p_faces[i] & 15;
            tiles[l_order[i]].isTileAdvice = false;
        }
        updateAssociableTiles();
    }

    /// <summary>
    /// The shadow a tile casts falls on its left and lower sides. Each quarter of the tile (in half-tile cells) gets
    /// three bits, set for its left, lower and lower-left cells when no tile of the same level lies there: its field
    /// (0 to 7) picks the shape of the shadow (none for 0).
    /// </summary>
    private void computeShadowMasks()
    {
        for (int i = 0; i < countOfTiles; i++)
        {
            TileFullDescription t = tiles[i];
            int[] l_masks = new int[4];
            for (int q = 0; q < 4; q++)
            {
                int l_cellX = t.x + (q & 1);
                int l_cellY = t.y + (q >> 1);
                l_masks[q] = (isCellOpen(i, l_cellX - 1, l_cellY) ? 1 : 0)
                           | (isCellOpen(i, l_cellX, l_cellY + 1) ? 2 : 0)
                           | (isCellOpen(i, l_cellX - 1, l_cellY + 1) ? 4 : 0);
            }
            tiles[i].shadowMask1 = l_masks[0];
            tiles[i].shadowMask2 = l_masks[1];
            tiles[i].shadowMask3 = l_masks[2];
            tiles[i].shadowMask4 = l_masks[3];
        }
    }

    /// <summary>A half-tile cell at the tile's level that neither this tile nor another one of its level covers.</summary>
    private bool isCellOpen(int p_tile, int p_cellX, int p_cellY)
    {
        for (int i = 0; i < countOfTiles; i++)
        {
            TileFullDescription o = tiles[i];
            if (o.z == tiles[p_tile].z && p_cellX >= o.x && p_cellX <= o.x + 1 && p_cellY >= o.y && p_cellY <= o.y + 1)
            {
                return false;
            }
        }
        return true;
    }
}
