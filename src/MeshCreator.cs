using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects vertices and triangles and writes them into a Mesh. A triangle refers to its corners
/// by their positions in MeshVertices.
/// </summary>
public class MeshCreator
{
	public MeshCreator(int estimatedTriangleCount, int estimatedVertexCount)
	{
		MeshTriangles = new List<MeshTriangle>(estimatedTriangleCount);
		MeshVertices = new List<MeshVertex>(estimatedVertexCount);
	}

	public List<MeshVertex> MeshVertices { get; private set; }

	public List<MeshTriangle> MeshTriangles { get; private set; }

	public void AddTriangle(MeshVertex a, MeshVertex b, MeshVertex c)
	{
		MeshTriangles.Add(new MeshTriangle(a, b, c));
	}

	public void Clear()
	{
		MeshVertices.Clear();
		MeshTriangles.Clear();
	}

	public Mesh CreateMesh()
	{
		return UpdateMesh(new Mesh());
	}

	/// <summary>
	/// Replaces the mesh's data with the vertices (position, normal, colour, uv) and triangles, and
	/// sets each vertex's TempIndex to its position in MeshVertices.
	/// </summary>
	public Mesh UpdateMesh(Mesh mesh)
	{
		int vertexCount = MeshVertices.Count;
		var positions = new Vector3[vertexCount];
		var normals = new Vector3[vertexCount];
		var colors = new Color[vertexCount];
		var uvs = new Vector2[vertexCount];
		for (int i = 0; i < vertexCount; i++)
		{
			MeshVertex vertex = MeshVertices[i];
			vertex.TempIndex = i;
			positions[i] = vertex.Position;
			normals[i] = vertex.Normal;
			colors[i] = vertex.Color;
			uvs[i] = vertex.UV;
		}

		var triangles = new int[MeshTriangles.Count * 3];
		for (int i = 0; i < MeshTriangles.Count; i++)
		{
			MeshVertex[] corners = MeshTriangles[i].MeshVertices;
			triangles[i * 3] = corners[0].TempIndex;
			triangles[i * 3 + 1] = corners[1].TempIndex;
			triangles[i * 3 + 2] = corners[2].TempIndex;
		}

		// Cleared first, so the new vertex count never meets the old triangles.
		mesh.Clear();
		mesh.vertices = positions;
		mesh.normals = normals;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		// Bounds follow the new vertices, so renderers and culling see the whole mesh.
		mesh.RecalculateBounds();
		return mesh;
	}
}
