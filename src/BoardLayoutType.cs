/*
 * Defines named layout presets, each pairing a display name with the number of tiles a layout of
 * that kind may hold. MahjongLayout.isLayoutFull compares its tile count with its preset's count.
 * After loading, MahjongLayout picks the preset by searching values for an exact count match.
 */
using System;
using UnityEngine;

public class BoardLayoutType	
{
    /// <summary>
    /// Fallback when a loaded tile count matches no preset. Its capacity of 144 equals LARGE, so
    /// such a layout still accepts added tiles until it holds 144.
    /// </summary>
    public static readonly BoardLayoutType LAYOUT_TYPE_UNDEFINED = new BoardLayoutType("Undefined", 144);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO2 = new BoardLayoutType("Micro 2", 2);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO4 = new BoardLayoutType("Micro 4", 4);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO6 = new BoardLayoutType("Micro 6", 6);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO8 = new BoardLayoutType("Micro 8", 8);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO10 = new BoardLayoutType("Micro 10", 10);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO12 = new BoardLayoutType("Micro 12", 12);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO14 = new BoardLayoutType("Micro 14", 14);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO16 = new BoardLayoutType("Micro 16", 16);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO18 = new BoardLayoutType("Micro 18", 18);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO20 = new BoardLayoutType("Micro 20", 20);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO22 = new BoardLayoutType("Micro 22", 22);
    public static readonly BoardLayoutType LAYOUT_TYPE_MICRO24 = new BoardLayoutType("Micro 24", 24);
    public static readonly BoardLayoutType LAYOUT_TYPE_MINI = new BoardLayoutType("Mini 36", 36);
    public static readonly BoardLayoutType LAYOUT_TYPE_SMALL = new BoardLayoutType("Small 72", 72);
    public static readonly BoardLayoutType LAYOUT_TYPE_MEDIUM = new BoardLayoutType("Medium 108", 108);
    public static readonly BoardLayoutType LAYOUT_TYPE_LARGE = new BoardLayoutType("Large 144", 144);

    /// <summary>
    /// Ordered by ascending tile count and without UNDEFINED, so an exact-count search stops at the
    /// first match. A count of 144 therefore resolves to LARGE, never to UNDEFINED.
    /// </summary>
    public static readonly BoardLayoutType[] values = new BoardLayoutType[] {
        LAYOUT_TYPE_MICRO2,	
        LAYOUT_TYPE_MICRO4,	
        LAYOUT_TYPE_MICRO6,	
        LAYOUT_TYPE_MICRO8,	
        LAYOUT_TYPE_MICRO10,	
        LAYOUT_TYPE_MICRO12,	
        LAYOUT_TYPE_MICRO14,	
        LAYOUT_TYPE_MICRO16,	
        LAYOUT_TYPE_MICRO18,	
        LAYOUT_TYPE_MICRO20,	
        LAYOUT_TYPE_MICRO22,	
        LAYOUT_TYPE_MICRO24,	
        LAYOUT_TYPE_MINI,	
        LAYOUT_TYPE_SMALL,	
        LAYOUT_TYPE_MEDIUM,	
        LAYOUT_TYPE_LARGE,	
    };

    private string name;
    private int countOfTiles;

    public BoardLayoutType(string p_name, int p_countOfTiles)
    {
        name = p_name;
        countOfTiles = p_countOfTiles;
    }

    public String getName()
    {
        return name;
    }

    public int getCountOfTiles()
    {
        return countOfTiles;
    }

    /// <summary>
    /// A plain method, not an override of object.ToString, so string concatenation and Debug.Log
    /// won't use it; callers must invoke it by name.
    /// </summary>
    public String toString()
    {
        return getName();
    }
}
