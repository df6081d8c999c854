// Stand-in for the Unity engine: Mesh (real vertex and triangle data) and MeshFilter
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		// Getters hand out copies and setters keep copies, as Unity's do; arrays are never changed in place.
		Vector3[] vertexArray = new Vector3[0];
		Vector3[] normalArray = new Vector3[0];
		Vector2[] uvArray = new Vector2[0];
		Color[] colorArray = new Color[0];
		int[] triangleArray = new int[0];

		public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])normalArray.Clone(); } set { normalArray = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = Copy(value); } }
		public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = Copy(value); } }
		public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = Copy(value); } }

		public Color32[] colors32
		{
			get { return Array.ConvertAll(colorArray, c => (Color32)c); }
			set { colorArray = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
		}

		public int vertexCount { get { return vertexArray.Length; } }

		public Bounds bounds { get; set; }

		public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }

		public void Clear()
		{
			vertexArray = new Vector3[0];
			normalArray = new Vector3[0];
			uvArray = new Vector2[0];
			colorArray = new Color[0];
			triangleArray = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (vertexArray.Length == 0) {
				bounds = new Bounds();
				return;
			}
			Vector3 min = vertexArray[0], max = vertexArray[0];
			foreach (Vector3 v in vertexArray) {
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Per-vertex normals: the normalised sum of the normals of the triangles around each vertex.
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[vertexArray.Length];
			for (int i = 0; i + 2 < triangleArray.Length; i += 3) {
				int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
				Vector3 n = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
				sums[a] += n;
				sums[b] += n;
				sums[c] += n;
			}
			for (int i = 0; i < sums.Length; i++) {
				sums[i] = sums[i].normalized;
			}
			normalArray = sums;
		}

		static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }
	}

	public sealed class MeshFilter : Component
	{
		[NonSerialized] bool ownsMesh;
		Mesh shared;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; ownsMesh = false; }
		}

		// As in Unity, the first read gives this filter its own copy (or a new mesh if there is none).
		public Mesh mesh
		{
			get
			{
				if (!ownsMesh || shared == null) {
					shared = shared == null ? new Mesh() : Instantiate(shared);
					ownsMesh = true;
				}
				return shared;
			}
			set { shared = value; ownsMesh = true; }
		}
	}
}
