/*
 * Draws mahjong tile symbols as textured quad instances held in three kinds of
 * MahjongRenderingComponent. One static board holds a slot for every tile. A pool of two-instance
 * dynamic boards plays association, undo and advice animations. A pool of one-instance combo
 * boards is stacked at the screen's left. Messages from MessageDispatcher drive the work:
 * initialization builds the components, and each game event hides a tile pair in the static board
 * and copies it into a free dynamic board, whose Off delegate restores the static tiles when its
 * animation ends. Update calls updateCurrentState on active boards and compacts the combo list;
 * OnInitializeObjects must run before events, theme changes or Update can use the components.
 */
using UnityEngine;

/// <summary>
/// Receives its work only through IMessageObserver.OnMessage and Unity's Awake and Update; a board
/// whose GameObject is inactive counts as a free slot in both pools.
/// </summary>
public class SymbolsBehaviour : MonoBehaviour, IRendering, IMessageObserver
{
	/// <summary>
	/// Used only by OnMahjongComboEvent, which projects a combo symbol's position through this
	/// camera to keep it near the screen's left edge.
	/// </summary>
	public	Camera						boardCamera;

	/// <summary>
	/// Slot i holds tile index i, so degenerate and restore calls on it take tile indices directly;
	/// it is also the parent board passed to every delegate.
	/// </summary>
	private MahjongRenderingComponent	staticBoard;
	/// <summary>
	/// MAX_TILE_ASOC_ON_SCREEN boards of two instances each, one per animating pair; null before
	/// initialization and after OnDestroyObjects, which Update relies on.
	/// </summary>
	private MahjongRenderingComponent[]	dynamicBoards;
	/// <summary>
	/// Array order is the on-screen stacking order: a board placed at index i gets Y slot i, and
	/// Update swaps entries so active ones come first.
	/// </summary>
	private MahjongRenderingComponent[] dynamicBoardsCombos;
	/// <summary>
	/// Set after the first full build and cleared by OnDestroyObjects, so the next initialization
	/// creates everything again instead of only hiding boards.
	/// </summary>
	private	bool						isInitialized;
	/// <summary>
	/// One quad template (four vertices, two triangles) filled by FillStaticArrays and handed to
	/// every component when its GameObject is created.
	/// </summary>
	Vector3[]							arrayVerticesSymbolsStatic		= new Vector3[4];
	Vector3[]							arrayNormalsSymbolsStatic		= new Vector3[4];
	Color32[]							arrayColorsSymbolsStatic		= new Color32[4];
	int[]								arrayTrianglesSymbolsStatic		= new int[6];
	/// <summary>
	/// Length in seconds of the combo slide; userFloat6 counts elapsed time up to this value.
	/// </summary>
	private	static float				TIME_FOR_COMBO_TRANSITION		= 0.3f;
	// ---
	
	// Interface
	void IMessageObserver.OnMessage(IMessage p_msg) {
		// Matching uses the exact runtime type, so a subclass of a listed message would not be
		// handled.
		System.Type	type = p_msg.GetType();
	
		if( type == typeof(MessageMahjongEventNewAssociation) ) {
			MessageMahjongEventNewAssociation	msg = p_msg as MessageMahjongEventNewAssociation;
			// The three flags are, in order, association, advice and undo; exactly one is set for
			// each message type.
			OnMahjongEvent(true, false, false, msg.tile1, msg.tile2);
		}
		else if( type == typeof(MessageMahjongEventNewUndo) ) {
			MessageMahjongEventNewUndo	msg = p_msg as MessageMahjongEventNewUndo;
			OnMahjongEvent(false, false, true, msg.tile1, msg.tile2);
		}
		else if( type == typeof(MessageShowSpecifiedGameAdvice) ) {
			MessageShowSpecifiedGameAdvice	msg = p_msg as MessageShowSpecifiedGameAdvice;
			OnMahjongEvent(false, true, false, msg.tile1, msg.tile2);
		}
		else if( type == typeof(MessageMahjongGameTilesInsertedIntoComboList) ) {
			MessageMahjongGameTilesInsertedIntoComboList	msg = p_msg as MessageMahjongGameTilesInsertedIntoComboList;
			OnMahjongComboEvent(msg.tile1, msg.tile2);
		}
        else if( type == typeof(MessageInitializeGameComponents) ) {
			OnInitializeObjects();
		} else if (type == typeof(MessageUpdateObjectsUsingTheme)) {
            OnAssignThemeToObjects();
        } else if (type == typeof(MessageDestroyGameObjects)) {
			OnDestroyObjects();
		} else if (type == typeof(MessageMahjongUpdateTilesUV)) {
			OnUpdateUVs();
		} else if( type == typeof(MessageMahjongGameIsBeingShuffled) ) {
			// A shuffle hides every combo board, which returns all of them to the free pool
			// without freeing memory.
			for( int i = 0 ; i < MahjongManager.MAX_TILE_COMBOS ; i++ ) {
				dynamicBoardsCombos[i].gameObject.SetActive(false);
			}
		}
    }
	
