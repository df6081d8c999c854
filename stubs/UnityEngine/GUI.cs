// Stand-in for the Unity engine: the immediate-mode GUI (labels and text fields recorded as the frame's drawn texts)
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class GUI
	{
		// A text drawn this frame: a GUI rect (top-left origin) or a screen point (bottom-left origin).
		internal sealed class DrawnText
		{
			public string text;
			public Rect? guiRect;
			public Vector2 screenPoint;

			// The centre in screen pixels, origin bottom-left.
			public Vector2 ScreenCentre
			{
				get { return guiRect.HasValue ? new Vector2(guiRect.Value.center.x, Screen.height - guiRect.Value.center.y) : screenPoint; }
			}

			public override string ToString()
			{
				string shown = text.Replace("\n", "\\n");
				if (guiRect.HasValue) {
					Rect r = guiRect.Value;
					return "[" + Pixels(r.x) + " " + Pixels(r.y) + " " + Pixels(r.width) + " " + Pixels(r.height) + "] " + shown;
				}
				return "(" + Pixels(screenPoint.x) + " " + Pixels(screenPoint.y) + ") " + shown;
			}

			static string Pixels(float value)
			{
				return ((int)Math.Round(value)).ToString(CultureInfo.InvariantCulture);
			}
		}

		static List<DrawnText> drawing = new List<DrawnText>();
		internal static List<DrawnText> lastFrame = new List<DrawnText>();

		// Text fields get ids in drawing order; names come from SetNextControlName.
		static int controlCount;
		static string nextControlName;
		static string focusRequest;
		static readonly Dictionary<string, int> namedControls = new Dictionary<string, int>();

		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		public static void Label(Rect position, string text) { Draw(text, position); }

		public static string TextField(Rect position, string text) { return EditText(position, text, false); }

		public static string TextArea(Rect position, string text) { return EditText(position, text, true); }

		public static void DrawTexture(Rect position, Texture image) { }

		public static void SetNextControlName(string name) { nextControlName = name; }

		public static void FocusControl(string name)
		{
			if (name != null && namedControls.TryGetValue(name, out int id)) {
				GUIUtility.keyboardControl = id;
			} else {
				focusRequest = name;
			}
		}

		// The focused field takes this frame's typed text and Backspace, a text area Return too; a mouse press inside focuses it.
		static string EditText(Rect position, string text, bool multiline)
		{
			text = text ?? "";
			int id = ++controlCount;
			if (nextControlName != null) {
				namedControls[nextControlName] = id;
				if (nextControlName == focusRequest) {
					GUIUtility.keyboardControl = id;
					focusRequest = null;
				}
				nextControlName = null;
			}
			Vector3 mouse = Input.mousePosition;
			if (Input.GetMouseButtonDown(0) && position.Contains(new Vector2(mouse.x, Screen.height - mouse.y))) {
				GUIUtility.keyboardControl = id;
			}
			if (GUIUtility.keyboardControl == id) {
				text += Input.inputString;
				if (multiline && Input.GetKeyDown(KeyCode.Return)) {
					text += "\n";
				}
				if (Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0) {
					text = text.Substring(0, text.Length - 1);
				}
			}
			Draw(text, position);
			return text;
		}

		static void Draw(string text, Rect position)
		{
			drawing.Add(new DrawnText { text = text ?? "", guiRect = position });
		}

		internal static void DrawAtScreenPoint(string text, Vector2 point)
		{
			drawing.Add(new DrawnText { text = text ?? "", screenPoint = point });
		}

		internal static void BeginFrame()
		{
			drawing = new List<DrawnText>();
			controlCount = 0;
			nextControlName = null;
			namedControls.Clear();
		}

		internal static void EndFrame() { lastFrame = drawing; }

		internal static void Reset()
		{
			BeginFrame();
			lastFrame = new List<DrawnText>();
			focusRequest = null;
			GUIUtility.keyboardControl = 0;
			skin = new GUISkin();
			color = Color.white;
		}
	}

	public static class GUIUtility
	{
		// The id of the focused text field; 0 means none.
		public static int keyboardControl { get; set; }
	}
}
