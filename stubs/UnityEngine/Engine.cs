// Stand-in for the Unity engine: Engine, the HOST API (not a Unity name) that the program and the tests drive.
//
// Engine.RegisterScene(name, setUp)  registers a scene set-up; Application.LoadLevel(name) loads it at the end of a frame,
// Engine.LoadScene(name)             loads it at once: roots not kept by DontDestroyOnLoad are destroyed, the set-up runs
//                                    with Awake/OnEnable held back, then they run in creation order.
// Engine.Frame()                     one frame of the player loop (1/60 s).
// Engine.Execute(commandLine)        one input command (listed in EngineCommands.cs); false once the program should end.
// Engine.Run(input, output)          every command of a stream, then the quit (OnApplicationQuit, every object destroyed); output gets `screen`, `objects`, errors.
// Engine.ScreenText()                the texts drawn in the last frame, one a line: "[x y w h] text" (GUI) or "(x y) text" (TextMesh).
// Engine.ObjectsText()               each active, enabled Renderer: name, world position, mesh or texture size.
// Engine.QuitRequested               set by Application.Quit.
// Engine.SetScreen(w, h, fullScreen) screen size (default 1280x720 windowed).
// Engine.Reset()                     for tests: everything destroyed, input, GUI, time, screen and quit flag back to the start,
//                                    settings (GAME_PREFS, GAME_HOSTS, GAME_MOBILE) read again; scene registrations kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string prefsPath;
		static Dictionary<string, string> hosts;
		static bool? mobile;

		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action setUp) { scenes[name] = setUp; }

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action setUp)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
				return;
			}
			PlayerLoop.DestroyScene();
			Application.loadedLevelName = name;
			Time.LevelLoaded();
			bool held = PlayerLoop.holdMessages;
			PlayerLoop.holdMessages = true;
			try {
				setUp();
			} catch (Exception e) {
				Debug.LogException(e);
			} finally {
				PlayerLoop.holdMessages = held;
			}
			PlayerLoop.RefreshAll();
		}

		public static void Frame() { PlayerLoop.Frame(); }

		public static void SetScreen(int width, int height, bool fullScreen) { Screen.SetResolution(width, height, fullScreen); }

		public static void Reset()
		{
			PlayerLoop.Clear();
			Coroutines.Clear();
			Input.Reset();
			GUI.Reset();
			Time.Reset();
			Screen.Reset();
			Event.current = null;
			Application.loadedLevelName = "";
			QuitRequested = false;
			prefsPath = null;
			hosts = null;
			mobile = null;
			PlayerPrefs.Forget();
			output = Console.Out;
		}

		public static string ScreenText()
		{
			StringBuilder text = new StringBuilder();
			foreach (GUI.DrawnText drawn in GUI.lastFrame) {
				text.Append(drawn).Append('\n');
			}
			return text.ToString();
		}

		public static string ObjectsText()
		{
			StringBuilder text = new StringBuilder();
			foreach (Component component in PlayerLoop.components) {
				if (!(component is Renderer renderer) || renderer.destroyed || !renderer.enabled || !renderer.gameObject.activeInHierarchy) {
					continue;
				}
				Vector3 p = renderer.transform.position;
				text.Append(renderer.name).Append(" (").Append(Number(p.x)).Append(' ').Append(Number(p.y)).Append(' ').Append(Number(p.z)).Append(')');
				Mesh mesh = renderer.GetComponent<MeshFilter>()?.sharedMesh;
				Texture texture = renderer.sharedMaterial?.mainTexture;
				if (mesh != null) {
					text.Append(" mesh ").Append(mesh.vertexCount).Append(" vertices ").Append(mesh.triangles.Length / 3).Append(" triangles");
				} else if (texture != null) {
					text.Append(" texture ").Append(texture.width).Append('x').Append(texture.height);
				}
				text.Append('\n');
			}
			return text.ToString();
		}

		static string Number(float value)
		{
			float rounded = (float)Math.Round(value, 2);
			return (rounded == 0f ? 0f : rounded).ToString("0.##", CultureInfo.InvariantCulture);
		}

		// --- settings from environment variables, read when first needed (again after Reset) ---

		internal static string PrefsPath
		{
			get
			{
				if (prefsPath == null) {
					string path = Environment.GetEnvironmentVariable("GAME_PREFS");
					prefsPath = string.IsNullOrEmpty(path) ? "playerprefs.txt" : path;
				}
				return prefsPath;
			}
		}

		// GAME_HOSTS: "name=host:port,name=host:port".
		internal static Dictionary<string, string> Hosts
		{
			get
			{
				if (hosts == null) {
					hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (string entry in (Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)) {
						string[] pair = entry.Split('=', 2);
						if (pair.Length == 2) {
							hosts[pair[0].Trim()] = pair[1].Trim();
						}
					}
				}
				return hosts;
			}
		}

		internal static bool Mobile
		{
			get
			{
				if (mobile == null) {
					mobile = Environment.GetEnvironmentVariable("GAME_MOBILE") == "1";
				}
				return mobile.Value;
			}
		}
	}
}
