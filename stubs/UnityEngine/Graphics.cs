// Stand-in for the Unity engine: Graphics, GL and Gizmos (drawing calls that draw nothing)
namespace UnityEngine
{
	/// <summary>
	/// These calls, and those of GL and Gizmos, have empty bodies and draw nothing, unlike Unity's.
	/// </summary>
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
		public static void SetRenderTarget(RenderTexture rt) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
