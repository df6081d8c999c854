// Stand-in for the Unity engine: Input (keys, mouse, axes, touches) fed by the host's input commands
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>
	/// Only finger id, position and phase are kept; Unity's Touch also has delta position, tap
	/// count, pressure and more.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		// Down/up edges of this frame, in the order they happened.
		static readonly List<KeyCode> pressed = new List<KeyCode>();
		static readonly List<KeyCode> released = new List<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<Touch> touchList = new List<Touch>();
		static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>();
		static Vector3 mouse, mouseLastFrame;
		static Vector2 mouseDelta;
		static float scroll;

		static Input()
		{
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) {
				keyNames[KeyName(key)] = key;
			}
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static string inputString { get; private set; } = "";
		public static bool anyKeyDown { get { return pressed.Count > 0; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }

		public static bool GetKey(string name) { return Any(name, held.Contains); }
		public static bool GetKeyDown(string name) { return Any(name, pressed.Contains); }
		public static bool GetKeyUp(string name) { return Any(name, released.Contains); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName)
		{
			switch (axisName) {
				case "Mouse X": return mouseDelta.x * 0.1f;
				case "Mouse Y": return mouseDelta.y * 0.1f;
				case "Mouse ScrollWheel": return scroll;
			}
			// An axis the host never set gives 0 here, whereas Unity throws for an axis name not
			// set up in its input manager. The value comes back exactly as set, with none of
			// Unity's smoothing for key-driven axes.
			return axes.TryGetValue(axisName, out float value) ? value : 0f;
		}

		// Unity's key names: "a", "1", "[+]", "left shift", "mouse 0", "joystick 1 button 0", ...
		// "joystick button N" means that button on any joystick.
		static bool Any(string name, Predicate<KeyCode> test)
		{
			if (keyNames.TryGetValue(name, out KeyCode key)) {
				if (test(key)) {
					return true;
				}
				// The only joystick the stand-in has is joystick 1.
				return key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton7 && test(KeyCode.Joystick1Button0 + (key - KeyCode.JoystickButton0));
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static string KeyName(KeyCode key)
		{
			string n = key.ToString();
			if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha3) return n.Substring(5);
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2) return "mouse " + n.Substring(5);
			if (key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton7) return "joystick button " + (key - KeyCode.JoystickButton0);
			if (key >= KeyCode.Joystick1Button0) return "joystick 1 button " + (key - KeyCode.Joystick1Button0);
			switch (key) {
				case KeyCode.Plus: return "+";
				case KeyCode.Minus: return "-";
				case KeyCode.KeypadMinus: return "[-]";
				case KeyCode.KeypadPlus: return "[+]";
				case KeyCode.LeftShift: return "left shift";
				case KeyCode.LeftControl: return "left ctrl";
			}
			return n.ToLowerInvariant();
		}

		// Parses a KeyCode name ("Space") or a Unity key name ("space", "left shift").
		internal static bool TryParseKey(string text, out KeyCode key)
		{
			return Enum.TryParse(text, true, out key) && Enum.IsDefined(typeof(KeyCode), key) || keyNames.TryGetValue(text.ToLowerInvariant(), out key);
		}

		// --- fed by the host (Engine), between frames ---

		internal static void Press(KeyCode key)
		{
			if (held.Add(key)) {
				pressed.Add(key);
			}
		}

		internal static void Release(KeyCode key)
		{
			if (held.Remove(key)) {
				released.Add(key);
			}
		}

		internal static void MoveMouse(float x, float y) { mouse = new Vector3(x, y, 0f); }

		internal static void Type(string text) { inputString += text; }

		internal static void Scroll(float amount) { scroll = amount; }

		internal static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void TouchAt(int fingerId, float x, float y)
		{
			Vector2 position = new Vector2(x, y);
			int index = touchList.FindIndex(t => t.fingerId == fingerId);
			if (index < 0) {
				touchList.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
			} else {
				touchList[index] = new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Moved };
			}
		}

		internal static bool Untouch(int fingerId)
		{
			int index = touchList.FindIndex(t => t.fingerId == fingerId);
			if (index < 0) {
				return false;
			}
			Touch touch = touchList[index];
			touch.phase = TouchPhase.Ended;
			touchList[index] = touch;
			return true;
		}

		internal static void BeginFrame()
		{
			mouseDelta = new Vector2(mouse.x - mouseLastFrame.x, mouse.y - mouseLastFrame.y);
			mouseLastFrame = mouse;
		}

		// This frame's GUI event: the first key pressed (None if no key was).
		internal static Event FrameEvent()
		{
			foreach (KeyCode key in pressed) {
				if (key < KeyCode.Mouse0) {
					return new Event { keyCode = key };
				}
			}
			return new Event();
		}

		internal static void EndFrame()
		{
			pressed.Clear();
			released.Clear();
			inputString = "";
			scroll = 0f;
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended);
			for (int i = 0; i < touchList.Count; i++) {
				Touch touch = touchList[i];
				touch.phase = TouchPhase.Stationary;
				touchList[i] = touch;
			}
		}

		internal static void Reset()
		{
			held.Clear();
			EndFrame();
			axes.Clear();
			touchList.Clear();
			mouse = mouseLastFrame = Vector3.zero;
			mouseDelta = Vector2.zero;
		}
	}
}
