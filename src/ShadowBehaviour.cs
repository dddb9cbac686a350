/*
 * Builds and shows the shadows cast by board tiles as one combined quad mesh with a fixed-size
 * buffer. Messages drive it: the initialize message creates the buffers, material and child object
 * once, the theme message swaps the texture, and the compute-shadows message rebuilds the mesh
 * from the grid in MahjongManager. Each tile's 16-bit shadow mask holds four 4-bit fields, one per
 * cell around the tile, and each non-zero field picks a texture cell from the UV tables. Update
 * fades the material's alpha, and the grid-ready message restarts that fade after a one-second
 * hold at zero.
 */
using System;
using UnityEngine;

public class ShadowBehaviour : MonoBehaviour, IRendering, IMessageObserver
{
	#region CONSTANT_VARIABLES
	private const float UV_INC_WITH_TEXTURE_INNER_SPACE = 0.06640625f;
	private const float UV_WIDTH = 0.0625f;
	#endregion
	
	#region MY_VARIABLES
	/// <summary>
	/// Origins of texture cells indexed by a mask field, paired with UV_SHADOWS_V; entry 0 is never
	/// read because zero fields are skipped. For example, field 3 gives origin (0.0664, 0.0664), so
	/// its quad samples U and V from 0.0664 to 0.1289. The step is 0.00390625 wider than UV_WIDTH,
	/// so neighbouring cells do not overlap.
	/// </summary>
	public readonly float[] UV_SHADOWS_U = {0, 0, 0, UV_INC_WITH_TEXTURE_INNER_SPACE, UV_INC_WITH_TEXTURE_INNER_SPACE, 
		2*UV_INC_WITH_TEXTURE_INNER_SPACE, 3*UV_INC_WITH_TEXTURE_INNER_SPACE, 2*UV_INC_WITH_TEXTURE_INNER_SPACE};
	
	public readonly float[] UV_SHADOWS_V = {0, 0, UV_INC_WITH_TEXTURE_INNER_SPACE, UV_INC_WITH_TEXTURE_INNER_SPACE, 0, 0, 0, UV_INC_WITH_TEXTURE_INNER_SPACE};
	
	//maximun number of shadows that will be needed
	//it's computed for having the biggest one: Classic board
	readonly int MAX_SHADOW_QUADS = 200;
	
	Shader shaderShadows;
	
	Vector3[] arrayVerticesShadowsStatic;
	Vector3[] arrayNormalsShadowsStatic;
	Vector2[] arrayUVDiffuseShadowsStatic;
	int[] arrayTrianglesShadowsStatic;
	
	Mesh meshShadowsStatic;
	Material materialShadowsStatic;
	GameObject gameObjectShadowsStatic;
	
	bool isInitialized;
	
	float elapsedTimeSinceShowShadows;
	#endregion

	#region IMessageObserver implementation
	/// <summary>
	/// Matches the exact runtime type, so a subclass of a handled message falls through every
	/// branch.
	/// </summary>
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		Type msgType = p_msg.GetType();

