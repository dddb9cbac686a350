/*
 * Keeps a fixed pool of ten animated quads that highlight Mahjong tiles on selection, association
 * and undo. Messages from MessageDispatcher drive everything: the initialize message builds the
 * pool once and applies the theme textures, and the Mahjong event messages go through
 * OnMahjongEvent. That method places a free quad over a tile's grid position, or retires quads on
 * undo. Each frame Update hands every active quad the grid through updateCurrentState. The static
 * delegates passed to createGameObject then animate colour, size and rotation. The source quad and
 * the newly placed target quad of an association share state through the userFloat fields.
 */
using System;
using UnityEngine;

public class TargetsBehaviour : MonoBehaviour, IRendering, IMessageObserver
{
    // Constants
    private const float UV_INC = 0.125f;
    /// <summary>
    /// The quad samples one 0.125 by 0.125 atlas cell whose corner is at U 0.5, V 0; associations
    /// later shift it right by 0.25.
    /// </summary>
    private const float U_START = 0.5f;
    private const float V_START = 0f;
    /// <summary>
    /// Multiplies the grid's Y step to get the quad's half-extent, so each side is 3.6 times
    /// l_yInc.
    /// </summary>
    private const float SCALE_XY = 1.8f;

    // Fields
    private        MahjongRenderingComponent[]   dynamicBoards;
    /// <summary>
    /// Set by the first OnInitializeObjects and cleared by OnDestroyObjects, so that only the first
    /// call after a destroy rebuilds the pool.
    /// </summary>
    private        bool                          isInitialized;
    /// <summary>
    /// Template geometry for the four-vertex, two-triangle quad, filled once by FillStaticArrays
    /// before any board is created.
    /// </summary>
    private        Vector3[]                     arrayVerticesTargetsStatic      = new Vector3[4];
    private        Vector3[]                     arrayNormalsTargetsStatic       = new Vector3[4];
    private        Color32[]                     arrayColorsTargetsStatic        = new Color32[4];
    private        int[]                         arrayTrianglesTargetStatic      = new int[6];

    // #############################
    //  MehodS
    // #############################
  
    /**
     * Signs of live.
     * 
     * @param	p_msg	    Triggered message
     */
    void IMessageObserver.OnMessage(IMessage p_msg)
    {
        // Dispatch compares exact runtime types, so a subclass of a handled message matches none
        // of these branches.
        Type type = p_msg.GetType();

        if( type == typeof(MessageMahjongEventNewAssociation) )
        {
            MessageMahjongEventNewAssociation message = p_msg as MessageMahjongEventNewAssociation;
            // An association counts as both associated and fully selected, so OnMahjongEvent both
            // searches for a source quad and claims a free one.
            OnMahjongEvent(true,
                           true,
                           false,
                           message.tile1,
                           message.tile2);
        }
        else if (type == typeof(MessageMahjongEventNewTileFullySelected))
        {
            MessageMahjongEventNewTileFullySelected message = p_msg as MessageMahjongEventNewTileFullySelected;
            // A single selection has one tile, so it is passed as both tiles and only p_tile1 is
            // used as the target.
            OnMahjongEvent(false,
                           true,
                           false,
                           message.tile,
                           message.tile);
        }
        else if (type == typeof(MessageMahjongEventNewUndo))
        {
            MessageMahjongEventNewUndo message = p_msg as MessageMahjongEventNewUndo;
            OnMahjongEvent(false,
                           false,
                           true,
                           message.tile1,
                           message.tile2);
        }
        else 
        if( type == typeof(MessageInitializeGameComponents) )
        {
            OnInitializeObjects();
        }
        else 
        if( type == typeof(MessageUpdateObjectsUsingTheme) )
        {
            OnAssignThemeToObjects();
        }
        else 
        if( type == typeof(MessageDestroyGameObjects) )
        {
            OnDestroyObjects();
        }
    }
    
