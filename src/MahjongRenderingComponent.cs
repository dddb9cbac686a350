/*
 * One mesh, on a child object of a board renderer, that holds up to a given number of instances
 * of one small block of vertices (a tile box, a symbol or overlay quad). An instance is the block
 * moved to its position, with the UVs its renderer's writer gives; a removed instance keeps its
 * vertices and gets degenerate triangles. The arrays are written to the mesh on updateMesh.
 * A board showing an event (eventConcerned) runs the event's on callback with the seconds since
 * timeOfCreation, then its off callback with a coefficient that goes from 1 down to 0 in a
 * second, and then hides itself. A selection stays on while its tile is selected in the grid; an association
 * ends with its on phase, since its off callback reverses it, which only an undo does.
 */
using UnityEngine;

public class MahjongRenderingComponent {

	public enum UpdateMesh { FULL, VERTICIES, TRIANGLES, DIFFUSE }

	/// <summary>Fills the UVs (and bump UVs and tangents) of the block that starts at vertex p_instanceIndex.</summary>
	public delegate void UpdateBoardRenderingComponentsUVs( MahjongGrid p_mahjongGrid, int p_tileIndex, int p_instanceIndex,
		Vector2[] p_diffuse, Vector2[] p_bump, Vector4[] p_tangent );

	/// <summary>An event's on or off callback, p_currentBoard being the board that shows the event.</summary>
	public delegate void EventOnUpdating( float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard,
		MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid );

	// Seconds of a coefficient of 1: the length of a timed event's on phase, and of every off phase
	const float EVENT_DURATION = 1f;

	public GameObject gameObject;
	public Material material;
	public Vector3[] vertices;
	public Vector2[] diffuse;
	public Vector2[] bump;
	public Vector4[] tangents;

	public int tile1 = -1;
	public int tile2 = -1;
	public float timeOfCreation;
	public MahjongGrid.BoardEvent eventConcerned;
	public float userFloat1, userFloat2, userFloat3, userFloat4, userFloat5, userFloat6, userFloat7;
	/// <summary>Set by a renderer whose callback activates the board itself.</summary>
	public bool isReadyToBeActivated;
	/// <summary>The board runs its callbacks even while inactive.</summary>
	public bool isManageActiveToFalse;

	MahjongRenderingComponent parentBoard;
	MahjongRenderingComponent child;
	Mesh mesh;
	Vector3[] normals;
	Color32[] colors;
	int[] triangles;
	Vector3[] verticesOfInstance;
	int[] trianglesOfInstance;
	int verticesPerInstance;
	int indicesPerInstance;
	bool withTangent;
	// Indexed by getIndexOfEvent: advice, association, full selection, partial selection, undo, combo
	EventOnUpdating[] onUpdates;
	EventOnUpdating[] offUpdates;
	bool isRunning;
	bool isOff;
	MahjongGrid.BoardEvent runningEvent;
	float timeOfOff;

	public MahjongRenderingComponent( MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_child ) {
		parentBoard = p_parentBoard;
		child = p_child;
	}

