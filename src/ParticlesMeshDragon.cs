/*
 * At start, calls initializeDragonVertices, then clears the attached MeshFilter's mesh and assigns
 * it the vertices array.
 */
using UnityEngine;

public class ParticlesMeshDragon : MonoBehaviour
{
	private Vector3[] vertices;

	// Use this for initialization
	void Start ()
	{

		initializeDragonVertices();

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		// Clearing first drops the old triangles, so they cannot index past the new vertex count.
		mesh.Clear();
		mesh.vertices = vertices;
	}

	void Update ()
	{
	
	}

	private void initializeDragonVertices()
	{
	}
}