    /**
     * Called by Unity (pre Start).
     */
    void Awake()
    {
        // register events
        MessageDispatcher d = MessageDispatcher.Instance;
        // Subscribes to exactly the six message types that OnMessage handles.
        d.attachObserver( this, typeof(MessageUpdateObjectsUsingTheme) );
        d.attachObserver( this, typeof(MessageInitializeGameComponents) );
        d.attachObserver( this, typeof(MessageMahjongEventNewAssociation) );
        d.attachObserver( this, typeof(MessageMahjongEventNewUndo) );
        d.attachObserver( this, typeof(MessageMahjongEventNewTileFullySelected) );
        d.attachObserver( this, typeof(MessageDestroyGameObjects) );
    }

    /**
     * Called by Unity (post Awake).
     */
    void Start()
    {
    }

    /**
     * Called by Unity (per frame).
     */
    void Update()
    {
        // dynamicBoards is null before the first initialize message and after OnDestroyObjects, so
        // frames in those periods do nothing.
        if( dynamicBoards != null )
        {
            MahjongManager mm = MahjongManager.Instance;
                
            // The bound is the pool size of 10 fixed in OnInitializeObjects; inactive quads are
            // skipped, so only placed highlights animate.
            for( int i = 0 ; i < 10 ; ++i )
            {
                if( dynamicBoards[i].gameObject.activeSelf == true )
                {
                    dynamicBoards[i].updateCurrentState( mm.mahjongGrid );
                }
            }
        }
    }

    // ==========================================================
    // GAME OBJECT - EVENTS
    // ==========================================================


    public void OnInitializeObjects()
    {
        if( isInitialized == false )
        {
            dynamicBoards = new MahjongRenderingComponent[10];
            
            // The components are built with null arguments here and get their mesh and GameObject
            // from createGameObject below.
            for( int i = 0, len = 10 ; i < len ; ++i )
            {
                dynamicBoards[i] = new MahjongRenderingComponent(null,
                                                                 null);
            }

            // Must run before createGameObject, which receives these arrays as the quad's
            // vertices, normals, colours and triangles.
            FillStaticArrays();

            for( int i = 0 ; i < 10 ; ++ i )
            {
                // Each quad gets its own material so that the delegates can set a per-quad _Color;
                // queue 3030 draws after Unity's default transparent queue of 3000.
                Material material = new Material( Shader.Find("Mahjong-Targets-Bumped") );
                material.SetColor("_Color", Color.white);
                material.renderQueue = 3030;


                dynamicBoards[i].createGameObject(
                     "dynamic targets"
                    ,material
                    ,base.gameObject
                    ,2
                    ,2
                    ,4
                    ,true
                    ,arrayVerticesTargetsStatic
                    ,arrayNormalsTargetsStatic
                    ,arrayColorsTargetsStatic
                    ,null 
                    ,null
                    ,null
                    ,arrayTrianglesTargetStatic 
                    ,null
                    ,null
                    ,delegateAssociationOnUpdate
                    ,null
                    ,delegateFullySelectedOnUpdate
                    ,delegateFullySelectedOffUpdate
                    ,null
                    ,null
                    ,null
                    ,null
                    ,null
                    ,null
                    );
                
                // Every pool slot starts inactive, and OnMahjongEvent treats an inactive slot as
                // free.
                dynamicBoards[i].gameObject.SetActive(false);
            }

            isInitialized = true;
        }
        else
        {
            // On later initializations the existing pool is reused and only freed up by
            // deactivating every quad.
            for( int i = 0, len = 10 ; i < len ; ++i )
            {
                dynamicBoards[i].gameObject.SetActive(false);
            }
        }

        // Theme textures are reapplied on every initialization, not only on the first.
        OnAssignThemeToObjects();
    }


