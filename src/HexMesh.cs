/*
 * Builds one shared mesh and a matching collider for a set of cells. Triangulate(Cell[]) clears
 * the buffers and emits six triangles per cell around its local position, raised for mountains and
 * lowered for water. It then uploads the vertices and triangles and gives the mesh to the
 * collider, so raycasts hit the new shape.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class HexMesh : MonoBehaviour
{
	private Mesh hexMesh;
	private List<Vector3> vertices;
	private List<int> triangles;
	private List<Color> colors;
	private MeshCollider meshCollider;

	void Awake()
	{
		GetComponent<MeshFilter>().mesh = hexMesh = new Mesh();
        meshCollider = gameObject.AddComponent<MeshCollider>();
		hexMesh.name = "Hex Mesh";
		vertices = new List<Vector3>();
		triangles = new List<int>();
		colors = new List<Color>();
	}

	public void Triangulate(Cell[] cells)
	{
		hexMesh.Clear();
		vertices.Clear();
		triangles.Clear();
		colors.Clear();
		for (int i = 0; i < cells.Length; i++)
		{
			Triangulate(cells[i]);
		}
		hexMesh.vertices = vertices.ToArray();
		hexMesh.triangles = triangles.ToArray();
		hexMesh.colors = colors.ToArray();
        hexMesh.RecalculateNormals();
        // Assigning sharedMesh after the upload makes the collider match the rebuilt geometry.
        meshCollider.sharedMesh = hexMesh;
	}

	void Triangulate(Cell cell)
    {
		Vector3 center = cell.transform.localPosition;

        if (cell.TerrainType == TerrainType.MOUNTAIN)
        {
            // Mountains sit one unit up and water one unit down, giving a stepped relief.
            center.y += 1;
        }
        else if (cell.TerrainType == TerrainType.WATER)
        {
            center.y -= 1;
        }

        // corners holds seven points with the first repeated at the end, so i + 1 stays in range
        // at i = 5 and closes the hexagon. Scaling by 0.98 leaves a thin gap between neighbouring
        // cells.
        for (int i = 0; i < 6; i++)
        {
            AddTriangle(
                center,
                center + HexMetrics.corners[i] * 0.98f,
                center + HexMetrics.corners[i + 1] * 0.98f
            );
        }
    }

	void AddTriangle(Vector3 v1, Vector3 v2, Vector3 v3)
	{
		// Triangles do not share vertices, so each cell adds 18 vertices.
		int vertexIndex = vertices.Count;
		vertices.Add(v1);
		vertices.Add(v2);
		vertices.Add(v3);
		triangles.Add(vertexIndex);
		triangles.Add(vertexIndex + 1);
		triangles.Add(vertexIndex + 2);
	}

	void AddTriangleColor(Color color)
	{
		colors.Add(color);
		colors.Add(color);
		colors.Add(color);
	}
}