	/// <summary>
	/// Builds the child object of p_parent with room for p_maxInstances copies of the block given by
	/// p_vertices, p_normals, p_colors and p_triangles (p_trianglesPerInstance triangles over
	/// p_verticesPerInstance vertices), every instance removed until it is added. The callers pass
	/// no UV templates (p_diffuse, p_bump, p_tangents): the UV writer fills each instance.
	/// </summary>
	public void createGameObject( string p_name, Material p_material, GameObject p_parent,
			int p_maxInstances, int p_trianglesPerInstance, int p_verticesPerInstance, bool p_withTangent,
			Vector3[] p_vertices, Vector3[] p_normals, Color32[] p_colors,
			Vector2[] p_diffuse, Vector2[] p_bump, Vector4[] p_tangents, int[] p_triangles,
			EventOnUpdating p_adviceOnUpdate, EventOnUpdating p_adviceOffUpdate,
			EventOnUpdating p_associationOnUpdate, EventOnUpdating p_associationOffUpdate,
			EventOnUpdating p_fullySelectedOnUpdate, EventOnUpdating p_fullySelectedOffUpdate,
			EventOnUpdating p_partiallySelectedOnUpdate, EventOnUpdating p_partiallySelectedOffUpdate,
			EventOnUpdating p_undoOnUpdate, EventOnUpdating p_undoOffUpdate,
			EventOnUpdating p_comboOnUpdate, EventOnUpdating p_comboOffUpdate ) {
		int l_vertexCount = p_maxInstances * p_verticesPerInstance;
		verticesPerInstance = p_verticesPerInstance;
		indicesPerInstance = p_trianglesPerInstance * 3;
		verticesOfInstance = p_vertices;
		trianglesOfInstance = p_triangles;
		withTangent = p_withTangent;
		vertices = new Vector3[l_vertexCount];
		normals = new Vector3[l_vertexCount];
		colors = new Color32[l_vertexCount];
		diffuse = new Vector2[l_vertexCount];
		bump = new Vector2[l_vertexCount];
		tangents = new Vector4[l_vertexCount];
		triangles = new int[p_maxInstances * indicesPerInstance];
		for ( int i = 0; i < l_vertexCount; i++ ) {
			vertices[i] = p_vertices[i % p_verticesPerInstance];
			normals[i] = p_normals[i % p_verticesPerInstance];
			colors[i] = p_colors[i % p_verticesPerInstance];
		}
		onUpdates = new EventOnUpdating[] { p_adviceOnUpdate, p_associationOnUpdate, p_fullySelectedOnUpdate,
			p_partiallySelectedOnUpdate, p_undoOnUpdate, p_comboOnUpdate };
		offUpdates = new EventOnUpdating[] { p_adviceOffUpdate, p_associationOffUpdate, p_fullySelectedOffUpdate,
			p_partiallySelectedOffUpdate, p_undoOffUpdate, p_comboOffUpdate };

		mesh = new Mesh( );
		material = p_material;
		gameObject = new GameObject( p_name, typeof( MeshRenderer ), typeof( MeshFilter ) );
		gameObject.transform.parent = p_parent.transform;
		gameObject.GetComponent<MeshFilter>( ).mesh = mesh;
		gameObject.renderer.material = material;
		gameObject.layer = p_parent.layer;
		updateMesh( UpdateMesh.FULL );
	}

	/// <summary>Clears what the last event left: tiles, user values, flags, and every instance is removed.</summary>
	public void resetState( ) {
		tile1 = -1;
		tile2 = -1;
		userFloat1 = userFloat2 = userFloat3 = userFloat4 = userFloat5 = userFloat6 = userFloat7 = 0;
		isReadyToBeActivated = false;
		isManageActiveToFalse = false;
		isRunning = false;
		System.Array.Clear( triangles, 0, triangles.Length );
	}

	public void freeMemory( ) {
		Object.Destroy( mesh );
		Object.Destroy( material );
		Object.Destroy( gameObject );
		gameObject = null;
		mesh = null;
		material = null;
		vertices = normals = null;
		diffuse = bump = null;
		tangents = null;
		colors = null;
		triangles = null;
	}

	/// <summary>Runs the callback of the current phase of the event; called each frame.</summary>
	public void updateCurrentState( MahjongGrid p_mahjongGrid ) {
		if ( gameObject == null || ( gameObject.activeSelf == false && isManageActiveToFalse == false ) ) {
			return;
		}
		float l_now = MahjongManager.Instance.GetCurrentTime( );
		// A new event on a running board (a selection becoming an association) starts over
		if ( isRunning == false || runningEvent != eventConcerned ) {
			if ( isRunning ) {
				timeOfCreation = l_now;
			}
			isRunning = true;
			isOff = false;
			runningEvent = eventConcerned;
		}
		int l_index = getIndexOfEvent( );
		float l_coef = ( l_now - timeOfCreation ) / EVENT_DURATION;
		// A timed event is on for a coefficient under 1; a selection (2 and 3) while its tile is the grid's selected one
		if ( isOff == false && ( ( l_index == 2 || l_index == 3 ) ? p_mahjongGrid.getSelectedTile( ) == tile1 : l_coef < 1 ) ) {
			runUpdate( onUpdates[l_index], l_coef, p_mahjongGrid );
			return;
		}
		// An association (1) ends without its off phase
		if ( l_index != 1 ) {
			if ( isOff == false ) {
				isOff = true;
				timeOfOff = l_now;
			}
			float l_offCoef = Mathf.Max( 0, 1 - ( l_now - timeOfOff ) / EVENT_DURATION );
			runUpdate( offUpdates[l_index], l_offCoef, p_mahjongGrid );
			if ( l_offCoef > 0 ) {
				return;
			}
		}
		resetState( );
		gameObject.SetActive( false );
	}

