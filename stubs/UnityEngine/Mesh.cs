// Stand-in for the Unity engine: Mesh (real vertex and triangle data) and MeshFilter
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		// Getters hand out copies and setters keep copies, as Unity's do; arrays are never changed in place.
		Vector3[] vertexArray = new Vector3[0];
		int[] triangleArray = new int[0];

		public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = Copy(value); } }
		public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = Copy(value); } }

		// Only a renderer would read these.
		public Vector3[] normals { get; set; }
		public Vector2[] uv { get; set; }
		public Color[] colors { get; set; }

		public int vertexCount { get { return vertexArray.Length; } }

		public void Clear()
		{
			vertexArray = new Vector3[0];
			triangleArray = new int[0];
		}

		// Bounds serve culling only, which nothing does here.
		public void RecalculateBounds() { }

		static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}
}