	/// <summary>
	/// Registers for the nine message types handled in OnMessage; no detach appears in this class.
	/// </summary>
	void Awake() {
		// ---
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageUpdateObjectsUsingTheme));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageInitializeGameComponents));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewAssociation));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewUndo));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageShowSpecifiedGameAdvice));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongUpdateTilesUV));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameTilesInsertedIntoComboList));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsBeingShuffled));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageDestroyGameObjects));
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Skips all work until OnInitializeObjects has built the pools, and again after
		// OnDestroyObjects has nulled them.
		if( dynamicBoards != null ) {
			MahjongManager			mng	= MahjongManager.Instance;
			int						i;
			
			for( i = 0 ; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN ; i++ ) {
				if( dynamicBoards[i].gameObject.activeSelf ) {
					dynamicBoards[i].updateCurrentState(mng.mahjongGrid);
				}
			}
			
			/* First sort symbols in combo to have right tiles at top of combo list */
			for( int j = 0 ; j < (MahjongManager.MAX_TILE_COMBOS - 1); j++ ) {
				// Bubble pass: an inactive board directly before an active one swaps with it, so
				// active boards move toward index 0 in their original order. Example with [off, A,
				// off, B]: pass one gives [A, off, B, off], pass two gives [A, B, off, off], pass
				// three swaps nothing and exits. At most MAX_TILE_COMBOS - 1 passes run.
				bool	needToContinue	= false;
				
				for( int k = 0 ; k < (MahjongManager.MAX_TILE_COMBOS - 1) ; k++ ) {
					bool	currentSymbolIsActive			= dynamicBoardsCombos[k].gameObject.activeSelf;
					bool	nextSymbolIsActive				= dynamicBoardsCombos[k + 1].gameObject.activeSelf;
					if( !currentSymbolIsActive &&
						nextSymbolIsActive ) {
						// Switch
						MahjongRenderingComponent	temp;
						
						temp							= dynamicBoardsCombos[k];
						dynamicBoardsCombos[k]			= dynamicBoardsCombos[k + 1];
						dynamicBoardsCombos[k + 1]		= temp;
						
						// Reset positions
						dynamicBoardsCombos[k].userFloat4	-= 2.0f * mng.l_yInc;
						// Restarts the slide timer so the move eases over the full
						// TIME_FOR_COMBO_TRANSITION.
						dynamicBoardsCombos[k].userFloat6	= 0.0f; // Reset animation
						needToContinue						= true;
					}
				}
				
				if( !needToContinue )
					break;
			}
			
			/* Update rendering component for symbols in combo list */
			for( int j = 0 ; j < MahjongManager.MAX_TILE_COMBOS ; j++ ) {
				// Runs after the sort so each board is updated at its new slot in the same frame.
				if( dynamicBoardsCombos[j].gameObject.activeSelf ) {
					dynamicBoardsCombos[j].updateCurrentState(mng.mahjongGrid);
				}
			}
		}
	}
	
	/// <summary>
	/// The first call builds all components and materials. Later calls only hide every dynamic and
	/// combo board. Theme textures and static tile instances are refreshed on every call.
	/// </summary>
	public void OnInitializeObjects() {
		MahjongManager			mng			= MahjongManager.Instance;
		MahjongGrid				grid		= mng.mahjongGrid;
		
        if (!isInitialized) {
	 		// Dynamic and combo boards take staticBoard as their parent, and their delegates
	 		// restore tiles into it.
	 		staticBoard				= new MahjongRenderingComponent(null, null);
			dynamicBoards			= new MahjongRenderingComponent[MahjongManager.MAX_TILE_ASOC_ON_SCREEN];
			for( int i = 0 ; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN ; i++ ) {
				dynamicBoards[i]	= new MahjongRenderingComponent(staticBoard, null);
			}
			dynamicBoardsCombos		= new MahjongRenderingComponent[MahjongManager.MAX_TILE_COMBOS];
			for( int i = 0 ; i < MahjongManager.MAX_TILE_COMBOS ; i++ ) {
				dynamicBoardsCombos[i]	= new MahjongRenderingComponent(staticBoard, null);
			}
			
			// ---
			FillStaticArrays();

			// Create the static board and dynamic boards
			Material				materialSymbols			= new Material(Shader.Find("Transparent/Bumped Diffuse"));
			// --
			materialSymbols.SetColor("_Color", Color.white);
			// A higher render queue value draws later, so the dynamic and combo symbols at 3020
			// draw over the static ones at 3010.
			materialSymbols.renderQueue				= 3010;
			// -- STATIC
			staticBoard.createGameObject(
				"static symbols that don't fade", 						// Object name
				materialSymbols,										// Material
				gameObject, 											// Parent
				MahjongGrid.MAX_TILES_PER_BOARD,													// Max instances
				2,														// UV Count
				4,														// Attribute count
				true,													// With tangent
				arrayVerticesSymbolsStatic,								// Vertices
				arrayNormalsSymbolsStatic,								// Normals
				arrayColorsSymbolsStatic,								// Colors
				null,													// UVs
				null,													// UVs
				null,													// Tangents
				arrayTrianglesSymbolsStatic,							// Triangles
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null,													// Event on updating
				null													// Event on updating
			);
			// -- DYNAMIC
			for( int i = 0 ; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN ; i++ ) {
				// Each dynamic board gets its own material because its delegates change that
				// material's color and alpha for that board alone.
				Material		materialSymbolsDyn		= new Material(materialSymbols.shader);
				// --
				materialSymbolsDyn.SetColor("_Color", Color.white);
				// Two instances per board, one per tile of the pair; four delegate pairs are wired
				// in (advice, association, undo), and the combo slots are left null.
				materialSymbolsDyn.renderQueue				= 3020;
				// --
				dynamicBoards[i].createGameObject(
					"dynamic symbols that fade", 							// Object name
					materialSymbolsDyn,										// Material
					gameObject, 											// Parent
					2,														// Max instances
					2,														// UV Count
					4,														// Attribute count
					true,													// With tangent
					arrayVerticesSymbolsStatic,								// Vertices
					arrayNormalsSymbolsStatic,								// Normals
					arrayColorsSymbolsStatic,								// Colors
					null,													// UVs
					null,													// UVs
					null,													// Tangents
					arrayTrianglesSymbolsStatic,							// Triangles
					delegateAdviceOnUpdate,									// Event on updating
					delegateAdviceOffUpdate,								// Event on updating
					delegateAssociatedOnUpdate,								// Event on updating
					delegateAssociatedOffUpdate,							// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					delegateUndoOnUpdate,									// Event on updating
					delegateUndoOffUpdate,									// Event on updating
					null,													// Event on updating
					null													// Event on updating
				);
				// Starts hidden, which marks the board as free for OnMahjongEvent.
				dynamicBoards[i].gameObject.SetActive(false);
			}
			// Combo boards use a separate shader and only the final pair of delegate slots, the
			// combo On and Off callbacks.
			Shader			symbolsShader		= Shader.Find("Mahjong-Tiles-Combo");
			for( int i = 0 ; i < MahjongManager.MAX_TILE_COMBOS ; i++ ) {
				Material		materialSymbolsDyn	= new Material(symbolsShader);
				// --
				materialSymbolsDyn.SetColor("_Color", Color.white);
				materialSymbolsDyn.renderQueue		= 3020;
				// --
				dynamicBoardsCombos[i].createGameObject(
					"dynamic symbols combo", 								// Object name
					materialSymbolsDyn,										// Material
					gameObject, 											// Parent
					1,														// Max instances
					2,														// UV Count
					4,														// Attribute count
					true,													// With tangent
					arrayVerticesSymbolsStatic,								// Vertices
					arrayNormalsSymbolsStatic,								// Normals
					arrayColorsSymbolsStatic,								// Colors
					null,													// UVs
					null,													// UVs
					null,													// Tangents
					arrayTrianglesSymbolsStatic,							// Triangles
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					null,													// Event on updating
					delegateComboOnUpdate,									// Event on updating
					delegateComboOffUpdate									// Event on updating
				);
				// Hidden means free for OnMahjongComboEvent.
				dynamicBoardsCombos[i].gameObject.SetActive(false);
			}
			
            isInitialized = true;
        }	
        else {
			// Re-initialization path: any animation in progress is dropped by hiding its board;
			// the static board is rebuilt below, so no tiles stay hidden.
			for( int i = 0 ; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN ; i++ ) {
				dynamicBoards[i].gameObject.SetActive(false);
			}
			for( int i = 0 ; i < MahjongManager.MAX_TILE_COMBOS ; i++ ) {
				dynamicBoardsCombos[i].gameObject.SetActive(false);
			}
		}

        // Runs before the static fill so every board's material has current textures before the
        // mesh is rebuilt.
        OnAssignThemeToObjects();
		FillStaticBoardInstances(grid);
		// FULL pushes the instance data written by FillStaticBoardInstances into the mesh.
		staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
    }
	
	/// <summary>
	/// Expects OnInitializeObjects to have created every component, since none is null-checked; one
	/// diffuse and one bump texture are shared by all boards.
	/// </summary>
	public void OnAssignThemeToObjects() {
        Texture					diffuseTexture				= ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_DIFFUSE);
        Texture					bumpTexture					= ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_BUMP);
		
		staticBoard.material.SetTexture("_MainTex", diffuseTexture);
		staticBoard.material.SetTexture("_BumpMap", bumpTexture);
		for( int i = 0 ; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN ; i++ ) {
			dynamicBoards[i].material.SetTexture("_MainTex", diffuseTexture);
			dynamicBoards[i].material.SetTexture("_BumpMap", bumpTexture);
		}
		for( int i = 0 ; i < MahjongManager.MAX_TILE_COMBOS ; i++ ) {
			dynamicBoardsCombos[i].material.SetTexture("_MainTex", diffuseTexture);
			dynamicBoardsCombos[i].material.SetTexture("_BumpMap", bumpTexture);
		}
	}
	
	/// <summary>
	/// Takes the first inactive combo board; its index i fixes its starting Y slot.
	/// </summary>
	private void OnMahjongComboEvent(int p_tile1, int p_tile2) {
		MahjongManager			mng			= MahjongManager.Instance;
		MahjongGrid				grid		= mng.mahjongGrid;
		MahjongRenderingComponent	dest		= null;
		int							i			= 0;
		
		for( i = 0 ; i < MahjongManager.MAX_TILE_COMBOS ; i++ ) {
			if( !dynamicBoardsCombos[i].gameObject.activeSelf ) {
				dest	= dynamicBoardsCombos[i];
				break;
			}
		}
		// When every combo slot is busy the event is logged and dropped; nothing else changes.
		if( dest == null ) {
			Debug.LogError("No room for symbol combo. Tile1:" + p_tile1 + ", tile2:" + p_tile2);
			return;
		}
		dest.resetState();
		dest.tile1					= p_tile1;
		dest.tile2					= p_tile2;
		dest.timeOfCreation			= MahjongManager.Instance.GetCurrentTime();
		float	xInc				= mng.l_xInc;
		float	yInc				= mng.l_yInc;
		float	zInc				= mng.l_zInc;
		float	xOri				= mng.l_xStart;
		float	yOri				= 630.0f;
		float	zOri				= mng.l_zStart;
		// Start of animation
		float	x					= xOri - 3.2f * xInc;
		// Slots are 2 * yInc apart, offset by one yInc; for example slot 2 gives yOri + 5 * yInc.
		float	y					= yOri + yInc + 2.0f * yInc * (float)i;
		float	z					= zOri + zInc - 1.0f;
		float	screenSymbolMaxX	= 0.0f;
		// Moves the symbol left in steps of 5 world units until its projected screen x is at most
		// 70 pixels.
		do {
			Vector3	worlPos			= new Vector3(x, y, z);
			screenSymbolMaxX		= boardCamera.WorldToScreenPoint(worlPos).x;
			if( screenSymbolMaxX > 70.0f ) {
				x				-= 5.0f;
			}
		} while( screenSymbolMaxX > 70.0f );
		// A combo board holds one instance, so the first tile goes in instance 0; p_tile2 is
		// stored but not drawn.
		dest.addInstanceWithoutUpdatingMesh(grid, p_tile1, 0, new Vector3(x, y, z), UpdateBoardRenderingComponentsUVs);
		// Base position kept for delegateComboOnUpdate, which rebuilds the instance position from
		// userFloat1 and userFloat3.
		dest.userFloat1				= x;
		dest.userFloat2				= y;
		dest.userFloat3				= z;
		// Dest Y
		dest.userFloat4				= y;
		// Current Y
		dest.userFloat5				= y;
		// Animation time elapsed
		dest.userFloat6				= SymbolsBehaviour.TIME_FOR_COMBO_TRANSITION;
		dest.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
		// Starts invisible; the combo On delegate then sets alpha from its coefficient.
		dest.material.color			= new Color(1.0f, 1.0f, 1.0f, 0.0f);
		dest.gameObject.SetActive(true);
		dest.eventConcerned			= MahjongGrid.BoardEvent.BOARD_EVENT_COMBO;
	}
	
	/// <summary>
	/// Exactly one of the three flags is expected to be true; the pair is matched in either order.
	/// </summary>
	private void OnMahjongEvent(bool p_isAssociation, bool p_isAdvice, bool p_isUndo, int p_tile1, int p_tile2) {
		{
			bool	undoHandled		= false;
		
			// First check if our match at that location isn't currently playig the reverse animation.
			// If it is, restore the static board tiles but keep the tile into the static board
			// in that case we just need to reverse the animation
			if( p_isUndo ) {
				// An undo of a pair still playing its association fade cancels that fade: both
				// tiles reappear in the static board, the board is freed, and no undo animation is
				// started.
				for( int i = 0 ; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN ; i++ ) {
					MahjongRenderingComponent	board		= dynamicBoards[i];
					if( board.gameObject.activeSelf &&
						board.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION ) {
						// Pair match ignores order, so (3, 7) matches a board holding (7, 3).
						if( (board.tile1 == p_tile1 && board.tile2 == p_tile2) ||
							(board.tile1 == p_tile2 && board.tile2 == p_tile1) ) {
							staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile1);
							staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile2);
							staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
							board.resetState();
							board.gameObject.SetActive(false);
							undoHandled		= true;
							break;
						}
					}
				}
			}
			
	
			if( !undoHandled ) {
				MahjongManager			mng			= MahjongManager.Instance;
				MahjongGrid				grid		= mng.mahjongGrid;
				int						dest		= -1;
	
				for( int i = 0 ; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN ; i++ ) {
					MahjongRenderingComponent	board		= dynamicBoards[i];
					if( !board.gameObject.activeSelf ) {
						dest	= i;
						break;
					}
				}
				// With no free board the event still takes effect on the static board without
				// animation: association hides the pair, undo restores it, and advice is dropped
				// with a warning.
				if( dest == -1 ) {
					if( p_isAssociation ) {
						staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile1);
						staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile2);
						staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
					}
					else if( p_isUndo ) {
						staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile1);
						staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile2);
						staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
					}
					else
						Debug.LogWarning("No room into Symbols dynamic containers to insert Advice");
					return;
				}
				
				// The pair is hidden in the static board while its dynamic copy animates; the
				// matching Off delegate restores it afterwards.
				staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile1);
				staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile2);
				staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
	
				// --
				dynamicBoards[dest].resetState();
				dynamicBoards[dest].tile1			= p_tile1;
				dynamicBoards[dest].tile2			= p_tile2;
				dynamicBoards[dest].timeOfCreation	= MahjongManager.Instance.GetCurrentTime();
				
				//-----------------
				float	xInc		= mng.l_xInc;
				float	yInc		= mng.l_yInc;
				float	zInc		= mng.l_zInc;
				float	xOri		= mng.l_xStart;
				float	yOri		= mng.l_yStart;
				float	zOri		= mng.l_zStart;
				float 	zOff		= -1.0f;
				// Compute first tile position
				float	x1			= xOri + xInc * (float)grid.getXOfTileAt(p_tile1);
				float	y1			= yOri + yInc * (float)grid.getYOfTileAt(p_tile1);
				float	z1			= zOri + zOff + zInc * (float)grid.getZOfTileAt(p_tile1);
				// Compute second tile position
				float	x2			= xOri + xInc * (float)grid.getXOfTileAt(p_tile2);
				float	y2			= yOri + yInc * (float)grid.getYOfTileAt(p_tile2);
				float	z2			= zOri + zOff + zInc * (float)grid.getZOfTileAt(p_tile2);
				// --
				dynamicBoards[dest].addInstanceWithoutUpdatingMesh(grid, p_tile1, 0, new Vector3(x1, y1, z1), UpdateBoardRenderingComponentsUVs);
				dynamicBoards[dest].addInstanceWithoutUpdatingMesh(grid, p_tile2, 1, new Vector3(x2, y2, z2), UpdateBoardRenderingComponentsUVs);
	
				dynamicBoards[dest].updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
				// An undo starts invisible and fades in through delegateUndoOnUpdate; association
				// and advice start opaque.
				dynamicBoards[dest].material.color	= new Color(1.0f, 1.0f, 1.0f, (p_isUndo) ? 0 : 1);
				dynamicBoards[dest].gameObject.SetActive(true);
				if( p_isAssociation ) {
					dynamicBoards[dest].eventConcerned	= MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION;
				}
				else if( p_isUndo ) {
					dynamicBoards[dest].eventConcerned	= MahjongGrid.BoardEvent.BOARD_EVENT_UNDO;
				}
				else if( p_isAdvice ) {
					dynamicBoards[dest].eventConcerned	= MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE;
					//-- Pass parameters for symbols scaling
					dynamicBoards[dest].userFloat1		= dynamicBoards[dest].vertices[0].z;
					dynamicBoards[dest].userFloat2		= dynamicBoards[dest].vertices[4].z;
					// zInc scales the bob height in delegateAdviceOnUpdate.
					dynamicBoards[dest].userFloat3		= zInc;
				}
			}
		}
	}
	
	/// <summary>
	/// Frees every component and nulls the arrays, which stops Update; clearing isInitialized makes
	/// the next OnInitializeObjects rebuild from scratch.
	/// </summary>
	public void OnDestroyObjects() {
		if (dynamicBoards != null) {
			for (int i=0,count=dynamicBoards.Length;i<count;i++)
			{
				dynamicBoards[i].freeMemory();
				dynamicBoards[i] = null;
			}
			dynamicBoards = null;
		}
        if (staticBoard != null)
        {
			staticBoard.freeMemory();
			staticBoard = null;
        }
		if (dynamicBoardsCombos != null) {
			for (int i=0,count=dynamicBoardsCombos.Length;i<count;i++) {
				dynamicBoardsCombos[i].freeMemory();
				dynamicBoardsCombos[i] = null;
			}
			dynamicBoardsCombos = null;
		}
		isInitialized = false;
	}
	
	/// <summary>
	/// Builds a quad centered on the origin that spans 2 * l_xInc by 2 * l_yInc, at z = -1, with
	/// all normals facing -z and every vertex color white.
	/// </summary>
	private void FillStaticArrays() {
		for( int ind = 0 ; ind < 4 ; ind++ ) {
			arrayNormalsSymbolsStatic[ind].Set(0.0f, 0.0f, -1.0f);
		}
		// --
		Color32		colorWhite				= new Color32(255, 255, 255, 255);
		for( int ind = 0 ; ind < 4 ; ind++ ) {
			arrayColorsSymbolsStatic[ind]	= colorWhite;
		}
		// --
		float		zPos					= -1.0f;
		float		xInc					= MahjongManager.Instance.l_xInc;
		float		yInc					= MahjongManager.Instance.l_yInc;
		
		// Vertex order is top-left, top-right, bottom-left, bottom-right;
		// UpdateBoardRenderingComponentsUVs writes its UVs in the same order.
		arrayVerticesSymbolsStatic[0].Set(-xInc, yInc, zPos);
		arrayVerticesSymbolsStatic[1].Set(xInc, yInc, zPos);
		arrayVerticesSymbolsStatic[2].Set(-xInc, -yInc, zPos);
		arrayVerticesSymbolsStatic[3].Set(xInc, -yInc, zPos);
		//
		arrayTrianglesSymbolsStatic[0]	= 0;
		arrayTrianglesSymbolsStatic[1]	= 2;
		arrayTrianglesSymbolsStatic[2]	= 1;
		arrayTrianglesSymbolsStatic[3]	= 1;
		arrayTrianglesSymbolsStatic[4]	= 2;
		arrayTrianglesSymbolsStatic[5]	= 3;
	}

	/* Static delegates for updating advices */
	private	static void delegateAdviceOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid) {
		// Depth offset 3 * |sin(coef * pi)| * zInc above the stored base: zero at coef 0 and 1,
		// and the full 3 * zInc at coef 0.5, so the pair bobs once per cycle.
		float	z		= 3.0f * System.Math.Abs((float)System.Math.Sin(p_coef * System.Math.PI)) * p_currentBoard.userFloat3 + p_currentBoard.userFloat1;
		float	zz		= 3.0f * System.Math.Abs((float)System.Math.Sin(p_coef * System.Math.PI)) * p_currentBoard.userFloat3 + p_currentBoard.userFloat2;
		// Indices 0 to 3 are the first tile's corners and 4 to 7 the second's; each tile moves as
		// a flat quad.
		p_currentBoard.vertices[0].z = z;
		p_currentBoard.vertices[4].z = zz;
		p_currentBoard.vertices[1].z = z;
		p_currentBoard.vertices[5].z = zz;
		p_currentBoard.vertices[2].z = z;
		p_currentBoard.vertices[6].z = zz;
		p_currentBoard.vertices[3].z = z;
		p_currentBoard.vertices[7].z = zz;
		// --
		p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
		p_material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
	}
	private	static void delegateAdviceOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid) {
		delegateAdviceOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid);
		// When the coefficient reaches 0 the advice is over, and each tile reappears in the static
		// board unless it was associated in the meantime.
		if( p_coef <= 0.0f ) {
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile1) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
			}
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile2) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);
			}
			p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
		}
	}
	
	/* Static delegates for updating undos */
	private	static void delegateUndoOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid) {
		Color	c		= p_material.color;
		// Alpha equals the coefficient, so the pair fades in as it rises from 0 to 1.
		c.a				= p_coef;
		p_material.color	= c;
	}
	private	static void delegateUndoOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid) {
		delegateUndoOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid);
		// Once fully opaque the undo is complete, and tiles not associated again are restored to
		// the static board.
		if( p_coef >= 1.0f ) {
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile1) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
			}
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile2) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);
			}
			p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
		}
	}
	
	/* Static delegates for updating associations */
	private	static void delegateAssociatedOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid) {
		// Alpha stays 1 until coef 0.66, then drops by 8 per unit and reaches 0 at 0.785; for
		// example coef 0.7 gives 1 - 0.04 * 8 = 0.68.
		p_material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, System.Math.Max(0.0f, 1.0f - (Mathf.Max(0.66f, p_coef) - 0.66f) * 8.0f)));
	}
	private	static void delegateAssociatedOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid) {
		delegateAssociatedOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid);
		// At the end of the fade both tiles are restored without checking association.
		if( p_coef <= 0.0f ) {
			p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
			p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);
			p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
		}
	}
	
	/* Static delegates for updating combo */
	private	static void delegateComboOnUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid) {
		// We're in the middle of a transition : animation's between FADE_IN and FADE_OUT
		Color	c		= p_material.color;
		c.a				= p_coef;
		p_material.color	= c;

		{
			// userFloat4 is the target Y set by Update's sort, and userFloat5 is the current Y.
			float	destY			= p_currentBoard.userFloat4;
			float	geometricY		= p_currentBoard.userFloat5;
			if( geometricY != destY ) {
				float	x, u;
				float	z, y;
				
				// Time update
				u				= Mathf.Min(p_currentBoard.userFloat6 + Time.deltaTime, SymbolsBehaviour.TIME_FOR_COMBO_TRANSITION);
				p_currentBoard.userFloat6	= u;
				// When the timer is full, the current Y snaps to the target, so change becomes 0
				// and later frames skip this block.
				if( u >= SymbolsBehaviour.TIME_FOR_COMBO_TRANSITION ) {
					geometricY		= p_currentBoard.userFloat4;
					p_currentBoard.userFloat5	= geometricY;
				}
				//
				x			= p_currentBoard.userFloat1;
				// Eases from the Y written last frame toward the target over the transition time,
				// then stores the result as the new current Y.
				y				= EasingCurves.easeInQuad(u, geometricY, destY - geometricY, SymbolsBehaviour.TIME_FOR_COMBO_TRANSITION);
				p_currentBoard.userFloat5	= y;
				z				= p_currentBoard.userFloat3;
				
				// Only the single instance moves, keeping x and z from its creation.
				p_currentBoard.UpdateInstancePosition(0, new Vector3(x, y, z));
				p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
			}
		}
	}
	/// <summary>
	/// The combo fade out reuses the undo fade: alpha follows the coefficient.
	/// </summary>
	private	static void delegateComboOffUpdate(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid) {
		delegateUndoOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, p_child, p_mahjongGrid);
	}

	/// <summary>
	/// Rebinding UVs rebuilds everything through OnInitializeObjects, which on an initialized
	/// object also hides all dynamic and combo boards.
	/// </summary>
	private void OnUpdateUVs() {
	
		/* We want to re-bind all static and dynamic pieces to our new UVs */
		OnInitializeObjects();
	}

	// Callback delegate
	private	static void UpdateBoardRenderingComponentsUVs(MahjongGrid p_mahjongGrid, int p_tileIndex, int p_instanceIndex, Vector2[] p_diffuse, Vector2[] p_bump, Vector4[] p_tangent) {
		// Writes four consecutive UV, bump UV and tangent entries starting at p_instanceIndex, one
		// per quad corner, from the rectangle that ThemeManager gives for the tile's type and
		// value.
		int				type				= p_mahjongGrid.getTypeOfTileAt(p_tileIndex);
		int				value				= p_mahjongGrid.getValueOfTileAt(p_tileIndex);

		// Retrieve UV from texture name and value
		Vector4			uv					= ThemeManager.ComputeUVForTile(type, value);
		float			u					= uv.x;
		float			v					= uv.y;
		float			u_off				= uv.z;
		float			v_off				= uv.w;

		// Corner order matches FillStaticArrays: (u, v) for top-left, with u_off added going right
		// and v_off added going down.
		p_diffuse[p_instanceIndex].Set(u, v);
		p_bump[p_instanceIndex].Set(u, v);
		p_tangent[p_instanceIndex++].Set(1, 0, 0, 0);
		p_diffuse[p_instanceIndex].Set(u + u_off, v);
		p_bump[p_instanceIndex].Set(u + u_off, v);
		p_tangent[p_instanceIndex++].Set(1, 0, 0, 0);
		p_diffuse[p_instanceIndex].Set(u, v + v_off);
		p_bump[p_instanceIndex].Set(u, v + v_off);
		p_tangent[p_instanceIndex++].Set(1, 0, 0, 0);
		p_diffuse[p_instanceIndex].Set(u + u_off, v + v_off);
		p_bump[p_instanceIndex].Set(u + u_off, v + v_off);
		p_tangent[p_instanceIndex++].Set(1, 0, 0, 0);
	}
	
	/// <summary>
	/// Visits every static slot up to MAX_TILES_PER_BOARD. A slot gets a quad only if its index is
	/// below the tile count and the tile is not associated; every other slot is degenerated, so
	/// removed tiles from earlier boards do not show.
	/// </summary>
	private void FillStaticBoardInstances(MahjongGrid p_mahjongGrid) {
		int			countOfTiles			= p_mahjongGrid.getCountOfTiles();
		float		xInc					= MahjongManager.Instance.l_xInc;
		float		yInc					= MahjongManager.Instance.l_yInc;
		float		zInc					= MahjongManager.Instance.l_zInc;
		float		xOri					= MahjongManager.Instance.l_xStart;
		float		yOri					= MahjongManager.Instance.l_yStart;
		float		zOri					= MahjongManager.Instance.l_zStart;
		float		zOff					= -1.0f;
		// --
		for( int i = 0 ; i < MahjongGrid.MAX_TILES_PER_BOARD ; i++ ) {
			if( i < countOfTiles  && !p_mahjongGrid.isTileAssociated(i) ) {
				float		x						= xOri + xInc * (float)p_mahjongGrid.getXOfTileAt(i);
				float		y						= yOri + yInc * (float)p_mahjongGrid.getYOfTileAt(i);
				float		z						= zOri + zOff + zInc * (float)p_mahjongGrid.getZOfTileAt(i);
				// --
				staticBoard.addInstanceWithoutUpdatingMesh(p_mahjongGrid, i, i, new Vector3(x, y, z), UpdateBoardRenderingComponentsUVs);
			} else {
				staticBoard.degenerateInstanceWithoutUpdatingMesh(i);
			}
		}
	}

	/// <summary>
	/// Returns null when the static board does not exist; otherwise it returns the board's vertices
	/// array.
	/// </summary>
	public Vector3[]	GetStaticBoardPositionsData() {
		Vector3[]	results		= null;
		
		if( staticBoard != null ) {
			results		= staticBoard.vertices;
		}
		return(results);
	}
	
	/// <summary>
	/// Pushes vertex changes to the mesh; assumes staticBoard exists and only vertices need
	/// refreshing.
	/// </summary>
	public void ForceStaticBoardToUpdateMesh() {
		staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
	}
}