    /// <summary>
    /// Requires the pool to exist; dynamicBoards is null before OnInitializeObjects and after
    /// OnDestroyObjects.
    /// </summary>
    public void OnAssignThemeToObjects()
    {
        Texture tilesDiffuse = ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_DIFFUSE);
        Texture tilesBump    = ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_BUMP);

        for( int i = 0, len = 10 ; i < len ; ++i )
        {
            // Diffuse and bump come from the theme's tile atlas, which the UV callback indexes
            // into.
            dynamicBoards[i].material.SetTexture("_MainTex", tilesDiffuse);
            dynamicBoards[i].material.SetTexture("_BumpMap", tilesBump);
        }
    }


    /**
     * 
     * @param   p_isAssociated
     * @return  {void}
     */
    private void OnMahjongEvent(bool p_isAssociated,
                                bool p_isTileFullySelected,
                                bool p_isUndo,
                                int p_tile1,
                                int p_tile2)
    {
        MahjongManager mm   = MahjongManager.Instance;
        MahjongGrid grid    = mm.mahjongGrid;

        // Undo retires every quad whose tile matches either undone tile, which can be more than
        // one quad.
        if( p_isUndo == true )
        {
            for( int i = 0 ; i < 10 ; i++  )
            {
                MahjongRenderingComponent target = dynamicBoards[i];

                if( target.tile1 == p_tile1 || target.tile1 == p_tile2 )
                {
                    target.resetState();
                    target.gameObject.SetActive(false);
                }
            }
        }
        else
        if( (p_isAssociated || p_isTileFullySelected) == true  )
        {
            MahjongRenderingComponent source  = null;
            MahjongRenderingComponent target  = null;
            int sourceTile = -1;
            int targetTile = -1;

            // The source is the first quad already showing one of the two associated tiles; the
            // other tile becomes the target.
            if( p_isAssociated == true )
            {
                // search for source
                for( int i = 0 ; i < 10 ; i++  )
                {
                    MahjongRenderingComponent t = dynamicBoards[i];
                    if( t.tile1 == p_tile1 || t.tile1 == p_tile2 )
                    {
                        source  = t;
                        // Example: with tiles 7 and 12 and a quad on tile 12, sourceTile is 12 and
                        // targetTile is 7.
                        if( t.tile1 == p_tile1 )
                        {
                            sourceTile = p_tile1;
                            targetTile = p_tile2;
                        }
                        else
                        {
                            sourceTile = p_tile2;
                            targetTile = p_tile1;
                        }
                        break;
                    }
                }
            }

            // search for target
            if( p_isTileFullySelected == true )
            {
                // The first inactive slot is claimed. When no source was found, or for a plain
                // selection, the target falls back to p_tile1.
                for( int i = 0 ; i < 10 ; i++  )
                {
                    MahjongRenderingComponent t = dynamicBoards[i];
                    if( t.gameObject.activeSelf == false )
                    {
                        target      = t;
                        if( targetTile == -1 )
                        {
                            targetTile  = p_tile1;
                        }
                        break;
                    }
                }
            }
			

            // reset source state
            if(target == null) // <===== IF NO FREE SLOTS
            {
                // With all ten slots in use nothing new is placed, and the matched source quad is
                // hidden as well.
                Debug.LogWarning("No room into Targets dynamic containers");
                    
                if(source != null)
                {
                    source.gameObject.SetActive(false);
                }
            }
            else
            {
                if( source != null )
                {
                    source.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION;
                    // The source's animation angle is offset by the grid's fully-selected time for
                    // its tile; delegateAssociationOnUpdate adds userFloat5 to p_coef.
                    source.userFloat5 = grid.getFullySelectedTimeOfTile(sourceTile);
                }

                // Clears any earlier state before the quad is reused for targetTile.
                target.resetState();
                target.tile1                        = targetTile;
                target.tile2                        = targetTile;
                target.timeOfCreation               = MahjongManager.Instance.GetCurrentTime();
                target.eventConcerned               = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION;
                var l_xInc   = MahjongManager.Instance.l_xInc;
                var l_yInc   = MahjongManager.Instance.l_yInc;
                var l_zInc   = MahjongManager.Instance.l_zInc;
                var l_xStart = MahjongManager.Instance.l_xStart;
                var l_yStart = MahjongManager.Instance.l_yStart;
                var l_zStart = MahjongManager.Instance.l_zStart;
                // World position is start plus step times the tile's grid coordinate on each axis,
                // using MahjongManager's layout values.
                var x = l_xStart + l_xInc * grid.getXOfTileAt(targetTile);
                var y = l_yStart + l_yInc * grid.getYOfTileAt(targetTile);
                var z = l_zStart + l_zInc * grid.getZOfTileAt(targetTile);
                // The UV callback writes the quad's atlas coordinates starting at instance index
                // 0.
                target.addInstanceWithoutUpdatingMesh(
                     grid
                    ,targetTile
                    ,0
                    ,new Vector3(x, y, z)
                    ,updateBoardRenderingComponentsUVs
                    );
                // Alpha starts at 0, so the quad is invisible until an update delegate sets
                // _Color.
                target.material.color = new Color(1f, 1f, 1f, 0f);
                target.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
                target.gameObject.SetActive(true);

                // A quad paired with a source is marked as the second half of an association;
                // otherwise it is a plain selection.
                target.eventConcerned = (source != null) 
                                      ? MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION_2
                                      : MahjongGrid.BoardEvent.BOARD_EVENT_NEW_SELECTION;

                // userFloat1 to userFloat4 give fillVertices its centre and half-extent each
                // frame. z sits 0.5 in front of the tile, matching the static template's -0.5.
                target.userFloat1 = x;
                target.userFloat2 = y;
                target.userFloat3 = z - 0.5f;
                target.userFloat4 = l_yInc * SCALE_XY;
                target.userFloat5 = 0f;

                // Both quads of an association move their atlas cell from U 0.5 to U 0.75 and
                // re-upload only the diffuse UVs.
                if( source != null )
                {
                    Vector2[] d;
                    d = source.diffuse;
                    d[0].x += 0.25f;
                    d[1].x += 0.25f;
                    d[2].x += 0.25f;
                    d[3].x += 0.25f;
                    source.updateMesh(MahjongRenderingComponent.UpdateMesh.DIFFUSE);

                    d = target.diffuse;
                    d[0].x += 0.25f;
                    d[1].x += 0.25f;
                    d[2].x += 0.25f;
                    d[3].x += 0.25f;
                    target.updateMesh(MahjongRenderingComponent.UpdateMesh.DIFFUSE);
                }
            }
        }
    }

    public void OnDestroyObjects()
    {
        // Frees every quad and drops the array, so the next initialize message rebuilds the pool
        // from scratch.
        if(dynamicBoards != null)
        {
            for( int i = 0 , len = dynamicBoards.Length ; i < len ; ++i )
            {
                dynamicBoards[i].freeMemory();
                dynamicBoards[i] = null;
            }
            dynamicBoards = null;
        }
        isInitialized = false;
    }
    
    
    // ==========================================================
    // GAME OBJECT - VERTICIES, UV, COLORS, TRIANGLES
    // ==========================================================

    private void FillStaticArrays()
    {
        for( int j = 0 ; j < 4 ; j++ )
        {
            // All normals face -Z and all colours are opaque white; only vertices and _Color
            // change later.
            arrayNormalsTargetsStatic[j].Set(0f, 0f, -1f);
        }
        Color32 c = new Color32(0xff,0xff,0xff,0xff);
        for( int j = 0 ; j < 4 ; j++ )
        {
            arrayColorsTargetsStatic[j] = c; 
        }
        // The template quad is centred at the origin, unrotated, with the same half-extent that
        // userFloat4 gives later.
        fillVertices(arrayVerticesTargetsStatic, 0, 0, -0.5f, MahjongManager.Instance.l_yInc * SCALE_XY, 0);
        
        // Triangles 0-1-2 and 2-1-3 split the quad along the diagonal from vertex 1 to vertex 2,
        // matching the corner order of fillVertices.
        arrayTrianglesTargetStatic[0] = 0;
        arrayTrianglesTargetStatic[1] = 1;
        arrayTrianglesTargetStatic[2] = 2;
        arrayTrianglesTargetStatic[3] = 2;
        arrayTrianglesTargetStatic[4] = 1;
        arrayTrianglesTargetStatic[5] = 3;
    }

    // ==========================================================
    // GAME OBJECT - DELEGATES
    // ==========================================================
    
    private static void delegateAssociationOnUpdate(
         float p_coef
        ,Material p_material
        ,MahjongRenderingComponent p_parentBoard
        ,MahjongRenderingComponent p_currentBoard
        ,MahjongRenderingComponent p_child
        ,MahjongGrid p_mahjongGrid)
    {
        // The angle drives hue ping-pong, fade-in, growth and rotation together; userFloat5 shifts
        // it for a source quad.
        float angle = p_coef + p_currentBoard.userFloat5;
        // The fade-out factor stays 1 until p_coef reaches 0.66, then drops linearly to 0 at about
        // 0.827. For p_coef 0.75 it is 1 - 0.09 * 6 = 0.46.
        float coef = Mathf.Max(0, 1f - (Mathf.Max(0.66f, p_coef) - 0.66f) * 6);

        // Alpha reaches full once angle is 1/3, then is scaled down by the fade-out factor; red
        // bounces between 0 and 1 as angle grows.
        float v = Math.Min(1, 3 * angle) * coef;
        float u = Mathf.PingPong(1f * angle, 1f);
        p_material.SetColor("_Color", new Color(u, 1f, 1f,  v));
        // The size reaches full at angle 0.25 and shrinks with the fade-out, while the quad turns
        // 0.33 radians per unit of angle.
        fillVertices(
            p_currentBoard.vertices
            ,p_currentBoard.userFloat1
            ,p_currentBoard.userFloat2
            ,p_currentBoard.userFloat3
            ,p_currentBoard.userFloat4 * Math.Min(1, 4 * angle) * coef 
            ,angle * 0.33f
            );
        p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
    }
    
    private static void delegateFullySelectedOnUpdate(
         float p_coef
        ,Material p_material
        ,MahjongRenderingComponent p_parentBoard
        ,MahjongRenderingComponent p_currentBoard
        ,MahjongRenderingComponent p_child
        ,MahjongGrid p_mahjongGrid)    
    {
        float angle = p_coef + p_currentBoard.userFloat5;
        // Stores the last angle and p_coef; delegateFullySelectedOffUpdate reads these two fields
        // to continue from the same pose.
        p_currentBoard.userFloat6 = angle;
        p_currentBoard.userFloat7 = p_coef;

        // Alpha is clamped to 0..1; it rises with angle and has no fade-out term here.
        float v = Math.Max(0f, Math.Min(1, 3 * angle));
        float u = Mathf.PingPong(1f * angle, 1f);
        p_material.SetColor("_Color", new Color(u, 1f, 1f,  v));
        fillVertices(
            p_currentBoard.vertices
            ,p_currentBoard.userFloat1
            ,p_currentBoard.userFloat2
            ,p_currentBoard.userFloat3
            ,p_currentBoard.userFloat4 * Math.Min(1, 4 * angle) 
            ,angle * 0.33f
            );
        p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
    }
    

    private static void delegateFullySelectedOffUpdate(
         float p_coef
        ,Material p_material
        ,MahjongRenderingComponent p_parentBoard
        ,MahjongRenderingComponent p_currentBoard
        ,MahjongRenderingComponent p_child
        ,MahjongGrid p_mahjongGrid)
    {
        // Uses the stored p_coef, capped at 0.75, as the span over which alpha is scaled; the
        // 0.0001 floor below avoids dividing by zero when it is 0.
        float max   = Mathf.Min(.75f, p_currentBoard.userFloat7);
        float angle = p_currentBoard.userFloat6;

        // value equals p_coef / max - 1. It is -1 at p_coef 0 and 0 at p_coef = max, and it is
        // added to the stored alpha.
        float value = -(max - p_coef) / Mathf.Max(0.0001f, max);

        // Example: stored angle 0.5 and max 0.5 with p_coef 0.25 give value -0.5 and alpha 1 - 0.5
        // = 0.5; angle, and so rotation and size, stay frozen.
        float v = Mathf.Max(0, Mathf.Min(1f, Mathf.Min(1f, 3 * angle) + value));
        float u = Mathf.PingPong(1f * angle, 1f);
        p_material.SetColor("_Color", new Color(u, 1f, 1f,  v));
        fillVertices(
             p_currentBoard.vertices
            ,p_currentBoard.userFloat1
            ,p_currentBoard.userFloat2
            ,p_currentBoard.userFloat3
            ,p_currentBoard.userFloat4 * Math.Min(1, 4 * angle) 
            ,angle * 0.33f
            );
        p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
    }


    // ==========================================================
    // RENDERING - TARGETS
    // ==========================================================

    
    private static void updateBoardRenderingComponentsUVs(
         MahjongGrid p_mahjongGrid
        ,int p_tileIndex
        ,int p_instanceIndex
        ,Vector2[] p_diffuse
        ,Vector2[] p_bump
        ,Vector4[] p_tangent
        )
    {
        // 0
        p_diffuse[p_instanceIndex].Set(U_START, V_START);
        p_bump   [p_instanceIndex].Set(U_START, V_START);
        // Writes four consecutive entries from p_instanceIndex onward, one per quad corner in the
        // order of fillVertices; each corner gets a tangent of +X.
        p_tangent[p_instanceIndex ++].Set(1f, 0f, 0f, 0f);

        // 1
        p_diffuse[p_instanceIndex].Set(U_START + UV_INC, V_START);
        p_bump   [p_instanceIndex].Set(U_START + UV_INC, V_START);
        p_tangent[p_instanceIndex ++].Set(1f, 0f, 0f, 0f);

        // 2
        p_diffuse[p_instanceIndex].Set(U_START, V_START + UV_INC);
        p_bump   [p_instanceIndex].Set(U_START, V_START + UV_INC);
        p_tangent[p_instanceIndex ++].Set(1f, 0f, 0f, 0f);

        // 3
        p_diffuse[p_instanceIndex].Set(U_START + UV_INC, V_START + UV_INC);
        p_bump   [p_instanceIndex].Set(U_START + UV_INC, V_START + UV_INC);
        p_tangent[p_instanceIndex ++].Set(1f, 0f, 0f, 0f);
    }

    private static float fastSin(float p_angle)
    {
        // A Taylor polynomial x - x^3/6 + x^5/120, close to sine only for small angles.
        float ang2 = p_angle * p_angle;
        float val2 = p_angle * ang2;
        return
            + p_angle
            - 1f/6f  * val2
            + 1f/120f * ang2 * val2
        ;
    }
    
    private static float fastCos(float p_angle)
    {
        // A Taylor polynomial 1 - x^2/2 + x^4/24. For example, fastCos(1) = 0.5417 against cos(1)
        // = 0.5403.
        float ang2 = p_angle * p_angle;
        return
            + 1
            - 1f/2f  * ang2
            + 1f/24f * ang2 * ang2
        ;
    }
 
    
    private static void fillVertices(Vector3[] p_array,
                                     float     p_x,
                                     float     p_y,
                                     float     p_z,
                                     float     p_scaleXY,
                                     float     p_angle)
    {
        // Each corner is the offset (±1, ±1) times p_scaleXY, rotated counter-clockwise by p_angle
        // about (p_x, p_y); p_z is left unchanged.
        float cosAngle   = Mathf.Cos(p_angle);
        float sinAngle   = Mathf.Sin(p_angle);
        float cosAndSize = p_scaleXY * cosAngle;
        float sinAndSize = p_scaleXY * sinAngle;
        // At angle 0 the corners are top-left, top-right, bottom-left and bottom-right, in that
        // order.
        p_array[0].Set(p_x - cosAndSize - sinAndSize, p_y - sinAndSize + cosAndSize, p_z);
        p_array[1].Set(p_x + cosAndSize - sinAndSize, p_y + sinAndSize + cosAndSize, p_z);
        p_array[2].Set(p_x - cosAndSize + sinAndSize, p_y - sinAndSize - cosAndSize, p_z);
        p_array[3].Set(p_x + cosAndSize + sinAndSize, p_y + sinAndSize - cosAndSize, p_z);
    }
}
