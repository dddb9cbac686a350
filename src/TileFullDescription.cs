/*
 * Plain value holder for one tile's state: grid position, the dx/dy/dz and mtx coordinates, tile
 * type and value, and five state flags. Four of the flags have a float time, and there are four
 * shadow masks. Being a struct, it is copied on assignment, so changes to a copy don't reach the
 * stored value.
 */
using UnityEngine;

public struct TileFullDescription
{
    public int x;
    public int y;
    public int z;
    public int dx;
    public int dy;
    public int dz;
    public int tileType;
    public int tileValue;
    public int mtxX;
    public int mtxY;
    public int mtxZ;

    public bool isTileAssociable;
    public bool isTileAssociated;
    public bool isTilePartiallySelected;
    public bool isTileFullySelected;
    public bool isTileAdvice;

    public float tileAssociatedTime;
    public float tilePartiallySelectedTime;
    public float tileFullySelectedTime;
    public float tileAdviceTime;

    public int shadowMask1;
    public int shadowMask2;
    public int shadowMask3;
    public int shadowMask4;


    /// <summary>
    /// Assigns every field straight from its parameter, with no checks or derived values;
    /// isTileAssociable is the only flag without a matching time parameter.
    /// </summary>
    public TileFullDescription(int p_x, int p_y, int p_z, int p_dx, int p_dy, int p_dz, int p_tileType, int p_tileValue, int p_mtxX, int p_mtxY, int p_mtxZ, bool p_isTileAssociable, bool p_isTileAssociated, bool p_isTilePartiallySelected, bool p_isTileFullySelected, bool p_isTileAdvice, float p_tileAssociatedTime, float p_tilePartiallySelectedTime, float p_tileFullySelectedTime, float p_tileAdviceTime)
    {
        this.x = p_x;
        this.y = p_y;
        this.z = p_z;
        this.dx = p_dx;
        this.dy = p_dy;
        this.dz = p_dz;
        this.tileType = p_tileType;
        this.tileValue = p_tileValue;
        this.mtxX = p_mtxX;
        this.mtxY = p_mtxY;
        this.mtxZ = p_mtxZ;
        this.isTileAssociable = p_isTileAssociable;
        this.isTileAssociated = p_isTileAssociated;
        this.isTilePartiallySelected = p_isTilePartiallySelected;
        this.isTileFullySelected = p_isTileFullySelected;
        this.isTileAdvice = p_isTileAdvice;
        this.tileAssociatedTime = p_tileAssociatedTime;
        this.tilePartiallySelectedTime = p_tilePartiallySelectedTime;
        this.tileFullySelectedTime = p_tileFullySelectedTime;
        this.tileAdviceTime = p_tileAdviceTime;
        // The shadow masks have no constructor parameters, so every new description starts with
        // all four at 0.
        this.shadowMask1 = 0;
        this.shadowMask2 = 0;
        this.shadowMask3 = 0;
        this.shadowMask4 = 0;
    }

}