		if(msgType == typeof(MessageComputeNewGameShadows)) 
		{
			UpdateShadows();
		}
		else if(msgType == typeof(MessageInitializeGameComponents)) 
		{
			OnInitializeObjects();
		}
		else if(msgType == typeof(MessageUpdateObjectsUsingTheme)) 
		{
			OnAssignThemeToObjects();
		}
		else if(msgType == typeof(MessageDestroyGameObjects)) 
		{
			OnDestroyObjects();
		}
		else if(msgType == typeof(MessageMahjongGridReadyToBePlayed)) 
		{
			// Starting at -1 keeps alpha at 0 for one second before the sine ramp, and alpha is
			// zeroed here at once so no visible frame slips in before the next Update.
			elapsedTimeSinceShowShadows = -1.0f;
			
			if (materialShadowsStatic!=null)
			{
				materialShadowsStatic.SetColor("_Color", new Color(1,1,1,0));
			}
		}
	}
	#endregion
	
	#region MONOBEHAVIOUR_METHODS
	void Awake () 
	{
		// Only these four types are registered here, so the handler receives no other message from
		// this call.
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageUpdateObjectsUsingTheme));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageInitializeGameComponents));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageComputeNewGameShadows));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGridReadyToBePlayed));
	}

	void Start ()
	{
		
	}
	
	/// <summary>
	/// Eases alpha in as sin(pi/2 * t) over one second, then holds it at 1. For example, t = 0.5
	/// gives about 0.707. The field starts at 0, so the first second after load also fades in, and
	/// the colour is written every frame once the material exists.
	/// </summary>
	void Update()
	{
		float alphaValue=1.0f;
		
		if (elapsedTimeSinceShowShadows<1.0f)
		{
			elapsedTimeSinceShowShadows+=Time.deltaTime;
			
			if (elapsedTimeSinceShowShadows>=1.0f)
			{
				elapsedTimeSinceShowShadows=1.0f;
			}	
			
			if (elapsedTimeSinceShowShadows<0.0f)
			{
				alphaValue=0.0f;
			}
			else
			{
				alphaValue=Mathf.Sin(Mathf.PI*0.5f*elapsedTimeSinceShowShadows);
			}
		}
		
		if (materialShadowsStatic!=null)
		{
			materialShadowsStatic.SetColor("_Color", new Color(1,1,1,alphaValue));
		}
	}
	#endregion

	#region IRendering implementation
	/// <summary>
	/// Resources are created only on the first call. Later calls only reapply the theme texture.
	/// </summary>
	public void OnInitializeObjects ()
	{
		if (!isInitialized)
		{
			shaderShadows=Shader.Find("Transparent/VertexLit");
			
			// realserve memory for arrays
			arrayVerticesShadowsStatic = new Vector3[MAX_SHADOW_QUADS * 4];
			arrayNormalsShadowsStatic = new Vector3[MAX_SHADOW_QUADS * 4];
			arrayUVDiffuseShadowsStatic = new Vector2[MAX_SHADOW_QUADS * 4];
			arrayTrianglesShadowsStatic = new int[MAX_SHADOW_QUADS * 6];
			
			// Every normal faces -z and never changes, so normals are filled once here rather than
			// on each rebuild.
			for (int i=0; i<MAX_SHADOW_QUADS*4; i++)
			{
				arrayNormalsShadowsStatic[i].Set(0,0,-1);
			}
			
			meshShadowsStatic = new Mesh();
			
			materialShadowsStatic=new Material(shaderShadows);
			materialShadowsStatic.SetColor("_Color", Color.white);
			// This sits just above Unity's default transparent queue of 3000, so the shadows draw
			// after ordinary transparent objects.
			materialShadowsStatic.renderQueue=3012;
			
			gameObjectShadowsStatic=new GameObject("Static shadows", typeof(MeshRenderer), typeof(MeshFilter));
			
			gameObjectShadowsStatic.transform.parent=transform;
			gameObjectShadowsStatic.transform.Translate(0, 0, 0);
			
			gameObjectShadowsStatic.GetComponent<MeshFilter>().mesh=meshShadowsStatic;
			gameObjectShadowsStatic.renderer.material=materialShadowsStatic;
			
			// Using the parent's layer means cameras that cull by layer treat the shadows like the
			// board.
			gameObjectShadowsStatic.layer=gameObject.layer;
		}
		
		OnAssignThemeToObjects();
		
		isInitialized=true;
	}

	/// <summary>
	/// Needs materialShadowsStatic, which is only created in OnInitializeObjects.
	/// </summary>
	public void OnAssignThemeToObjects ()
	{
		Texture textureDiffuseShadows=ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_DIFFUSE);
		
		materialShadowsStatic.SetTexture("_MainTex", textureDiffuseShadows);
	}
	
	public void UpdateShadows()
	{
		MahjongManager mahjongManager=MahjongManager.Instance;
		
		MahjongGrid mahjongGrid=mahjongManager.mahjongGrid;
		
		float xInc=MahjongManager.Instance.l_xInc;
		float yInc=MahjongManager.Instance.l_yInc;
		float zInc=MahjongManager.Instance.l_zInc;
		
		// Fixed offsets move the shadow origin away from the tile layout origin, while the same
		// spacing as the tiles is kept.
		float xStart=MahjongManager.Instance.l_xStart-2.0f;
		float yStart=MahjongManager.Instance.l_yStart+2.0f;
		float zStart=MahjongManager.Instance.l_zStart-0.7f;
		
		int vertexCounter=0;
		
		int tilesCount=mahjongGrid.getCountOfTiles();
		
		int verticesMax=MAX_SHADOW_QUADS * 4;
		
		// The cap is checked only per tile, before that tile's quads are written.
		for (int i=0; i<tilesCount && vertexCounter<verticesMax; i++)
		{
			int shadowMask=mahjongGrid.getShadowMasks(i);
			
			if (shadowMask!=0)
			{
				// For example, 0x3010 gives mask0 = 3, mask1 = 0, mask2 = 1 and mask3 = 0, so this
				// tile adds two quads and 8 vertices.
				int mask0=(shadowMask & 0xF000)>>12;
				int mask1=(shadowMask & 0x0F00)>>8;
				int mask2=(shadowMask & 0x00F0)>>4;
				int mask3= shadowMask & 0x000F;
				
				float xPos=xStart+xInc*mahjongGrid.getXOfTileAt(i)-1;
				float yPos=yStart+yInc*mahjongGrid.getYOfTileAt(i)+1;
				float zPos=zStart+zInc*mahjongGrid.getZOfTileAt(i);
				
				float uvWidth=UV_WIDTH;

				// Each field covers one cell-sized quad next to the point (xPos, yPos): mask0 at x
				// offset -1 and y offset +1, mask1 at +1/+1, mask2 at -1/-1 and mask3 at +1/-1.
				// Vertices go low-y left, low-y right, high-y left, high-y right. V decreases as y
				// increases.
				if (mask0>0)
				{
					float uvOriginX=UV_SHADOWS_U[mask0];
					float uvOriginY=UV_SHADOWS_V[mask0];

					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX, uvOriginY+uvWidth); 
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos-xInc, yPos, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX+uvWidth, uvOriginY+uvWidth);
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos, yPos, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX, uvOriginY);				
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos-xInc, yPos+yInc, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX+uvWidth, uvOriginY);
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos, yPos+yInc, zPos);
				}
				
				if (mask1>0)
				{
					float uvOriginX=UV_SHADOWS_U[mask1];
					float uvOriginY=UV_SHADOWS_V[mask1];

					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX, uvOriginY+uvWidth); 
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos, yPos, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX+uvWidth, uvOriginY+uvWidth);
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos+xInc, yPos, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX, uvOriginY);				
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos, yPos+yInc, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX+uvWidth, uvOriginY);
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos+xInc, yPos+yInc, zPos);
				}
				
				if (mask2>0)
				{
					float uvOriginX=UV_SHADOWS_U[mask2];
					float uvOriginY=UV_SHADOWS_V[mask2];

					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX, uvOriginY+uvWidth); 
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos-xInc, yPos-yInc, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX+uvWidth, uvOriginY+uvWidth);
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos, yPos-yInc, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX, uvOriginY);				
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos-xInc, yPos, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX+uvWidth, uvOriginY);
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos, yPos, zPos);
				}
				
				if (mask3>0)
				{
					float uvOriginX=UV_SHADOWS_U[mask3];
					float uvOriginY=UV_SHADOWS_V[mask3];

					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX, uvOriginY+uvWidth); 
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos, yPos-yInc, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX+uvWidth, uvOriginY+uvWidth);
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos+xInc, yPos-yInc, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX, uvOriginY);				
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos, yPos, zPos);
					
					arrayUVDiffuseShadowsStatic[vertexCounter].Set(uvOriginX+uvWidth, uvOriginY);
					arrayVerticesShadowsStatic[vertexCounter++].Set(xPos+xInc, yPos, zPos);
				}
			}
		}
		
		// Quads were written in groups of 4 consecutive vertices, so quad i owns vertices 4i to
		// 4i+3.
		int quadCount=vertexCounter/4;
		
		// With 5 quads, vertexCounter is 20 and this index is 22. Unused slots repeat one index
		// six times, which makes zero-area triangles, so the triangle array keeps its full
		// MAX_SHADOW_QUADS * 6 length on every rebuild.
		int indexOfNothing=(vertexCounter-1)+3;
		
		for (int i=0; i<MAX_SHADOW_QUADS; i++)
		{
			int trianglesIndex=i*6;
			
			if (i<quadCount)
			{
				int verticesIndex=i*4;
				
				// Triangles (0,1,2) and (2,1,3) split the quad along the diagonal from vertex 1 to
				// vertex 2, with the same winding in both.
				arrayTrianglesShadowsStatic[trianglesIndex]=verticesIndex+0;
				arrayTrianglesShadowsStatic[trianglesIndex+1]=verticesIndex+1;
				arrayTrianglesShadowsStatic[trianglesIndex+2]=verticesIndex+2;
				arrayTrianglesShadowsStatic[trianglesIndex+3]=verticesIndex+2;
				arrayTrianglesShadowsStatic[trianglesIndex+4]=verticesIndex+1;
				arrayTrianglesShadowsStatic[trianglesIndex+5]=verticesIndex+3;
			}
			else
			{
				arrayTrianglesShadowsStatic[trianglesIndex]=indexOfNothing;
				arrayTrianglesShadowsStatic[trianglesIndex+1]=indexOfNothing;
				arrayTrianglesShadowsStatic[trianglesIndex+2]=indexOfNothing;
				arrayTrianglesShadowsStatic[trianglesIndex+3]=indexOfNothing;
				arrayTrianglesShadowsStatic[trianglesIndex+4]=indexOfNothing;
				arrayTrianglesShadowsStatic[trianglesIndex+5]=indexOfNothing;
			}
		}
		
		// Clearing first, and then setting vertices before triangles, stops Unity from checking
		// the new indices against the old vertex data. The vertex arrays always keep their full
		// length, and any data past vertexCounter is simply left unreferenced.
		meshShadowsStatic.Clear();
			
		meshShadowsStatic.vertices = arrayVerticesShadowsStatic;
		meshShadowsStatic.uv =  arrayUVDiffuseShadowsStatic;
        meshShadowsStatic.normals =  arrayNormalsShadowsStatic;
		meshShadowsStatic.triangles = arrayTrianglesShadowsStatic;
	}
	
	public void OnDestroyObjects ()
	{

	}
	#endregion
}
