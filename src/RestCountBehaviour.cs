/*
 * Shows a fading overlay over a partially selected tile, using a pool of ten rendering components
 * that are built on the initialization message and textured from the theme. A selection message
 * claims a free component, places it at the tile and marks it pending. The on-update callback then
 * fades it in after a delay and picks its UVs from the resting-tile count. Once the tile is
 * associated, the off-update callback fades it out and hides it.
 */
using UnityEngine;

public class RestCountBehaviour : MonoBehaviour, IRendering, IMessageObserver {

    /// <summary>
    /// The overlay stays hidden until the callback coefficient exceeds START_SHOWING, and reaches
    /// full opacity FADE_DURATION later.
    /// </summary>
    const float START_SHOWING = 1f;
    const float FADE_DURATION = .4f;

    private MahjongRenderingComponent[] dynamicBoards;
    private bool isInitialized;

    /// <summary>
    /// The UV rectangle is U_INC wide and V_INC tall; its corner is (U4, V4) when four matching
    /// tiles rest and (U2, V2) otherwise.
    /// </summary>
    public const float U_INC = .107421875f;
    public const float V_INC = .14648438f;
    private const float U2 = .64453125f;
    private const float U4 = .859375f;
    private const float V2 = .12109375f;
    private const float V4 = .12109375f;

    private Vector3[] arrayVerticesRestCountsStatic = new Vector3[4];
    private Vector3[] arrayNormalsRestCountsStatic = new Vector3[4];
    private Color32[] arrayColorsRestCountsStatic = new Color32[4];
    private int[] arrayTrianglesRestCountsStatic = new int[6];

    void IMessageObserver.OnMessage( IMessage p_msg ) {
        System.Type type = p_msg.GetType( );
        if ( type == typeof( MessageMahjongEventNewTilePartiallySelected ) ) {
            MessageMahjongEventNewTilePartiallySelected l_msg = p_msg as MessageMahjongEventNewTilePartiallySelected;
            OnNewTilePartiallySelected( l_msg.tile );
        }
        else if ( type == typeof( MessageInitializeGameComponents ) ) {
            OnInitializeObjects( );
        }
        else if ( type == typeof( MessageUpdateObjectsUsingTheme ) ) {
            OnAssignThemeToObjects( );
        }
        else if ( type == typeof( MessageDestroyGameObjects ) ) {
            OnDestroyObjects( );
        }
    }

    // Use this for initialization
    void Awake( ) {
        MessageDispatcher.Instance.attachObserver( this, typeof( MessageInitializeGameComponents ) );
        MessageDispatcher.Instance.attachObserver( this, typeof( MessageUpdateObjectsUsingTheme ) );
        MessageDispatcher.Instance.attachObserver( this, typeof( MessageMahjongEventNewTilePartiallySelected ) );
        MessageDispatcher.Instance.attachObserver( this, typeof( MessageDestroyGameObjects ) );
    }

    // Use this for initialization
    void Start( ) {

    }

    // Update is called once per frame
    void Update( ) {
        // This stays null until the first initialization message, so nothing runs before the pool
        // exists; the bound of ten matches the pool size.
        if ( dynamicBoards != null ) {
            MahjongManager l_mahjongManager = MahjongManager.Instance;
            for ( int i = 0; i < 10; i++ ) {
                dynamicBoards[i].updateCurrentState( l_mahjongManager.mahjongGrid );
            }
        }
    }
    public void OnInitializeObjects( ) {
        // The pool is built once after each destroy message; an initialization message without one
        // just hides all ten components, so a new game starts with no overlay showing.
        if ( isInitialized == false ) {

            dynamicBoards = new MahjongRenderingComponent[10];

            for ( int i = 0; i < 10; i++ ) { dynamicBoards[i] = new MahjongRenderingComponent( null, null ); }

            FillStaticArrays( );

            for ( int i = 0; i < 10; i++ ) {

                Material l_material = new Material( Shader.Find( "Mahjong-SingleUV-Bumped" ) );
                l_material.SetColor( "_Color", Color.white );

                l_material.renderQueue = 3028;

                // Hands the shared quad arrays and both fade callbacks to the component, which is
                // hidden right after creation.
                dynamicBoards[i].createGameObject( "dynamic rest count", l_material, gameObject, 2, 2, 4, true, arrayVerticesRestCountsStatic, arrayNormalsRestCountsStatic, arrayColorsRestCountsStatic, null, null, null, arrayTrianglesRestCountsStatic, null, null, null, null, null, null, delegatePartiallySelectedOnUpdate, delegatePartiallySelectedOffUpdate, null, null, null, null );

                dynamicBoards[i].gameObject.SetActive( false );
            }
        } else {
            for ( int i = 0; i < 10; i++ ) {
                dynamicBoards[i].gameObject.SetActive( false );
            }
        }
        OnAssignThemeToObjects( );
        isInitialized = true;
    }

