// Stand-in for the Vectrosity asset: a 3-D line of segment pairs (e.g. a mesh wireframe); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
public class VectorLine
{
	private static Camera camera3D;
	private static Canvas canvas;

	/// <summary>
	/// The line's points; for a Discrete line each two points are one segment.
	/// </summary>
	public Vector3[] points3;
	public Material material;
	public float lineWidth;
	public Color32 color = Color.white;
	public Transform drawTransform;

	private LineType lineType;
	private bool autoDraw;

	public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
	{
		points3 = points;
		this.material = material;
		lineWidth = width;
		this.lineType = lineType;
	}

	/// <summary>
	/// The canvas that 3-D lines belong to; made on first use (again after a scene change destroyed it).
	/// </summary>
	public static Canvas canvas3D
	{
		get
		{
			if (canvas == null)
			{
				canvas = new GameObject("VectorCanvas3D").AddComponent<Canvas>();
			}
			return canvas;
		}
	}

	public static void SetCamera3D(Camera camera)
	{
		camera3D = camera;
	}

	/// <summary>
	/// Sets the points to the mesh's edges: one segment per edge of its triangles, each edge once
	/// even where neighbouring triangles have their own copies of the corner vertices.
	/// </summary>
	public void MakeWireframe(Mesh mesh)
	{
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		var edges = new HashSet<(float, float, float, float, float, float)>();
		var points = new List<Vector3>();
		for (int i = 0; i + 2 < triangles.Length; i += 3)
		{
			for (int corner = 0; corner < 3; corner++)
			{
				Vector3 a = vertices[triangles[i + corner]];
				Vector3 b = vertices[triangles[i + (corner + 1) % 3]];
				bool aFirst = a.x < b.x || (a.x == b.x && (a.y < b.y || (a.y == b.y && a.z <= b.z)));
				Vector3 first = aFirst ? a : b;
				Vector3 second = aFirst ? b : a;
				if (edges.Add((first.x, first.y, first.z, second.x, second.y, second.z)))
				{
					points.Add(a);
					points.Add(b);
				}
			}
		}
		points3 = points.ToArray();
	}

	/// <summary>
	/// Marks the line to be redrawn every frame; the stand-in draws nothing.
	/// </summary>
	public void Draw3DAuto()
	{
		autoDraw = true;
	}
}
}
