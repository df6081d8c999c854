// Stand-in for the Unity engine: TextMesh (3-D text, listed on the screen at its camera position) and Font (a placeholder)
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }

		// Each frame: every active TextMesh with an enabled renderer that is not faded out (text or material colour alpha
		// above 0), at its screen position from Camera.main.
		internal static void DrawAll()
		{
			Camera camera = Camera.main;
			if (camera == null) {
				return;
			}
			foreach (Component component in PlayerLoop.components) {
				if (component is TextMesh textMesh && !textMesh.destroyed && textMesh.gameObject.activeInHierarchy) {
					Renderer renderer = textMesh.renderer;
					if (renderer != null && renderer.enabled && textMesh.color.a > 0 && (renderer.sharedMaterial == null || renderer.sharedMaterial.color.a > 0)) {
						GUI.DrawAtScreenPoint(textMesh.text, camera.WorldToScreenPoint(textMesh.transform.position));
					}
				}
			}
		}
	}
}