    public void OnAssignThemeToObjects( ) {
        Texture l_textureDiffuse = ThemeManager.Instance.GetThemeTexture( ThemeStructure.TILES_DIFFUSE );
        Texture l_textureBump = ThemeManager.Instance.GetThemeTexture( ThemeStructure.TILES_BUMP );
        for ( int i = 0; i < 10; i++ ) {
            dynamicBoards[i].material.SetTexture( "_MainTex", l_textureDiffuse );
            dynamicBoards[i].material.SetTexture( "_BumpMap", l_textureBump );
        }

    }
    private void OnNewTilePartiallySelected( int p_tile ) {

        MahjongManager l_mahjongManager = MahjongManager.Instance;
        MahjongGrid l_mahjongGrid = l_mahjongManager.mahjongGrid;

        MahjongRenderingComponent l_staticBoard = null;
        bool l_exists = false;

        // A component already tied to this tile that is pending or visible means an overlay is
        // under way, so a repeated selection of the same tile adds nothing.
        for ( int i = 0; i < 10; i++ ) {
            MahjongRenderingComponent l_board = dynamicBoards[i];
            if ( l_board.tile1 == p_tile ) {
                if ( l_board.isReadyToBeActivated == true || l_board.gameObject.activeSelf ) {
                    // Already exists
                    l_exists = true;
                    break;
                }
            }
        }
        if ( l_exists == false ) {
            // The first component that is neither pending nor visible is claimed; with all ten
            // busy, the selection gets only a log line.
            for ( int i = 0; i < 10; i++ ) {
                MahjongRenderingComponent l_board = dynamicBoards[i];
                if ( l_board.isReadyToBeActivated == false && l_board.gameObject.activeSelf == false ) {
                    l_staticBoard = l_board;
                    break;
                }
            }

            if ( l_staticBoard == null ) {
                Debug.Log( "No room into rest counts dynamic containers" );
            } else {
                l_staticBoard.resetState( );

                l_staticBoard.tile1 = p_tile;
                l_staticBoard.tile2 = p_tile;
                l_staticBoard.timeOfCreation = MahjongManager.Instance.GetCurrentTime( );
                l_staticBoard.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED;

                float l_xInc = l_mahjongManager.l_xInc;
                float l_yInc = l_mahjongManager.l_yInc;
                float l_zInc = l_mahjongManager.l_zInc;
                float l_xStart = l_mahjongManager.l_xStart;
                float l_yStart = l_mahjongManager.l_yStart;
                float l_zStart = l_mahjongManager.l_zStart;
                // The position is the start plus the step times the tile's grid coordinate, e.g.
                // xStart 0, xInc 2 and grid x 3 give x = 6.
                float l_x = l_xStart + l_xInc * l_mahjongGrid.getXOfTileAt( p_tile );
                float l_y = l_yStart + l_yInc * l_mahjongGrid.getYOfTileAt( p_tile );
                float l_z = l_zStart + l_zInc * l_mahjongGrid.getZOfTileAt( p_tile );

                // The dummy callback leaves UVs untouched here; the on-update callback writes them
                // when the overlay appears, reading the resting count at that moment.
                l_staticBoard.addInstanceWithoutUpdatingMesh( l_mahjongGrid, p_tile, 0, new Vector3( l_x, l_y, l_z ), dummy );

                l_staticBoard.updateMesh( MahjongRenderingComponent.UpdateMesh.FULL );

                l_staticBoard.userFloat1 = l_x;
                l_staticBoard.userFloat2 = l_y;
                l_staticBoard.userFloat3 = l_z;

                // The component is left inactive but flagged pending, so only the on-update
                // callback makes it visible.
                l_staticBoard.gameObject.SetActive( false );
                l_staticBoard.isReadyToBeActivated = true;
                l_staticBoard.isManageActiveToFalse = true;
            }
        }
    }
    public void OnDestroyObjects( ) {
        if ( dynamicBoards != null ) {
            for ( int i = 0, l_count = dynamicBoards.Length; i < l_count; i++ ) {
                dynamicBoards[i].freeMemory( );
            }
            dynamicBoards = null;
        }
        isInitialized = false;
    }

    void FillStaticArrays( ) {
        for ( int i = 0; i < 4; i++ ) {
            arrayNormalsRestCountsStatic[i].Set( 0, 0, -1 );
        }

        Color32 l_color = new Color32( 255, 255, 255, 255 );
        for ( int i = 0; i < 4; i++ ) {
            arrayColorsRestCountsStatic[i] = l_color;
        }

        // The quad extends 0.6 of the tile spacing each side of its centre at z -2; with a spacing
        // of 1 it spans -0.6 to 0.6.
        float l_xInc = MahjongManager.Instance.l_xInc * .6f;
        float l_yInc = MahjongManager.Instance.l_yInc * .6f;

        arrayVerticesRestCountsStatic[0].Set( -l_xInc, +l_yInc, -2 );
        arrayVerticesRestCountsStatic[1].Set( +l_xInc, +l_yInc, -2 );
        arrayVerticesRestCountsStatic[2].Set( -l_xInc, -l_yInc, -2 );
        arrayVerticesRestCountsStatic[3].Set( +l_xInc, -l_yInc, -2 );

        // Triangles 0-2-1 and 1-2-3 follow the vertex order top-left, top-right, bottom-left,
        // bottom-right, which the UV writer also follows.
        arrayTrianglesRestCountsStatic[0] = 0; arrayTrianglesRestCountsStatic[1] = 2; arrayTrianglesRestCountsStatic[2] = 1;
        arrayTrianglesRestCountsStatic[3] = 1; arrayTrianglesRestCountsStatic[4] = 2; arrayTrianglesRestCountsStatic[5] = 3;
    }

