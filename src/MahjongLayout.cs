/*
 * Stores a tile layout as a flat sbyte array of (x, y, z) triples, one per tile, and edits it:
 * adding or removing tiles, shifting the whole layout, and converting to and from text. Each tile
 * covers a 2 × 2 footprint, cells x..x+1 and y−1..y. Two tiles on one level therefore collide when
 * both x and y differ by at most 1, and a new tile lands one level above the highest tile it
 * overlaps. Loading sorts the triples, derives row, column and depth counts, and picks a
 * BoardLayoutType by tile count.
 */
using System;
using System.Text;
using UnityEngine;

public class MahjongLayout : IMemento
{
    /// <summary>
    /// The move methods keep y within 1..24 (footprint rows 0..24) and x within 0..48 (footprint
    /// columns 0..49).
    /// </summary>
    public const int MAX_COUNT_OF_ROWS = 25;
    public const int MAX_COUNT_OF_COLUMNS = 50;

    /// <summary>
    /// Entries per tile in description: x, y, z.
    /// </summary>
    private static readonly int SIZE_OF_DESCRIPTION_ELEMENT = 3;
    /// <summary>
    /// Tiles at this depth or deeper are ignored when finding the level for a new tile.
    /// </summary>
    private static readonly int MAX_TILE_DEPTH = 15;
    /// <summary>
    /// Capacity, in tiles, of the buffer addTile allocates; the loader instead sizes the array
    /// exactly.
    /// </summary>
    private static readonly int MAX_OF_TILES_IN_DESCRIPTION_ARRAY = 1000;

    /// <summary>
    /// Triples packed back to back; only the first countOfTiles × 3 entries are meaningful.
    /// </summary>
    private sbyte[] description;
    private int countOfRows;
    private int countOfCols;
    private int countOfDepths;
    private int countOfTiles;

    private String name = "no name";

    BoardLayoutType layoutType = BoardLayoutType.LAYOUT_TYPE_LARGE;

    public MahjongLayout()
    {
    }

    public int getCountOfRows()
    {
        return countOfRows;
    }

    public int getCountOfCols()
    {
        return countOfCols;
    }

    public int getCountOfDepths()
    {
        return countOfDepths;
    }

    public int getCountOfTiles()
    {
        return countOfTiles;
    }

    /// <summary>
    /// Clears tiles and counts but keeps name and layout type, so isLayoutFull still uses the
    /// previous preset.
    /// </summary>
    public void reset()
    {
        description = null;
        countOfRows = 0;
        countOfCols = 0;
        countOfDepths = 0;
        countOfTiles = 0;
    }

    /// <summary>
    /// Returns one above the highest overlapping tile whose z is below MAX_TILE_DEPTH. It returns 0
    /// when nothing overlaps or there is no array yet. For example, tiles at (5,3,0) and (6,4,1)
    /// give 2 for (5,4).
    /// </summary>
    public sbyte getZForTilePositionAvailableOver(int p_x, int p_y)
    {
        sbyte returnValue = -1;
        if (description != null)
        {
            int maxZ = -1;
            for (int i = 0, imax = getCountOfTiles(); i < imax; i++)
            {
                int dx = getXOfTile(i) - p_x;
                if (Math.Abs(dx) <= 1)
                {
                    int dy = getYOfTile(i) - p_y;
                    if (Math.Abs(dy) <= 1)
                    {
                        int z = getZOfTile(i);
                        if (z < MAX_TILE_DEPTH)
                        {
                            maxZ = Math.Max(maxZ, z);
                        }
                    }
                }
            }
            returnValue = (sbyte)(maxZ + 1);
        }
        else
        {
            returnValue = 0;
        }
        return returnValue;
    }

    /// <summary>
    /// Turns false as soon as any tile on level p_z overlaps the footprint at (p_x, p_y); stays
    /// true with no array.
    /// </summary>
    public bool isTilePositionAvailable(int p_x, int p_y, int p_z)
    {
        bool returnValue = true;
        if (description != null)
        {
            for (int i = 0, imax = getCountOfTiles(); i < imax; i++)
            {
                int dx = getXOfTile(i) - p_x;
                if (Math.Abs(dx) <= 1)
                {
                    int dy = getYOfTile(i) - p_y;
                    if (Math.Abs(dy) <= 1)
                    {
                        int z = getZOfTile(i);
                        if (z == p_z)
                        {
                            returnValue = false;
                            break;
                        }
                    }
                }
            }
        }
        return returnValue;
    }