	int getIndexOfEvent( ) {
		switch ( eventConcerned ) {
			case MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE: return 0;
			case MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION: return 1;
			case MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION_2: return 1;
			case MahjongGrid.BoardEvent.BOARD_EVENT_NEW_SELECTION: return 2;
			case MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED: return 3;
			case MahjongGrid.BoardEvent.BOARD_EVENT_UNDO: return 4;
		}
		return 5;
	}

	void runUpdate( EventOnUpdating p_update, float p_coef, MahjongGrid p_mahjongGrid ) {
		if ( p_update != null ) {
			p_update( p_coef, material, parentBoard, this, child, p_mahjongGrid );
		}
	}

	public void updateMesh( UpdateMesh p_what ) {
		switch ( p_what ) {
			case UpdateMesh.VERTICIES:
				mesh.vertices = vertices;
				mesh.RecalculateBounds( );
				break;
			case UpdateMesh.TRIANGLES:
				mesh.triangles = triangles;
				break;
			case UpdateMesh.DIFFUSE:
				mesh.uv = diffuse;
				break;
			default:
				// Clearing first, and then vertices before triangles, as ShadowBehaviour does
				mesh.Clear( );
				mesh.vertices = vertices;
				mesh.normals = normals;
				mesh.colors32 = colors;
				mesh.uv = diffuse;
				if ( withTangent ) {
					mesh.uv2 = bump;
					mesh.tangents = tangents;
				}
				mesh.triangles = triangles;
				mesh.RecalculateBounds( );
				break;
		}
	}

	/// <summary>Places instance p_instanceIndex at p_position, shows it and has p_uvWriter fill its UVs for tile p_tileIndex.</summary>
	public void addInstanceWithoutUpdatingMesh( MahjongGrid p_mahjongGrid, int p_tileIndex, int p_instanceIndex, Vector3 p_position,
			UpdateBoardRenderingComponentsUVs p_uvWriter ) {
		UpdateInstancePosition( p_instanceIndex, p_position );
		restoreInstanceWithoutUpdatingMesh( p_instanceIndex );
		p_uvWriter( p_mahjongGrid, p_tileIndex, p_instanceIndex * verticesPerInstance, diffuse, bump, tangents );
	}

	/// <summary>Removes the instance (on a static board, the tile's own) by making its triangles degenerate.</summary>
	public void degenerateInstanceWithoutUpdatingMesh( int p_tileIndex ) {
		System.Array.Clear( triangles, p_tileIndex * indicesPerInstance, indicesPerInstance );
	}

	public void restoreInstanceWithoutUpdatingMesh( int p_tileIndex ) {
		for ( int i = 0; i < indicesPerInstance; i++ ) {
			triangles[p_tileIndex * indicesPerInstance + i] = trianglesOfInstance[i] + p_tileIndex * verticesPerInstance;
		}
	}

	public void UpdateInstanceColor( int p_instanceIndex, Color32 p_color ) {
		for ( int i = 0; i < verticesPerInstance; i++ ) {
			colors[p_instanceIndex * verticesPerInstance + i] = p_color;
		}
	}

	public void UpdateInstancePosition( int p_instanceIndex, Vector3 p_position ) {
		for ( int i = 0; i < verticesPerInstance; i++ ) {
			vertices[p_instanceIndex * verticesPerInstance + i] = verticesOfInstance[i] + p_position;
		}
	}
}
