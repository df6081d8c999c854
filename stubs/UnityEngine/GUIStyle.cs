// Stand-in for the Unity engine: GUISkin, GUIStyle, GUIContent and text anchoring (text measured by a plain rule)
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleCenter = 4
	}

	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public class GUIContent
	{
		public string text { get; set; }

		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }

		// Each character is 0.5 x the font size wide, each line 1.2 x the font size high (size 0 means 13).
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize == 0 ? 13f : fontSize;
			string[] lines = (content.text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) {
				longest = Mathf.Max(longest, line.Length);
			}
			return new Vector2(0.5f * size * longest, 1.2f * size * lines.Length);
		}
	}

	public sealed class GUISkin
	{
		public Font font { get; set; }
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle textField { get; set; } = new GUIStyle();
		public GUIStyle textArea { get; set; } = new GUIStyle();
	}
}