    private static void delegatePartiallySelectedOnUpdate( float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid ) {
        float l_alpha = 0;
        // Alpha ramps linearly past START_SHOWING: a coefficient of 1.2 gives 0.5, and 1.4 or more
        // gives 1.
        if ( p_coef > START_SHOWING ) {
            l_alpha = Mathf.Min( 1, ( p_coef - START_SHOWING ) / FADE_DURATION );
            p_material.SetColor( "_Color", new Color( 1, 1, 1, l_alpha ) );
            // On the first frame past the threshold, the pending component gets UVs, a rebuilt
            // mesh and zero alpha and becomes visible; clearing the flag makes this run once.
            if ( p_currentBoard.isReadyToBeActivated ) {
                updateBoardRenderingComponentsUVs( p_mahjongGrid, p_currentBoard.tile1, 0, p_currentBoard.diffuse, p_currentBoard.bump, p_currentBoard.tangents );
                p_currentBoard.updateMesh( MahjongRenderingComponent.UpdateMesh.FULL );
                p_currentBoard.material.color = new Color( 1, 1, 1, 0 );
                p_currentBoard.gameObject.SetActive( true );
                p_currentBoard.isReadyToBeActivated = false;
            }
        }
        // Until the tile is associated, the latest coefficient and alpha are kept in userFloat4
        // and userFloat5 as the starting point of the fade-out.
        if ( p_mahjongGrid.isTileAssociated( p_currentBoard.tile1 ) == false ) {
            p_currentBoard.userFloat4 = p_coef; p_currentBoard.userFloat5 = l_alpha;
        } else {
            delegatePartiallySelectedOffUpdate( p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid );
        }
    }
    private static void delegatePartiallySelectedOffUpdate( float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid ) {

        // The distance of the coefficient from 0.5 is scaled by FADE_DURATION and scales down the
        // stored alpha: with a stored alpha of 1, a coefficient of 0.7 gives 0.5.
        float l_coef = Mathf.Abs( p_coef - .5f ) / FADE_DURATION;
        float l_alpha = Mathf.Min( 1, Mathf.Max( 0, p_currentBoard.userFloat5 * ( 1 - l_coef ) ) );
        p_material.SetColor( "_Color", new Color( 1, 1, 1, l_alpha ) );

        // The component is hidden and its stored values are cleared when the overlay never passed
        // the threshold (stored coefficient under 1), or once the scaled distance reaches 1 (alpha
        // 0), e.g. at a coefficient of 0.9.
        if ( p_currentBoard.userFloat4 < 1 || l_coef >= 1 ) {
            p_currentBoard.isReadyToBeActivated = false; p_currentBoard.gameObject.SetActive( false );
            p_currentBoard.userFloat4 = 0; p_currentBoard.userFloat5 = 0;
        }
    }

    private static void updateBoardRenderingComponentsUVs( MahjongGrid p_mahjongGrid, int p_tileIndex, int p_instanceIndex, Vector2[] p_diffuse, Vector2[] p_bump, Vector4[] p_tangent ) {

        // Four consecutive entries from p_instanceIndex get the rectangle corners in vertex order,
        // each with tangent (1,0,0,0), so the arrays need p_instanceIndex + 4 entries.
        int l_restingTiles = p_mahjongGrid.commandGetCountOfRestingTiles( p_tileIndex );
        float l_u = ( l_restingTiles == 4 ) ? U4 : U2;
        float l_v = ( l_restingTiles == 4 ) ? V4 : V2;
        p_diffuse[p_instanceIndex].Set( l_u, l_v );
        p_bump[p_instanceIndex].Set( l_u, l_v );
        p_tangent[p_instanceIndex++].Set( 1, 0, 0, 0 );
        p_diffuse[p_instanceIndex].Set( l_u + U_INC, l_v );
        p_bump[p_instanceIndex].Set( l_u + U_INC, l_v );
        p_tangent[p_instanceIndex++].Set( 1, 0, 0, 0 );
        p_diffuse[p_instanceIndex].Set( l_u, l_v + V_INC );
        p_bump[p_instanceIndex].Set( l_u, l_v + V_INC );
        p_tangent[p_instanceIndex++].Set( 1, 0, 0, 0 );
        p_diffuse[p_instanceIndex].Set( l_u + U_INC, l_v + V_INC );
        p_bump[p_instanceIndex].Set( l_u + U_INC, l_v + V_INC );
        p_tangent[p_instanceIndex++].Set( 1, 0, 0, 0 );

    }

    static void dummy( MahjongGrid p_mahjongGrid, int p_tileIndex, int p_instanceIndex, Vector2[] p_diffuse, Vector2[] p_bump, Vector4[] p_tangent) {
    }
}
