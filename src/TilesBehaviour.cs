/*
 * Draws the mahjong tiles as batched meshes. One static board holds an instance for every tile
 * slot, and three pools of two-tile dynamic boards (transparent, opaque and combo) take over
 * drawing a pair while it animates. Messages registered in Awake drive everything: the init
 * message builds the pools once and refills the static board from the grid. Later tile events
 * degenerate the pair on the static board and copy it into a free dynamic board. Update then
 * advances each active dynamic board, whose delegates here change color, alpha or depth and
 * restore tiles on the parent board when finished.
 */
using UnityEngine;
using System;

public class TilesBehaviour : MonoBehaviour, IRendering, IMessageObserver {
	
	//memory optimisation
	Vector3[] arrayVerticesTilesStatic = new Vector3[12];
	/// <summary>
	/// With the vertex array above, these arrays form one tile template shared by every board: 12
	/// vertices make three quads of four, and 18 indices make six triangles (two per quad).
	/// FillStaticArrays must fill them before any createGameObject call receives them.
	/// </summary>
	Vector3[] arrayNormalsTilesStatic = new Vector3[12];
	Color32[] arrayColorsTilesStatic = new Color32[12];
	int[] arrayTrianglesTilesStatic = new int[18];
	
	#region UV
	/// <summary>
	/// Texture coordinates for the tile's three faces. updateBoardRenderingComponentsUVs adds a
	/// half-texture shift to them, chosen by the tile's layer.
	/// </summary>
	const float U1 = 0.14509805f;
	const float V1 = 0.105882354f;
	const float U2 = 0.36078432f;
	const float V2 = 0.3882353f;
	const float U3 = 0.36078432f;
	const float V3 = 0.105882354f;
	const float U4 = 0.4509804f;
	const float V4 = 0.3882353f;
	const float U5 = 0.36078432f;
	const float V5 = 0.105882354f;
	const float U6 = 0.4509804f;
	const float V6 = 0.3882353f;
	#endregion	
	
	/// <summary>
	/// Used only to project combo positions to screen space in OnMahjongComboEvent, so it must be
	/// assigned before the first combo event.
	/// </summary>
	public Camera boardCamera;
	/// <summary>
	/// Each tile index is also its instance index here (FillStaticBoardInstances passes i twice),
	/// so restore/degenerate calls address tiles directly.
	/// </summary>
	MahjongRenderingComponent staticBoard;
	/// <summary>
	/// A pool entry counts as free exactly when its GameObject is inactive; the arrays are null
	/// until OnInitializeObjects and again after OnDestroyObjects.
	/// </summary>
	MahjongRenderingComponent[] dynamicBoardsTransparents;
	MahjongRenderingComponent[] dynamicBoardsOpaques;
	MahjongRenderingComponent[] dynamicBoardsCombos;
	bool isInitialized = false;

	/// <summary>
	/// Applied to the lit materials at creation, and also the resting color that the advice and
	/// partially-selected delegates write back.
	/// </summary>
	private static readonly Color DIFFUSE_COLOR = new Color(0.6f, 0.6f, 0.6f, 1);
	private static readonly Color SPECULAR_COLOR = new Color(0.1f, 0.1f, 0.1f, 1);
	
	/// <summary>
	/// Seconds for a combo to slide down one slot; Time.deltaTime accumulates against it in
	/// delegateComboOnUpdate.
	/// </summary>
	private static float TIME_FOR_COMBO_TRANSITION = 0.3f;
	
	/// <summary>
	/// Dispatches on the exact runtime type, so a subclass of one of these messages would match no
	/// branch. Each OnMahjongEvent call sets exactly one of its four flags.
	/// </summary>
	void IMessageObserver.OnMessage(IMessage p_msg) {
		Type msgType = p_msg.GetType();
		if( msgType == typeof(MessageMahjongEventNewAssociation) ) {
			MessageMahjongEventNewAssociation msg = p_msg as MessageMahjongEventNewAssociation;
			OnMahjongEvent( true, false, false, false, msg.tile1, msg.tile2);
		}
		else if( msgType == typeof(MessageMahjongEventNewUndo) ) {
			MessageMahjongEventNewUndo msg = p_msg as MessageMahjongEventNewUndo;
			OnMahjongEvent( false, false, false, true, msg.tile1, msg.tile2);		
		}
		else if( msgType == typeof(MessageMahjongEventNewTilePartiallySelected) ) {
			MessageMahjongEventNewTilePartiallySelected msg = p_msg as MessageMahjongEventNewTilePartiallySelected;
			// Passes the same tile twice, so OnMahjongEvent builds a one-tile board.
			OnMahjongEvent( false, false, true, false, msg.tile, msg.tile);
		}
		else if( msgType == typeof(MessageShowSpecifiedGameAdvice) ) {
			MessageShowSpecifiedGameAdvice msg = p_msg as MessageShowSpecifiedGameAdvice;			
			OnMahjongEvent( false, true, false, false, msg.tile1, msg.tile2);			
		}
		else if (msgType == typeof(MessageMahjongGameHighlightBorderTiles)) {
			HighlightBorderTiles(((MessageMahjongGameHighlightBorderTiles)p_msg).isHighlight);
		}
		else if( msgType == typeof(MessageMahjongGameTilesInsertedIntoComboList) ) {
			MessageMahjongGameTilesInsertedIntoComboList msg = p_msg as MessageMahjongGameTilesInsertedIntoComboList;			
			OnMahjongComboEvent(msg.tile1, msg.tile2);		
		}
		else if( msgType == typeof(MessageInitializeGameComponents) ) {
			OnInitializeObjects();			
		}
		else if( msgType == typeof(MessageUpdateObjectsUsingTheme) ) {
			OnAssignThemeToObjects();
		}
		else if( msgType == typeof(MessageDestroyGameObjects) ) {
			OnDestroyObjects();			
		}		
		else if( msgType == typeof(MessageMahjongGameIsBeingShuffled) ) {
			// Combo boards are only hidden here; OnMahjongComboEvent calls resetState when it
			// reuses them.
			for (int i=0; i<MahjongManager.MAX_TILE_COMBOS; ++i) {
				dynamicBoardsCombos[i].gameObject.SetActive(false);
			}
		}
	}
	
