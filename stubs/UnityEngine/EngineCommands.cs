// Stand-in for the Unity engine: the host's input commands (the input device of the headless player)
//
// One command a line; blank lines and # comments are ignored. Commands that change input run frames so the change is seen:
//   wait SECONDS        frames for that long (60 a second)          frames N         N frames
//   mouse X Y           move the mouse (pixels, origin bottom-left); "Mouse X"/"Mouse Y" = delta x 0.1 that frame
//   down B / up B       press / release mouse button B (0, 1, 2), one frame
//   click X Y           move there (one frame), press (one frame), release (one frame)
//   click "TEXT"        the same at the centre of the first text drawn in the last frame that contains TEXT
//   key KEY             press (one frame), release (one frame); KEY = a KeyCode name (Space) or Unity key name ("left shift")
//   hold KEY / release KEY   press / release, one frame
//   type TEXT           Input.inputString for one frame, added to the focused GUI.TextField/TextArea
//   scroll N            "Mouse ScrollWheel" = N for one frame
//   axis NAME VALUE     a named input axis keeps VALUE until changed, one frame
//   touch ID X Y        finger ID begins, or moves if down, one frame        untouch ID    finger ID ends, one frame
//   screen              prints Engine.ScreenText()                           objects       prints Engine.ObjectsText()
//   quit                ends the run
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static partial class Engine
	{
		static TextWriter output = Console.Out;

		public static void Run(TextReader input, TextWriter output)
		{
			Engine.output = output;
			string line;
			while (!QuitRequested && (line = input.ReadLine()) != null) {
				if (!Execute(line)) {
					break;
				}
			}
			PlayerLoop.Quit();
			output.Flush();
		}

		public static bool Execute(string commandLine)
		{
			string line = commandLine.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				return !QuitRequested;
			}
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try {
				switch (verb) {
					case "wait": Frames((int)Math.Round(Number(args[0]) * 60f)); break;
					case "frames": Frames(int.Parse(args[0], CultureInfo.InvariantCulture)); break;
					case "mouse": Input.MoveMouse(Number(args[0]), Number(args[1])); Frame(); break;
					case "down": Input.Press(MouseButton(args[0])); Frame(); break;
					case "up": Input.Release(MouseButton(args[0])); Frame(); break;
					case "click": Click(rest, args); break;
					case "key": {
						KeyCode key = Key(rest);
						Input.Press(key);
						Frame();
						Input.Release(key);
						Frames(1);
						break;
					}
					case "hold": Input.Press(Key(rest)); Frame(); break;
					case "release": Input.Release(Key(rest)); Frame(); break;
					case "type": Input.Type(Unquote(rest)); Frame(); break;
					case "scroll": Input.Scroll(Number(args[0])); Frame(); break;
					case "axis": {
						int last = rest.LastIndexOf(' ');
						Input.SetAxis(Unquote(rest.Substring(0, last).Trim()), Number(rest.Substring(last + 1)));
						Frame();
						break;
					}
					case "touch": Input.TouchAt(int.Parse(args[0], CultureInfo.InvariantCulture), Number(args[1]), Number(args[2])); Frame(); break;
					case "untouch":
						if (!Input.Untouch(int.Parse(args[0], CultureInfo.InvariantCulture))) {
							output.WriteLine("error: no touch " + args[0]);
							break;
						}
						Frame();
						break;
					case "screen": output.Write(ScreenText()); break;
					case "objects": output.Write(ObjectsText()); break;
					case "quit": return false;
					default: output.WriteLine("error: unknown command: " + line); break;
				}
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
				output.WriteLine("error: cannot read command: " + line);
			}
			return !QuitRequested;
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++) {
				Frame();
			}
		}

		static void Click(string rest, string[] args)
		{
			Vector2 target;
			if (rest.StartsWith("\"")) {
				string wanted = Unquote(rest);
				GUI.DrawnText found = GUI.lastFrame.Find(d => d.text.Contains(wanted));
				if (found == null) {
					output.WriteLine("error: no text containing \"" + wanted + "\" on the screen");
					return;
				}
				target = found.ScreenCentre;
			} else {
				target = new Vector2(Number(args[0]), Number(args[1]));
			}
			Input.MoveMouse(target.x, target.y);
			Frames(1);
			Input.Press(KeyCode.Mouse0);
			Frames(1);
			Input.Release(KeyCode.Mouse0);
			Frames(1);
		}

		static float Number(string text) { return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture); }

		static KeyCode MouseButton(string text) { return KeyCode.Mouse0 + int.Parse(text, CultureInfo.InvariantCulture); }

		static KeyCode Key(string text)
		{
			if (!Input.TryParseKey(Unquote(text), out KeyCode key)) {
				throw new ArgumentException("unknown key " + text);
			}
			return key;
		}

		static string Unquote(string text)
		{
			return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
		}
	}
}