    /// <summary>
    /// The level comes from getZForTilePositionAvailableOver, so callers choose only x and y. y
    /// must be at least 1 because the footprint reaches row y−1, and a full layout refuses. The
    /// tile is appended unsorted, and row, column and depth counts are not recomputed.
    /// </summary>
    public bool addTile(sbyte p_x, sbyte p_y)
    {
        bool returnValue = false;
        if (!isLayoutFull())
        {
            sbyte z = getZForTilePositionAvailableOver(p_x, p_y);
            if (z >= 0 && p_y > 0 && isTilePositionAvailable(p_x, p_y, z))
            {
                // First tile: allocate the full-capacity buffer.
                if (description == null)
                {
                    description = new sbyte[MAX_OF_TILES_IN_DESCRIPTION_ARRAY * SIZE_OF_DESCRIPTION_ELEMENT];
                    countOfTiles = 0;
                }
                // A loaded array is sized exactly to its tiles, so the first add after loading
                // comes here. It copies the tiles into a buffer of
                // MAX_OF_TILES_IN_DESCRIPTION_ARRAY tiles before writing.
                if (description.Length <= countOfTiles * SIZE_OF_DESCRIPTION_ELEMENT)
                {
                    sbyte[] p_description = new sbyte[MAX_OF_TILES_IN_DESCRIPTION_ARRAY * SIZE_OF_DESCRIPTION_ELEMENT];
                    for (int i = 0, imax = description.Length; i < imax; i++)
                    {
                        p_description[i] = description[i];
                    }
                    description = p_description;
                }
                description[countOfTiles * SIZE_OF_DESCRIPTION_ELEMENT] = p_x;
                description[countOfTiles * SIZE_OF_DESCRIPTION_ELEMENT + 1] = p_y;
                description[countOfTiles * SIZE_OF_DESCRIPTION_ELEMENT + 2] = z;
                countOfTiles++;
                returnValue = true;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Among tiles covering cell (p_x, p_y), those with tile x of p_x or p_x−1 and tile y of p_y or
    /// p_y+1, it takes the highest z. Ties go to the later index. That triple is removed by
    /// shifting later triples down one slot, keeping their order.
    /// </summary>
    public bool removeTile(sbyte p_x, sbyte p_y)
    {
        bool returnValue = false;
        if (!isLayoutEmpty() && description != null)
        {
            Debug.Log("MahjongLayout.removeTile(" + p_x + ", " + p_y + ")");
            int bestZIndex = -1;
            for (int i = 0, imax = getCountOfTiles(); i < imax; i++)
            {
                int dx = getXOfTile(i) - p_x;
                if (dx == 0 || dx == -1)
                {
                    int dy = getYOfTile(i) - p_y;
                    if (dy == 0 || dy == 1)
                    {
                        int z = getZOfTile(i);
                        if (bestZIndex == -1 || z >= getZOfTile(bestZIndex))
                        {
                            returnValue = true;
                            bestZIndex = i;
                        }
                    }
                }
            }
            if (returnValue)
            {
                for (int i = bestZIndex, imax = getCountOfTiles() - 1; i < imax; i++)
                {
                    int i3 = i * SIZE_OF_DESCRIPTION_ELEMENT;
                    description[i3 + 0] = description[i3 + SIZE_OF_DESCRIPTION_ELEMENT + 0];
                    description[i3 + 1] = description[i3 + SIZE_OF_DESCRIPTION_ELEMENT + 1];
                    description[i3 + 2] = description[i3 + SIZE_OF_DESCRIPTION_ELEMENT + 2];
                }
                countOfTiles--;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Dispatches by reference to the four direction instances; UNDEFINED or any other instance
    /// returns false and changes nothing.
    /// </summary>
    public bool moveLayout(BoardMoveDirection direction)
    {
        bool returnValue = false;
        if (direction == BoardMoveDirection.MOVE_DIRECTION_UP)
        {
            returnValue = moveLayoutUp();
        }
        else if (direction == BoardMoveDirection.MOVE_DIRECTION_DOWN)
        {
            returnValue = moveLayoutDown();
        }
        else if (direction == BoardMoveDirection.MOVE_DIRECTION_LEFT)
        {
            returnValue = moveLayoutLeft();
        }
        else if (direction == BoardMoveDirection.MOVE_DIRECTION_RIGHT)
        {
            returnValue = moveLayoutRight();
        }
        return returnValue;
    }

    /// <summary>
    /// p_index is a tile index, not an array offset; the sbyte is widened to int.
    /// </summary>
    public int getXOfTile(int p_index)
    {
        return description[p_index * SIZE_OF_DESCRIPTION_ELEMENT + 0];
    }

    public int getYOfTile(int p_index)
    {
        return description[p_index * SIZE_OF_DESCRIPTION_ELEMENT + 1];
    }

    public int getZOfTile(int p_index)
    {
        return description[p_index * SIZE_OF_DESCRIPTION_ELEMENT + 2];
    }

    /// <summary>
    /// Writes 'c' and the count, then 'i' + x,y,z per tile. Tiles (5,3,0) and (6,3,0) give
    /// c2i5,3,0i6,3,0, which loadFromStringDescription reads back. An empty layout gives c0, which
    /// the loader rejects.
    /// </summary>
    public String saveToStringDescription()
    {
        StringBuilder returnValue = new StringBuilder(500);
        returnValue.Append("c");
        returnValue.Append(countOfTiles);
        for (int i = 0, imax = countOfTiles; i < imax; i++)
        {
            sbyte x = description[SIZE_OF_DESCRIPTION_ELEMENT * i + 0];
            sbyte y = description[SIZE_OF_DESCRIPTION_ELEMENT * i + 1];
            sbyte z = description[SIZE_OF_DESCRIPTION_ELEMENT * i + 2];
            returnValue.Append("i");
            returnValue.Append(x);
            returnValue.Append(",");
            returnValue.Append(y);
            returnValue.Append(",");
            returnValue.Append(z);
        }
        return returnValue.ToString();
    }

    /// <summary>
    /// An index-weighted sum reduced mod 999, so the result depends on tile order as well as
    /// positions. One tile (2,3,0) gives 11·2 + 37·3 = 133. With negative coordinates, C#'s % can
    /// yield a negative value.
    /// </summary>
    public int computeCRC()
    {
        int returnValue = 0;
        for (int i = 0, imax = countOfTiles; i < imax; i++)
        {
            int i3 = SIZE_OF_DESCRIPTION_ELEMENT * i;
            sbyte x = description[i3++];
            sbyte y = description[i3++];
            sbyte z = description[i3];
            returnValue += (i + 11) * x;
            returnValue += (i + 37) * y;
            returnValue += (i + 282) * z;
        }
        returnValue %= 999;
        return returnValue;
    }

    /// <summary>
    /// Read cursor shared by loadFromStringDescription and getNextIntInString; the loader resets it
    /// before each parse.
    /// </summary>
    private int globalIndex;

    /// <summary>
    /// Reads the count, then three numbers per tile. The count must be 1..2999 and is rounded down
    /// to even, so c3 keeps only the first two triples. On success it replaces the array,
    /// recomputes bounds, picks the layout type and sorts. With a rejected count the previous tiles
    /// stay and false is returned.
    /// </summary>
    public bool loadFromStringDescription(String p_levelDescription)
    {
        bool returnValue = false;
        globalIndex = 0;
        int expectedCountOfTiles = getNextIntInString(p_levelDescription);
        if (expectedCountOfTiles > 0 && expectedCountOfTiles < (MAX_OF_TILES_IN_DESCRIPTION_ARRAY * 3))
        {
            countOfTiles = expectedCountOfTiles;
            if ((countOfTiles & 0x0001) != 0)
            {
                countOfTiles--;
            }
            description = new sbyte[countOfTiles * SIZE_OF_DESCRIPTION_ELEMENT];
            sbyte yMin = 127;
            sbyte yMax = -128;
            sbyte xMin = 127;
            sbyte xMax = -128;
            sbyte zMin = 127;
            sbyte zMax = -128;
            for (int i = 0, imax = countOfTiles; i < imax; i++)
            {
                int i3 = i * SIZE_OF_DESCRIPTION_ELEMENT;
                sbyte x = (sbyte)getNextIntInString(p_levelDescription);
                sbyte y = (sbyte)getNextIntInString(p_levelDescription);
                sbyte z = (sbyte)getNextIntInString(p_levelDescription);
                description[i3 + 0] = x;
                description[i3 + 1] = y;
                description[i3 + 2] = z;
                if (y < yMin)
                {
                    yMin = y;
                }
                if (y > yMax)
                {
                    yMax = y;
                }
                if (x < xMin)
                {
                    xMin = x;
                }
                if (x > xMax)
                {
                    xMax = x;
                }
                if (z < zMin)
                {
                    zMin = z;
                }
                if (z > zMax)
                {
                    zMax = z;
                }
            }
            // Footprints span two rows and two columns but one level, hence +2, +2 and +1: y from
            // 1 to 4 gives 5 rows.
            countOfRows = (sbyte)(yMax - yMin + 2);
            countOfCols = (sbyte)(xMax - xMin + 2);
            countOfDepths = (sbyte)(zMax - zMin + 1);
            updateLayoutTypeFromCountOfTiles();
            orderTiles();
            returnValue = true;
        }
        return returnValue;
    }

    /// <summary>
    /// Shifts all tiles so the smallest x becomes 0, the smallest z becomes 0 and the smallest y
    /// becomes 1, the lowest y a footprint allows. Relative positions are kept; counts and type are
    /// not touched.
    /// </summary>
    public void setUpperLeftCornerToZeroZero()
    {
        sbyte yMin = 127;
        sbyte xMin = 127;
        sbyte zMin = 127;
        for (int i = 0, imax = countOfTiles; i < imax; i++)
        {
            int i3 = i * SIZE_OF_DESCRIPTION_ELEMENT;
            sbyte x = description[i3 + 0];
            sbyte y = description[i3 + 1];
            sbyte z = description[i3 + 2];
            if (y < yMin)
            {
                yMin = y;
            }
            if (x < xMin)
            {
                xMin = x;
            }
            if (z < zMin)
            {
                zMin = z;
            }
        }
        for (int i = 0, imax = countOfTiles; i < imax; i++)
        {
            int i3 = i * SIZE_OF_DESCRIPTION_ELEMENT;
            description[i3 + 0] = (sbyte)(description[i3 + 0] - xMin);
            description[i3 + 1] = (sbyte)(description[i3 + 1] - yMin + 1);
            description[i3 + 2] = (sbyte)(description[i3 + 2] - zMin);
        }
    }

    /// <summary>
    /// Each move checks every tile first and shifts only if all stay in range, so the layout moves
    /// whole or not at all. Up stops at y = 1.
    /// </summary>
    public bool moveLayoutUp()
    {
        bool returnValue = true;
        for (int i = 0, imax = countOfTiles; i < imax; i++)
        {
            if (description[i * SIZE_OF_DESCRIPTION_ELEMENT + 1] <= 1)
            {
                returnValue = false;
                break;
            }
        }
        if (returnValue)
        {
            for (int i = 0, imax = countOfTiles; i < imax; i++)
            {
                description[i * SIZE_OF_DESCRIPTION_ELEMENT + 1]--;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Down stops once any tile has y = 24.
    /// </summary>
    public bool moveLayoutDown()
    {
        bool returnValue = true;
        for (int i = 0, imax = countOfTiles; i < imax; i++)
        {
            if (description[i * SIZE_OF_DESCRIPTION_ELEMENT + 1] >= 24)
            {
                returnValue = false;
                break;
            }
        }
        if (returnValue)
        {
            for (int i = 0, imax = countOfTiles; i < imax; i++)
            {
                description[i * SIZE_OF_DESCRIPTION_ELEMENT + 1]++;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Left stops once any tile has x = 0.
    /// </summary>
    public bool moveLayoutLeft()
    {
        bool returnValue = true;
        for (int i = 0, imax = countOfTiles; i < imax; i++)
        {
            if (description[i * SIZE_OF_DESCRIPTION_ELEMENT] <= 0)
            {
                returnValue = false;
                break;
            }
        }
        if (returnValue)
        {
            for (int i = 0, imax = countOfTiles; i < imax; i++)
            {
                description[i * SIZE_OF_DESCRIPTION_ELEMENT]--;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Right stops at x = 48, the last x whose footprint fits in 50 columns.
    /// </summary>
    public bool moveLayoutRight()
    {
        bool returnValue = true;
        for (int i = 0, imax = countOfTiles; i < imax; i++)
        {
            if (description[i * SIZE_OF_DESCRIPTION_ELEMENT] >= 48)
            {
                returnValue = false;
                break;
            }
        }
        if (returnValue)
        {
            for (int i = 0, imax = countOfTiles; i < imax; i++)
            {
                description[i * SIZE_OF_DESCRIPTION_ELEMENT]++;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Reads a number of up to three digits at globalIndex, allowing one leading non-digit such as
    /// 'c', 'i' or ','. With a digit first, it skips the separator after the number; with a prefix,
    /// it stops on the next separator for the next call to take as its prefix. On c2i5,3,0 the
    /// calls return 2, 5, 3 and 0, leaving the cursor at 2, 4, 6 and 8. A '-' counts as a prefix,
    /// so signs are lost. If neither of the first two characters is a digit, it returns 0 without
    /// moving.
    /// </summary>
    private int getNextIntInString(String p_s)
    {
        int returnValue = 0;
        // 48 is the character code of '0'; nine_char is the digit value 9, not a character code.
        int zero_char = 48;
        int nine_char = 9;
        int a = 0;
        int b = 0;
        int c = 0;
        int lenght = p_s.Length - globalIndex;
        int number1 = 0;
        int number2 = 0;
        int number3 = 0;
        int number4 = 0;

        number1 = p_s[globalIndex] - zero_char;
        // Past the end of the string, 10 marks 'not a digit'.
        number2 = lenght > 1 ? p_s[globalIndex + 1] - zero_char : 10;
        number3 = lenght > 2 ? p_s[globalIndex + 2] - zero_char : 10;
        if (number1 >= 0 && number1 <= nine_char)
        {
            if (number2 >= 0 && number2 <= nine_char)
            {
                if (number3 >= 0 && number3 <= nine_char)
                { // 111
                    a = number1;
                    b = number2;
                    c = number3;
                    globalIndex += 4;
                }
                else
                { //11X
                    b = number1;
                    c = number2;
                    globalIndex += 3;
                }
            }
            else
            { //1XX
                c = number1;
                globalIndex += 2;
            }
        } 
        else
        {
            if (number2 >= 0 && number2 <= nine_char)
            {
                if (number3 >= 0 && number3 <= nine_char)
                {
                    number4 = lenght > 3 ? p_s[globalIndex + 3] - zero_char : 10;
                    if (number4 >= 0 && number4 <= nine_char)
                    { //X111
                        a = number2;
                        b = number3;
                        c = number4;
                        globalIndex += 4;
                    }
                    else
                    { //X11X
                        b = number2;
                        c = number3;
                        globalIndex += 3;
                    }
                }
                else
                { //X1X
                    c = number2;
                    globalIndex += 2;
                }
            }
        }
        returnValue = (a * 100 + b * 10 + c);
        return returnValue;
    }

    /// <summary>
    /// p_0 and p_1 are array offsets of triples; the order is by z, then x, then y, all ascending.
    /// </summary>
    private bool isLessThan(int p_0, int p_1)
    {
        sbyte z0 = description[p_0 + 2];
        sbyte z1 = description[p_1 + 2];
        if (z0 == z1)
        {
            sbyte x0 = description[p_0 + 0];
            sbyte x1 = description[p_1 + 0];
            if (x0 == x1)
            {
                sbyte y0 = description[p_0 + 1];
                sbyte y1 = description[p_1 + 1];
                if (y0 < y1)
                {
                    return true;
                }
            }
            else if (x0 < x1)
            {
                return true;
            }
        }
        else if (z0 < z1)
        {
            return true;
        }
        return false;
    }

    private void swapPositions(int p_0, int p_1)
    {
        sbyte x0 = description[p_0];
        sbyte x1 = description[p_1];
        sbyte y0 = description[p_0 + 1];
        sbyte y1 = description[p_1 + 1];
        sbyte z0 = description[p_0 + 2];
        sbyte z1 = description[p_1 + 2];
        description[p_0] = x1;
        description[p_0 + 1] = y1;
        description[p_0 + 2] = z1;
        description[p_1] = x0;
        description[p_1 + 1] = y0;
        description[p_1 + 2] = z0;
    }

    /// <summary>
    /// Selection sort with isLessThan, so loaded tiles run from the lowest level up, then by x and
    /// y within a level. computeCRC and saved strings depend on this order.
    /// </summary>
    private void orderTiles()
    {
        for (int i = 0, imax = getCountOfTiles() - 1; i < imax; i++)
        {
            //looking for smallest value
            int lastMinIndex = i * SIZE_OF_DESCRIPTION_ELEMENT;
            int minIndex = lastMinIndex;
            for (int j = i + 1, jmax = getCountOfTiles(); j < jmax; j++)
            {
                int index = j * SIZE_OF_DESCRIPTION_ELEMENT;
                if (isLessThan(index, minIndex))
                {
                    minIndex = index;
                }
            }
            if (lastMinIndex != minIndex)
            {
                swapPositions(lastMinIndex, minIndex);
            }
        }
    }

    public BoardLayoutType getBoardLayoutType()
    {
        return layoutType;
    }

    public void setBoardLayoutType(BoardLayoutType layoutType)
    {
        this.layoutType = layoutType;
    }

    public bool isLayoutEmpty()
    {
        return getCountOfTiles() == 0;
    }

    /// <summary>
    /// Full when the count reaches the preset's capacity; addTile checks this first.
    /// </summary>
    public bool isLayoutFull()
    {
        return getCountOfTiles() >= getBoardLayoutType().getCountOfTiles();
    }

    /// <summary>
    /// Exact match of the tile count against BoardLayoutType.values, otherwise UNDEFINED.
    /// </summary>
    private void updateLayoutTypeFromCountOfTiles()
    {
        bool founded = false;
        BoardLayoutType[] boardLayoutTypes = BoardLayoutType.values;
        for (int i = 0, imax = boardLayoutTypes.Length; i < imax; i++)
        {
            BoardLayoutType type = boardLayoutTypes[i];
            if (type.getCountOfTiles() == getCountOfTiles())
            {
                layoutType = type;
                founded = true;
                break;
            }
        }
        if (!founded)
        {
            layoutType = BoardLayoutType.LAYOUT_TYPE_UNDEFINED;
        }
    }

    /// <summary>
    /// Parses a fixed sample description and logs start and end; the returned flag and the layout
    /// are discarded.
    /// </summary>
    public static void main(string[] args)
    {
        Debug.Log("MahjongLayout.main() -- start");
        MahjongLayout mahjongLayout = new MahjongLayout();
        mahjongLayout.loadFromStringDescription("c4i34,5,36i1,119,28i129,0,0i9,119,09");
        Debug.Log("MahjongLayout.main()-- finished");
    }

    public String getName()
    {
        return name;
    }

    public void setName(String name)
    {
        this.name = name;
    }

    //**************************************************************************
    // IMemento member(s)
    //**************************************************************************

    public IMemento createMementoFromCurrentState()
    {
        // The snapshot gets its own clone of the array, so later edits here don't reach it; a null
        // array stays null.
        MahjongLayout memento = new MahjongLayout();
        memento.name = name;
        if (description != null)
        {
            memento.description = (description.Clone() as sbyte[]);
        }
        memento.countOfRows = countOfRows;
        memento.countOfCols = countOfCols;
        memento.countOfDepths = countOfDepths;
        memento.countOfTiles = countOfTiles;
        memento.layoutType = layoutType;
        return memento;
    }

    public bool restoreFromMemento(IMemento memento)
    {
        bool returnValue = false;
        if (memento is MahjongLayout)
        {
            // Fields are taken over directly. The array reference is shared with the memento
            // object, not copied, so in-place edits after restoring also show in that object.
            // Anything that isn't a MahjongLayout returns false and leaves the state alone.
            MahjongLayout p_board = (MahjongLayout)memento;
            name = p_board.name;
            description = p_board.description;
            countOfRows = p_board.countOfRows;
            countOfCols = p_board.countOfCols;
            countOfDepths = p_board.countOfDepths;
            countOfTiles = p_board.countOfTiles;
            layoutType = p_board.layoutType;
            returnValue = true;
        }
        return returnValue;
    }
}