	void Awake() {
		// OnMessage handles exactly the ten types registered here.
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageInitializeGameComponents));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageShowSpecifiedGameAdvice));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewAssociation));	
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewUndo));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewTilePartiallySelected));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageUpdateObjectsUsingTheme));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameTilesInsertedIntoComboList));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameHighlightBorderTiles));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsBeingShuffled));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageDestroyGameObjects));
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {		
		// Guards the window before initialization and after OnDestroyObjects; the other pools are
		// created and nulled together with this one.
		if( dynamicBoardsTransparents == null ) {
			return;
		}
		MahjongManager MM = MahjongManager.Instance;
        // Only active boards advance; inactive ones keep their last state until reused.
        for( int i = 0; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN; ++i ) {
			if( dynamicBoardsTransparents[i].gameObject.activeSelf ) {
				dynamicBoardsTransparents[i].updateCurrentState(MM.mahjongGrid);
			}
		}
		for( int i = 0; i < MahjongManager.MAX_ADVICE_ON_SCREEN; ++i ) {
			if( dynamicBoardsOpaques[i].gameObject.activeSelf ) {
				dynamicBoardsOpaques[i].updateCurrentState(MM.mahjongGrid);
			}
		}
		
		// Move the deactivated combos to the end of the combo rendering list
		for( int p = 0; p < MahjongManager.MAX_TILE_COMBOS-1; ++p ) {
			// One bubble pass: an inactive board followed by an active one trades places, and the
			// loop stops after a pass with no swap. Example: [off, A, B] becomes [A, off, B] at
			// i=0 and then [A, B, off] at i=1, and the next pass breaks. Active combos keep their
			// order and end up at the lowest indices.
			bool swap = false;
			for( int i = 0; i < MahjongManager.MAX_TILE_COMBOS-1; ++i ) {
				bool combo1Active = dynamicBoardsCombos[i].gameObject.activeSelf;
				bool combo2Active = dynamicBoardsCombos[i+1].gameObject.activeSelf;
				if( !combo1Active && combo2Active ) {
					MahjongRenderingComponent tempCombo = dynamicBoardsCombos[i];
					dynamicBoardsCombos[i] = dynamicBoardsCombos[i+1];
					dynamicBoardsCombos[i+1] = tempCombo;
					
					// Move to the slot below
					dynamicBoardsCombos[i].userFloat4 -= 2*MahjongManager.Instance.l_yInc;
					dynamicBoardsCombos[i].userFloat6 = 0.0f;
					swap = true;
				}
			}
			if( !swap ) {
				break;
			}
		}
		
		for( int i = 0; i < MahjongManager.MAX_TILE_COMBOS; ++i ) {
			if( dynamicBoardsCombos[i].gameObject.activeSelf ) {
				dynamicBoardsCombos[i].updateCurrentState(MM.mahjongGrid);
			}
		}
	}
	
	/// <summary>
	/// Sets the diffuse and specular colors that the VertexLit shaders read.
	/// </summary>
	public void initializeMaterialColors(Material p_material)
	{
		p_material.SetColor("_Color", DIFFUSE_COLOR);
		p_material.SetColor("_SpecColor", SPECULAR_COLOR);
	}
	
	/// <summary>
	/// On highlight, tints only associable tiles green and leaves the others as they are; on
	/// un-highlight, resets every slot to white. Both cases rebuild the full mesh because vertex
	/// colors changed, and both do nothing before initialization.
	/// </summary>
	void HighlightBorderTiles( bool p_isHighlight ) {
		MahjongManager MM = MahjongManager.Instance;
		MahjongGrid MG = MM.mahjongGrid;
		if( staticBoard != null ) {
			for (int i=0; i<MahjongGrid.MAX_TILES_PER_BOARD; ++i) {
				if( p_isHighlight ) {
					if( MG.isTileAssociable(i) ) {
						staticBoard.UpdateInstanceColor(i, new Color32(50, 200, 50, 255));
					}
				}
				else {
					staticBoard.UpdateInstanceColor(i, new Color32(255, 255, 255, 255));
				}
			}		
			staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
		}
	}
	
	/// <summary>
	/// The first call builds the static board and every pool. Later calls only hide the dynamic
	/// boards. Every call then refills the static board from the current grid and reapplies the
	/// theme.
	/// </summary>
	public void OnInitializeObjects( ) {
		MahjongManager MM = MahjongManager.Instance;
		MahjongGrid MG = MM.mahjongGrid;
		if( !isInitialized ) {
			staticBoard = new MahjongRenderingComponent(null, null);
			dynamicBoardsTransparents = new MahjongRenderingComponent[MahjongManager.MAX_TILE_ASOC_ON_SCREEN];
			for( int i = 0; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN; ++i ) {
				// Each dynamic board receives staticBoard as its parent, which is the board its
				// delegates restore tiles on.
				dynamicBoardsTransparents[i] = new MahjongRenderingComponent(staticBoard, null);
			}
			dynamicBoardsOpaques = new MahjongRenderingComponent[MahjongManager.MAX_ADVICE_ON_SCREEN];
			for( int i = 0; i < MahjongManager.MAX_ADVICE_ON_SCREEN; ++i ) {
				dynamicBoardsOpaques[i] = new MahjongRenderingComponent(staticBoard, null);
			}
			dynamicBoardsCombos = new MahjongRenderingComponent[MahjongManager.MAX_TILE_COMBOS];
			for( int i = 0; i < MahjongManager.MAX_TILE_COMBOS; ++i ) {
				dynamicBoardsCombos[i] = new MahjongRenderingComponent(staticBoard, null);
			}
			
			// Must run before the createGameObject calls below, since all of them take the
			// template arrays.
			FillStaticArrays();			
			Shader shader;
			Material localMaterial;

            // Configure static board
            shader = Shader.Find("VertexLit");
            localMaterial = new Material(shader);

            initializeMaterialColors(localMaterial);
            // Unity draws lower render queues first. The static board uses 2010, the opaque advice
            // boards 2015, and the transparent and combo boards 3015, so each dynamic board draws
            // after the static tiles.
            localMaterial.renderQueue = 2010;
            this.staticBoard.createGameObject("static tiles that don't fade",
			localMaterial, this.gameObject,
			MahjongGrid.MAX_TILES_PER_BOARD, 6, 6*2,
			false,
			arrayVerticesTilesStatic, arrayNormalsTilesStatic, arrayColorsTilesStatic,
			null, null, null,arrayTrianglesTilesStatic,
			null, null, null, null,
			null, null, null, null,
			null, null, null, null);
			
			shader = Shader.Find("Transparent/VertexLit");
			// Configure dynamic association boards
			for( int i = 0; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN; ++i ) {
				localMaterial = new Material(shader);
                initializeMaterialColors(localMaterial);
                localMaterial.renderQueue = 3015;

                // Transparent pool: two-tile boards wired with the association and undo delegate
                // pairs.
                dynamicBoardsTransparents[i].createGameObject("dynamic tiles transparent",
				localMaterial, this.gameObject,
				2, 6, 6*2,
				false,
				arrayVerticesTilesStatic, arrayNormalsTilesStatic, arrayColorsTilesStatic,
				null, null, null, arrayTrianglesTilesStatic,
	 			null, null, delegateAssociatedOnUpdate, delegateAssociatedOffUpdate,
	 			null, null, null, null,
				delegateUndoOnUpdate, delegateUndoOffUpdate, 
	 			null, null);
				// Starts inactive so the board counts as free.
				dynamicBoardsTransparents[i].gameObject.SetActive(false);
			}
			
			shader = Shader.Find("Mahjong-Tiles-Combo");
			// Configure dynamic combo boards
			for( int i = 0; i < MahjongManager.MAX_TILE_COMBOS; ++i ) {
				localMaterial = new Material(shader);
				// Combo materials skip initializeMaterialColors; their alpha is driven through
				// material.color instead.
				localMaterial.SetColor("_Color", Color.white); // no specular
                localMaterial.renderQueue = 3015;

                this.dynamicBoardsCombos[i].createGameObject("dynamic tiles combo",
				localMaterial, this.gameObject,
				2, 6, 6*2,
				false,
				arrayVerticesTilesStatic, arrayNormalsTilesStatic, arrayColorsTilesStatic,
				null, null, null, arrayTrianglesTilesStatic,
				null, null, null, null,
				null, null, null, null,
				null, null, delegateComboOnUpdate , delegateComboOffUpdate);
				dynamicBoardsCombos[i].gameObject.SetActive(false);
			}
			
			shader = Shader.Find("VertexLit");
			// Configure dynamic advice boards
			for( int i = 0; i < MahjongManager.MAX_ADVICE_ON_SCREEN; ++i ) {
				localMaterial = new Material(shader);
				initializeMaterialColors(localMaterial);
                localMaterial.renderQueue = 2015;

                dynamicBoardsOpaques[i].createGameObject("dynamic tiles opaque",
				localMaterial, this.gameObject,
				2, 6, 6*2,
				false,
				arrayVerticesTilesStatic, arrayNormalsTilesStatic, arrayColorsTilesStatic,
				null, null, null, arrayTrianglesTilesStatic,
				delegateAdviceOnUpdate, delegateAdviceOffUpdate, null, null,
				null, null, delegatePartiallySelectedOnUpdate, delegatePartiallySelectedOffUpdate,
				null, null, null, null);
				dynamicBoardsOpaques[i].gameObject.SetActive(false);
			}
		
			isInitialized = true;
		}
		else {
			
			// Re-initialization only frees the boards; resetState runs when each board is next
			// claimed.
			for( int i = 0; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN; ++i ) {
				dynamicBoardsTransparents[i].gameObject.SetActive(false);
			}
			for( int i = 0; i < MahjongManager.MAX_ADVICE_ON_SCREEN; ++i ) {
				dynamicBoardsOpaques[i].gameObject.SetActive(false);
			}
			for( int i = 0; i < MahjongManager.MAX_TILE_COMBOS; ++i ) {
				dynamicBoardsCombos[i].gameObject.SetActive(false);
			}
		}
		
		// Rebuilds instances and the world-center cache from the grid, then pushes the whole mesh
		// at once.
		FillStaticBoardInstances(MG);
		staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
		
		// Runs last so newly created boards also get the texture.
		OnAssignThemeToObjects();
	}
	
	/// <summary>
	/// Gives all boards the same diffuse texture from the current theme. It dereferences the boards
	/// without null checks, so it needs OnInitializeObjects to have run.
	/// </summary>
	public void OnAssignThemeToObjects() {
		Texture texture = ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_BACKGROUND_DIFFUSE);
		this.staticBoard.material.SetTexture("_MainTex", texture);
		for( int i = 0; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN; ++i ) {
			this.dynamicBoardsTransparents[i].material.SetTexture("_MainTex", texture);
		}	
		
		for( int i = 0; i < MahjongManager.MAX_ADVICE_ON_SCREEN; ++i ) {
			this.dynamicBoardsOpaques[i].material.SetTexture("_MainTex", texture);
		}		
		
		for( int i = 0; i < MahjongManager.MAX_TILE_COMBOS; ++i ) {
			this.dynamicBoardsCombos[i].material.SetTexture("_MainTex", texture);
		}
	}
	
	/// <summary>
	/// Claims the first inactive combo board. After Update's compaction, that is the slot just
	/// after the last active combo. When every slot is busy, it logs and drops the pair.
	/// </summary>
	void OnMahjongComboEvent(int p_tile1 ,int p_tile2) {
		MahjongManager MM = MahjongManager.Instance;
		MahjongGrid MG = MM.mahjongGrid;		

		MahjongRenderingComponent c = null;		
		
		int comboIndex = 0;
		for( ; comboIndex < MahjongManager.MAX_TILE_COMBOS; ++comboIndex ) {
			if( !dynamicBoardsCombos[comboIndex].gameObject.activeSelf ) {
				c = dynamicBoardsCombos[comboIndex];
				break;
			}
		}
		if( c == null ) {
			Debug.LogError("No room for tile combo. Tile1:" + p_tile1 + ", tile2:" + p_tile2);
			return;
		}
		 
		c.resetState();
		c.tile1 = p_tile1;
		c.tile2 = p_tile2;
		c.timeOfCreation = MahjongManager.Instance.GetCurrentTime();		
		
		float dX = MahjongManager.Instance.l_xInc;
		float dY = MahjongManager.Instance.l_yInc;
		float dZ = MahjongManager.Instance.l_zInc;
		float xStart = MahjongManager.Instance.l_xStart;
		float yStart = 630f;
		float zStart = MahjongManager.Instance.l_zStart;
		 
		// Example: with comboIndex 2, yLocal = yStart + 5*dY; slots sit 2*dY apart, starting one
		// dY above yStart.
		float xLocal = xStart - 3.2f*dX;
		float yLocal = yStart + dY + 2.0f*dY*comboIndex;
		float zLocal = zStart + dZ;
		
		// Shift the combo to the left until it lies inside the screen margin
		float xScreen = 0.0f;
		// Projects the position and moves it 5 world units left at a time until its screen x is at
		// most 70 pixels.
		do {
			Vector3 screenPoint = boardCamera.WorldToScreenPoint(new Vector3(xLocal, yLocal, zLocal));
			xScreen = screenPoint.x;
			if( xScreen > 70f ) {
				xLocal -= 5.0f;
			}
		} while( xScreen > 70f );
		 
		// Both tiles share x and y; the second sits one layer depth (dZ) behind the first.
		c.addInstanceWithoutUpdatingMesh(MG, p_tile1, 0, 
			new Vector3(xLocal,yLocal,zLocal),
			new MahjongRenderingComponent.UpdateBoardRenderingComponentsUVs(updateBoardRenderingComponentsUVs)
		);
				 
		c.addInstanceWithoutUpdatingMesh(MG, p_tile2, 1,
			new Vector3(xLocal,yLocal,zLocal-dZ),
			new MahjongRenderingComponent.UpdateBoardRenderingComponentsUVs(updateBoardRenderingComponentsUVs)
		);
		
		// userFloat1..3 hold the anchor position, userFloat4 the target Y, userFloat5 the current
		// Y and userFloat6 the elapsed slide time. Starting with target equal to current, and time
		// at the full duration, keeps the combo still until Update lowers userFloat4.
		c.userFloat1 = xLocal;
		c.userFloat2 = yLocal;
		c.userFloat3 = zLocal;
		c.userFloat4 = yLocal;
		c.userFloat5 = yLocal;
		c.userFloat6 = TIME_FOR_COMBO_TRANSITION;
		
		
		c.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
		// Starts invisible; delegateComboOnUpdate sets alpha to the animation coefficient.
		c.material.color = new Color(1,1,1,0);
		c.gameObject.SetActive(true);
		c.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_COMBO;
	}
	
	/// <summary>
	/// Works in three phases. It first cancels or notes active opaque boards that conflict with the
	/// new event. It then lets an undo cancel a still-running association of the same pair. If
	/// neither marked a special case, it claims a free board, hides the tiles on the static board
	/// and copies them onto it.
	/// </summary>
	void OnMahjongEvent(
			bool p_isAssociation, bool p_isAdvice, bool p_isPartiallySelected, bool p_isUndo,
			int p_tile1, int p_tile2 ) {
		
		MahjongManager MM = MahjongManager.Instance;
		MahjongGrid MG = MM.mahjongGrid;				
		
		if( p_isPartiallySelected ) {
			p_tile2 = p_tile1;
		}
		
		bool specialCase = false;
		
		for( int i = 0; i < MahjongManager.MAX_ADVICE_ON_SCREEN; ++i ) {
			MahjongRenderingComponent o = this.dynamicBoardsOpaques[i];
			if( o.gameObject.activeSelf ) {
				if( p_isAssociation ) {
					// Advice is the only opaque that can be over a non association tile
					// it must be canceled
					if( o.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE || o.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_UNDO) {
						bool involvedIn1 = (o.tile1 == p_tile1 || o.tile1 == p_tile2);
						bool involvedIn2 = (o.tile2 == p_tile1 || o.tile2 == p_tile2);
						if( involvedIn1 || involvedIn2 ) {
							bool mustUpdate = false;
							if( !involvedIn1 ) {
								staticBoard.restoreInstanceWithoutUpdatingMesh(o.tile1); 
								mustUpdate = true;
							}
							if( !involvedIn2 ) {
								staticBoard.restoreInstanceWithoutUpdatingMesh(o.tile2);
								mustUpdate = true;
							}
							if( mustUpdate ) {
								staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
							}
							o.resetState();
							o.gameObject.SetActive(false); 
						}
					}
					else if( o.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED ) {
						// Simple tile is the only opaque that can be over a non association tile
						// it must be canceled
						if( o.tile1 == p_tile1 || o.tile1 == p_tile2  ) {
							o.resetState();
							o.gameObject.SetActive(false);
						}
					}
					else {
						// Any other event kind on an active opaque board is reported but left
						// running.
						Debug.LogError("TilesBahaviour.OnMahjongEvent: Unexpected behavior");
					}
				}
				else if( p_isAdvice ) {
					// Advice and Simple Tiles are the only opaques the can coexist
					// if one of the tile is the second tile of the Advice, kill it
					if( o.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED ) {
						if( o.tile1 == p_tile1 || o.tile1 == p_tile2  ) {
							o.resetState();
							o.gameObject.SetActive(false);
						}
					}
				}
				else if( p_isPartiallySelected ) {
					if( o.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE ) {
						// When the tile is already shown by an active advice board, specialCase
						// skips creating a second board for it.
						if( o.tile1 == p_tile1 || o.tile2 == p_tile1  ) {
							specialCase = true;
								Debug.Log("event canceled");
						}
					}
				}
				else if( p_isUndo ) {
					// NOTHING - will do the pair animation for both Association and Advice
				}
			}
		}
			
		for( int i = 0; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN; ++i ) {
			MahjongRenderingComponent t = this.dynamicBoardsTransparents[i];	
			// An undo matching a running association (pair in either order) restores both tiles at
			// once and frees that board instead of starting an undo animation.
			if( t.gameObject.activeSelf && p_isUndo && t.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION ) {
				if (t.tile1 == p_tile1 && t.tile2 == p_tile2 || t.tile1 == p_tile2 && t.tile2 == p_tile1) {
					staticBoard.restoreInstanceWithoutUpdatingMesh(t.tile1);
					staticBoard.restoreInstanceWithoutUpdatingMesh(t.tile2);					
					staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
					t.resetState();
					t.gameObject.SetActive(false);
					specialCase = true;
				}
			}
		}
		
		if( !specialCase ) {
			
			MahjongRenderingComponent w = null;
			if( p_isAssociation || p_isAdvice || p_isPartiallySelected || p_isUndo ) {
				// association boards use the transparent superior array
				if( p_isAssociation || p_isUndo ) {
	        		for( int i = 0; i < MahjongManager.MAX_TILE_ASOC_ON_SCREEN; ++i ) {
	        			if( !dynamicBoardsTransparents[i].gameObject.activeSelf ) {
	        				w = dynamicBoardsTransparents[i];
	        				break;
	        			}
	        		}
	        	}
	        	// Both advice and partially selected use the opaque inferior array 
	        	else if( p_isAdvice || p_isPartiallySelected ) {
	        		for( int i = 0; i < MahjongManager.MAX_ADVICE_ON_SCREEN; ++i ) {
	        			if( !dynamicBoardsOpaques[i].gameObject.activeSelf ) {
	        				w = dynamicBoardsOpaques[i];
	        				break;
	        			}
	        		}
	        	}
				// With no free board, an association still hides its tiles and an undo still shows
				// them, just without animation; advice and partial selection are dropped.
				if( w == null ) {
					// The board is full, destroy the two tiles to 'materialize' the transition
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
					else {
						Debug.LogWarning("No room into tiles dynamic containers to insert Advice");
					}
					return;
				}
				
				// The dynamic board now draws these tiles; the off delegates restore them on the
				// parent later.
				staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile1);
				staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile2);					
				staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
				
				w.resetState();
				w.tile1 = p_tile1;
				w.tile2 = p_tile2;
				w.timeOfCreation = MahjongManager.Instance.GetCurrentTime();
				float dX = MahjongManager.Instance.l_xInc;
				float dY = MahjongManager.Instance.l_yInc;
				float dZ = MahjongManager.Instance.l_zInc;
				float xStart = MahjongManager.Instance.l_xStart;
				float yStart = MahjongManager.Instance.l_yStart;
				float zStart = MahjongManager.Instance.l_zStart;
				float xLocal;
				float yLocal;
				float zLocal;
				
				// Uses the same formula as FillStaticBoardInstances, so the copy overlays the
				// static tile exactly. Example: grid x = 3 gives xStart + 3*dX.
				xLocal = xStart + dX*MG.getXOfTileAt(p_tile1);
				yLocal = yStart + dY*MG.getYOfTileAt(p_tile1);
				zLocal = zStart + dZ*MG.getZOfTileAt(p_tile1);
				w.addInstanceWithoutUpdatingMesh(MG, p_tile1, 0, 
					new Vector3(xLocal,yLocal,zLocal),
					new MahjongRenderingComponent.UpdateBoardRenderingComponentsUVs(updateBoardRenderingComponentsUVs)
				);
				
				if( !p_isPartiallySelected ) {
					xLocal = xStart + dX*MG.getXOfTileAt(p_tile2);
					yLocal = yStart + dY*MG.getYOfTileAt(p_tile2);
					zLocal = zStart + dZ*MG.getZOfTileAt(p_tile2);					
					w.addInstanceWithoutUpdatingMesh(MG, p_tile2, 1,
						new Vector3(xLocal,yLocal,zLocal),
						new MahjongRenderingComponent.UpdateBoardRenderingComponentsUVs(updateBoardRenderingComponentsUVs)
					);
				}
				w.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
				// fade-out transition starts transparent, fade-in transition starts opaque
				w.material.color = new Color(DIFFUSE_COLOR.r,DIFFUSE_COLOR.g,DIFFUSE_COLOR.b,p_isUndo?0:1);
				w.gameObject.SetActive(true);
				if( p_isAssociation ) {
					w.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION;
				}
				else if ( p_isAdvice ) {
					w.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE;
					// Stores each tile's base depth for delegateAdviceOnUpdate. Vertex 12 is the
					// first vertex of instance 1, since each instance has 12 vertices; userFloat3
					// keeps dZ as the lift unit.
					w.userFloat1 = w.vertices[0].z;
					w.userFloat2 = w.vertices[12].z;
					w.userFloat3 = dZ;
				}				
				else if( p_isUndo ) {
					w.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_UNDO;
				}
				else if( p_isPartiallySelected ) {
					w.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED;
				}				
			}					
		}
	}
	
	/// <summary>
	/// Frees every board and nulls the arrays, which makes Update idle. Clearing isInitialized
	/// makes the next init message rebuild everything.
	/// </summary>
	public void OnDestroyObjects()
	{
		if (this.dynamicBoardsOpaques != null)
		{
			for (int i = 0, count = this.dynamicBoardsOpaques.Length; i < count; ++i)
			{
				this.dynamicBoardsOpaques[i].freeMemory();
				this.dynamicBoardsOpaques[i] = null;
			}
			this.dynamicBoardsOpaques = null;
		}
		
		if (this.dynamicBoardsTransparents != null)
		{
			for (int i = 0, count = this.dynamicBoardsTransparents.Length; i < count; ++i)
			{
				this.dynamicBoardsTransparents[i].freeMemory();
				this.dynamicBoardsTransparents[i] = null;
			}
			this.dynamicBoardsTransparents = null;
		}
		
		if (this.dynamicBoardsCombos != null)
		{
			for (int i = 0, count = this.dynamicBoardsCombos.Length; i < count; ++i)
			{
				this.dynamicBoardsCombos[i].freeMemory();
				this.dynamicBoardsCombos[i] = null;
			}
			this.dynamicBoardsCombos = null;
		}
		
		if (this.staticBoard != null)
		{
			staticBoard.freeMemory();
            staticBoard = null;
		}
		isInitialized = false;
	}
	
	/// <summary>
	/// Builds one tile centered on the origin. Quad 0 is the front face (2dx by 2dy, at z=0, normal
	/// -z). Quad 1 extrudes the +x edge back by dz, and quad 2 extrudes the +y edge back by dz.
	/// Instance positions are added per board.
	/// </summary>
	void FillStaticArrays() {
		
		//Descrición dos vértices para formar o cubo.
		for( int i = 0; i < 4; ++i ) {
			arrayNormalsTilesStatic[i].Set( 0, 0, -1);
		}
		for( int i = 4; i < 8; ++i ) {
			arrayNormalsTilesStatic[i].Set(1, 0, 0);
		}
		for( int i = 8; i < 12; ++i ) {
			arrayNormalsTilesStatic[i].Set(0, -1, 0);
		}
		
		for( int i = 0; i < 12; ++i ) {
			arrayColorsTilesStatic[i] = new Color32(255,255,255,255);
		}
		
		// 0 - top-left 	1 - top-right
		// 2 - bottom-left 	3 - bottom-right
		float dx = MahjongManager.Instance.l_xInc;
		float dy = MahjongManager.Instance.l_yInc;
		float dz = MahjongManager.Instance.l_zInc;
		arrayVerticesTilesStatic[0].Set(-dx,dy,0);
		arrayVerticesTilesStatic[1].Set(dx,dy,0);
		arrayVerticesTilesStatic[2].Set(-dx,-dy,0);
		arrayVerticesTilesStatic[3].Set(dx,-dy,0);
		
		// Vector3 is a struct, so each copy can have its z changed without altering the source
		// vertex.
		arrayVerticesTilesStatic[4] = arrayVerticesTilesStatic[1];
		arrayVerticesTilesStatic[5] = arrayVerticesTilesStatic[1];
		arrayVerticesTilesStatic[5].z -= dz;
		arrayVerticesTilesStatic[6] = arrayVerticesTilesStatic[3];
		arrayVerticesTilesStatic[7] = arrayVerticesTilesStatic[3];
		arrayVerticesTilesStatic[7].z -= dz;
		
		arrayVerticesTilesStatic[8] = arrayVerticesTilesStatic[0];
		arrayVerticesTilesStatic[9] = arrayVerticesTilesStatic[0];
		arrayVerticesTilesStatic[9].z -= dz;
		arrayVerticesTilesStatic[10] = arrayVerticesTilesStatic[1];
		arrayVerticesTilesStatic[11] = arrayVerticesTilesStatic[1];
		arrayVerticesTilesStatic[11].z -= dz;
		
		//Descrición do orde dos triángulos que forman o cubo.
		arrayTrianglesTilesStatic[0] = 0; arrayTrianglesTilesStatic[1] = 2; arrayTrianglesTilesStatic[2] = 1;
		arrayTrianglesTilesStatic[3] = 1; arrayTrianglesTilesStatic[4] = 2; arrayTrianglesTilesStatic[5] = 3;
		
		arrayTrianglesTilesStatic[6] = 4; arrayTrianglesTilesStatic[7] = 6; arrayTrianglesTilesStatic[8] = 5;
		arrayTrianglesTilesStatic[9] = 5; arrayTrianglesTilesStatic[10] = 6; arrayTrianglesTilesStatic[11] = 7;
		
		arrayTrianglesTilesStatic[12] = 8; ; arrayTrianglesTilesStatic[13] = 10; arrayTrianglesTilesStatic[14] = 9;
		arrayTrianglesTilesStatic[15] = 9; arrayTrianglesTilesStatic[16] = 10; arrayTrianglesTilesStatic[17] = 11;		
	}
	
	#region NESTED FUNCTIONS
	/// <summary>
	/// Lifts both tiles along z by 3*dZ*|sin(pi*coef)|, which is zero at coef 0 and 1 and peaks at
	/// coef 0.5 with a lift of 3*dZ. Front-face vertices get zPhase and back-edge vertices (5, 7,
	/// 9, 11 and their +12 twins) get zPhase - dZ, matching the template. It writes 24 vertices, so
	/// the board must hold two instances.
	/// </summary>
	private static void delegateAdviceOnUpdate( float p_coef, Material p_material, 
				MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
				MahjongGrid p_mahjongGrid) {
		const float MAX_INCREASE = 3;
		float zUserFloat = p_currentBoard.userFloat3;
		float zInitialInc = (MAX_INCREASE * Mathf.Abs((float)System.Math.Sin(p_coef * System.Math.PI))) * zUserFloat;
		
		float zPhase1 = zInitialInc + p_currentBoard.userFloat1;
		float zPhase2 = zInitialInc + p_currentBoard.userFloat2;
		
		p_currentBoard.vertices[0].z = zPhase1;
		p_currentBoard.vertices[1].z = zPhase1;
		p_currentBoard.vertices[2].z = zPhase1;
		p_currentBoard.vertices[3].z = zPhase1;
		p_currentBoard.vertices[4].z = zPhase1;
		p_currentBoard.vertices[5].z = zPhase1 - zUserFloat;
		p_currentBoard.vertices[6].z = zPhase1;
		p_currentBoard.vertices[7].z = zPhase1 - zUserFloat;
		p_currentBoard.vertices[8].z = zPhase1;
		p_currentBoard.vertices[9].z = zPhase1 - zUserFloat;
		p_currentBoard.vertices[10].z = zPhase1;
		p_currentBoard.vertices[11].z = zPhase1 - zUserFloat;
		
		p_currentBoard.vertices[12].z = zPhase2;
		p_currentBoard.vertices[13].z = zPhase2;
		p_currentBoard.vertices[14].z = zPhase2;
		p_currentBoard.vertices[15].z = zPhase2;
		p_currentBoard.vertices[16].z = zPhase2;
		p_currentBoard.vertices[17].z = zPhase2 - zUserFloat;
		p_currentBoard.vertices[18].z = zPhase2;
		p_currentBoard.vertices[19].z = zPhase2 - zUserFloat;
		p_currentBoard.vertices[20].z = zPhase2;
		p_currentBoard.vertices[21].z = zPhase2 - zUserFloat;
		p_currentBoard.vertices[22].z = zPhase2;
		p_currentBoard.vertices[23].z = zPhase2 - zUserFloat;
		
		p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
		
		p_material.SetColor("_Color", DIFFUSE_COLOR);
	}
	/// <summary>
	/// Plays the same lift. At coef 0 or below, it restores the tiles that were not associated in
	/// the meantime.
	/// </summary>
	private static void delegateAdviceOffUpdate( float p_coef, Material p_material, 
			MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
			MahjongGrid p_mahjongGrid) {		
		delegateAdviceOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid);
		if( p_coef <= 0 ) {
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile1) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);	
			}
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile2) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);	
			}
			p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
		}
	}
	/// <summary>
	/// Alpha stays 1 until coef 0.66, then falls by 6 per unit of coef and reaches 0 near coef
	/// 0.827. Example: coef 0.75 gives 1 - 0.09*6 = 0.46.
	/// </summary>
	private static void delegateAssociatedOnUpdate( float p_coef, Material p_material, 
				MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
				MahjongGrid p_mahjongGrid) {
		Color c = p_material.color;
		c.a = System.Math.Max(0.0f,1.0f - (Mathf.Max(0.66f,p_coef)  - 0.66f) * 6.00f);
		p_material.color = c;			
	}
	
	private static void delegateAssociatedOffUpdate( float p_coef, Material p_material, 
			MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
			MahjongGrid p_mahjongGrid) {
		delegateAssociatedOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, p_child, p_mahjongGrid);
	}
	
	/// <summary>
	/// Alpha follows the coefficient linearly, so a board created at alpha 0 fades in as coef
	/// rises.
	/// </summary>
	private static void delegateUndoOnUpdate( float p_coef, Material p_material, 
				MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
				MahjongGrid p_mahjongGrid) {
		Color c = p_material.color;
		c.a = p_coef;
		p_material.color = c;	
	}
	
	/// <summary>
	/// On completion (coef at least 1), shows the pair again on the parent, skipping any tile the
	/// grid now marks as associated so it stays hidden.
	/// </summary>
	private static void delegateUndoOffUpdate( float p_coef, Material p_material, 
			MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
			MahjongGrid p_mahjongGrid) {
		delegateUndoOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, p_child, p_mahjongGrid);
		if( p_coef >= 1 ) {
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile1) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);	
			}
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile2) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);	
			}
			p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
		}
	}
		
	/// <summary>
	/// Fades with the coefficient and, while the current Y differs from the target, eases the pair
	/// toward the target over TIME_FOR_COMBO_TRANSITION.
	/// </summary>
	private static void delegateComboOnUpdate( float p_coef, Material p_material, 
				MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
				MahjongGrid p_mahjongGrid) {
		p_material.color = new Color(1, 1, 1, p_coef);
		
		// Handle animation sections where the combos must move
		float y = p_currentBoard.userFloat4;
		float currentY = p_currentBoard.userFloat5;
		
		if( currentY != y ) {
			float timeStamp = Mathf.Min(p_currentBoard.userFloat6 + Time.deltaTime, TIME_FOR_COMBO_TRANSITION);
			p_currentBoard.userFloat6 = timeStamp;
			
			// Stop
			if( timeStamp >= TIME_FOR_COMBO_TRANSITION ) {
				// At the full duration, currentY is forced to the target, so the change passed to
				// the easing curve is zero.
				currentY = y;	
				p_currentBoard.userFloat5 = currentY;
			}

			float x = p_currentBoard.userFloat1;
			float yComboInc = EasingCurves.easeInQuad(timeStamp, currentY, y-currentY, TIME_FOR_COMBO_TRANSITION); 
			p_currentBoard.userFloat5 = yComboInc;
			float z = p_currentBoard.userFloat3;
			
			p_currentBoard.UpdateInstancePosition(0, new Vector3(x, yComboInc, z));
			p_currentBoard.UpdateInstancePosition(1, new Vector3(x, yComboInc, z-MahjongManager.Instance.l_zInc));
			p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
		}
	}
	
	/// <summary>
	/// Reuses the undo alpha ramp without the tile restore.
	/// </summary>
	private static void delegateComboOffUpdate( float p_coef, Material p_material, 
			MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
			MahjongGrid p_mahjongGrid) {
		delegateUndoOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, p_child, p_mahjongGrid);
	}
	
	private static void delegatePartiallySelectedOnUpdate( float p_coef, Material p_material, 
				MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
				MahjongGrid p_mahjongGrid) {
		
		// Saturates at coef 0.1, so the color moves from the first RGB set to a slightly darker
		// one over the first tenth of the animation and then holds.
		float colorCoef = Mathf.Min(1.0f,p_coef*10.0f);

		float redColor = 0.17617188f - colorCoef * 0.016015634f;
		float greenColor = 0.6058594f - colorCoef * 0.05507815f;
		float blueColor = 0.21054688f - colorCoef * 0.019140631f;		
		
		p_material.SetColor("_Color", new Color(redColor, greenColor, blueColor,1));
		// Marks that the on phase ran, which arms the single pass in the off delegate.
		p_currentBoard.userFloat5 = 1; // Max for annimation decrease
	}
	
		
	private static void delegatePartiallySelectedOffUpdate( float p_coef, Material p_material, 
			MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child,
			MahjongGrid p_mahjongGrid) {
		// This if restricts the change to the first onUpdate done
		if( p_currentBoard.userFloat5 != 0 ) {
			p_currentBoard.userFloat5 = 0; // end of annimation
			
			if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile1) ) {
				p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
				p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
			}
			
			p_material.SetColor("_Color", DIFFUSE_COLOR);
		}
	}
	
	/// <summary>
	/// Writes 12 consecutive UVs starting at p_instanceIndex, in the template's vertex order. Bit 0
	/// of the layer shifts u by half and bit 1 shifts v by half, so layers 0 to 3 pick the four
	/// quadrants and layer 4 repeats layer 0. Example: layer 3 shifts both u and v by 0.5.
	/// </summary>
	private static void updateBoardRenderingComponentsUVs( 
				MahjongGrid p_mahjongGrid, int p_tileIndex, int p_instanceIndex, 
				Vector2[] p_diffuse, Vector2[] p_bump, Vector4[] p_tangent) {
		int zCoord = p_mahjongGrid.getZOfTileAt(p_tileIndex);
		float xShift = ((zCoord&1) == 0) ? 0.0f : (128.0f/256);
		float yShift = ((zCoord&2) == 0) ? 0.0f : (128.0f/256);
		p_diffuse[p_instanceIndex].Set(U1 + xShift,V1 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U3 + xShift,V3 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U1 + xShift,V2 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U2 + xShift,V2 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U3 + xShift,V3 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U4 + xShift,V3 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U3 + xShift,V4 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U4 + xShift,V4 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U5 + xShift,V5 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U6 + xShift,V5 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U5 + xShift,V6 + yShift);
         p_diffuse[ ++p_instanceIndex].Set(U6 + xShift,V6 + yShift);
	}
	
	/// <summary>
	/// Every slot below the grid's tile count that is not associated gets an instance at its world
	/// position. All other slots are degenerated.
	/// </summary>
	private void FillStaticBoardInstances( MahjongGrid p_mahjongGrid ) {
		// The cache lists centers only for shown tiles, in tile order, so its index matches the
		// tile index only while no lower tile is associated.
		MahjongManager.Instance.tilesWorldCenterCache.Clear();
		int count = p_mahjongGrid.getCountOfTiles();
		float dX = MahjongManager.Instance.l_xInc;
		float dY = MahjongManager.Instance.l_yInc;
		float dZ = MahjongManager.Instance.l_zInc;
		float xStart = MahjongManager.Instance.l_xStart;
		float yStart = MahjongManager.Instance.l_yStart;
		float zStart = MahjongManager.Instance.l_zStart;
		for( int i = 0; i < MahjongGrid.MAX_TILES_PER_BOARD; ++i ) {
			if( i < count && !p_mahjongGrid.isTileAssociated(i) ) {
				float xLocal = xStart + dX*p_mahjongGrid.getXOfTileAt(i);
				float yLocal = yStart + dY*p_mahjongGrid.getYOfTileAt(i);
				float zLocal = zStart + dZ*p_mahjongGrid.getZOfTileAt(i);
				
                staticBoard.addInstanceWithoutUpdatingMesh(p_mahjongGrid, i ,i,
					new Vector3(xLocal, yLocal, zLocal),
					new MahjongRenderingComponent.UpdateBoardRenderingComponentsUVs(updateBoardRenderingComponentsUVs)
				);
				MahjongManager.Instance.tilesWorldCenterCache.Add(new Vector3(xLocal, yLocal, zLocal));
			}
			else {
				staticBoard.degenerateInstanceWithoutUpdatingMesh(i);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Returns the static board's vertex array, or null before initialization.
	/// </summary>
	public Vector3[] GetStaticBoardPositionsData() {
		Vector3[] returnValue = null;
		if (this.staticBoard != null) {
			returnValue = this.staticBoard.vertices;
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// Uploads vertex changes made through GetStaticBoardPositionsData; it needs the static board
	/// to exist.
	/// </summary>
	public void ForceStaticBoardToUpdateMesh() {
		this.staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
	}
}
