using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player loop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the program for one test: a fresh engine with its own PlayerPrefs file and settings, the scenes registered
/// and a scene loaded; input commands go in as the program reads them, the screen's texts come out.
/// </summary>
public sealed class GameRun : IDisposable
{
	readonly string prefsFile = Path.GetTempFileName();

	public GameRun(string scene = "Menu", string hosts = null, bool mobile = false, string controls = null)
	{
		Environment.SetEnvironmentVariable("GAME_HOSTS", hosts);
		Environment.SetEnvironmentVariable("GAME_MOBILE", mobile ? "1" : null);
		Environment.SetEnvironmentVariable("GAME_CONTROLS", controls);
		Restart(scene);
	}

	/// <summary>Runs input commands, one a line, as the program does.</summary>
	public GameRun Do(string commands)
	{
		foreach (string line in commands.Split('\n')) {
			Engine.Execute(line.Trim());
		}
		return this;
	}

	/// <summary>The texts drawn in the last frame, one a line.</summary>
	public string Screen { get { return Engine.ScreenText(); } }

	public void Dispose()
	{
		Engine.Reset();
		File.Delete(prefsFile);
	}

	/// <summary>
	/// The program started again on the same PlayerPrefs file: a fresh engine, the scene loaded anew.
	/// </summary>
	public GameRun Restart(string scene = "Menu")
	{
		Environment.SetEnvironmentVariable("GAME_PREFS", prefsFile);
		Engine.Reset();
		UnityEngine.Random.seed = 1;
		Scenes.Register();
		Engine.LoadScene(scene);
		return this;
	}

	/// <summary>
	/// What the player's net reports when it closes around entities.
	/// </summary>
	public static void Catch(params ICatchableEntity[] entities)
	{
		Player player = EntityManager.Instance.Players[0];
		FieldInfo caught = typeof(PlayerNet).GetField("EventEntitiesCaught", BindingFlags.Instance | BindingFlags.NonPublic);
		((PlayerNet.EntitiesCaughtDelegate)caught.GetValue(player.Net))(player, entities.ToList());
	}

	/// <summary>
	/// What the program and a server stand-in it talks to print to the console while the action runs.
	/// </summary>
	public static string Output(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	/// <summary>
	/// The Game scene on a campaign (level XML) from a level, as the levels menu starts it, once the level's intro is over.
	/// </summary>
	public GameRun StartGame(string campaign, int levelIndex)
	{
		GameSettings.Instance.InitializeNormalLevel("Test", campaign, levelIndex);
		Application.LoadLevel("Game");
		Do("wait 3.5");
		Assert.True(GameManager.Instance.GameRunning);
		return this;
	}

	/// <summary>
	/// The GUI rect (origin top-left, as the screen prints it) of the first text drawn in the last frame that is TEXT.
	/// </summary>
	public Rect TextRect(string text)
	{
		string line = Screen.Split('\n').First(l => l.StartsWith("[") && l.EndsWith("] " + text));
		int[] rect = line.Substring(1, line.IndexOf(']') - 1).Split(' ').Select(int.Parse).ToArray();
		return new Rect(rect[0], rect[1], rect[2], rect[3]);
	}

	/// <summary>
	/// Moves the mouse to a point in GUI coordinates (origin top-left; the mouse's origin is bottom-left).
	/// </summary>
	public GameRun MouseAt(Vector2 gui)
	{
		return Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", gui.x, UnityEngine.Screen.height - gui.y));
	}

	/// <summary>
	/// Moves the mouse so that the in-game cursor lands on a point in the world. A free cursor is where the mouse points
	/// (kept on the screen); a locked one (the game locks it in a window) moves by the mouse's movement times the mouse
	/// speed setting (the "Mouse X/Y" axes give a tenth of the pixels).
	/// </summary>
	public GameRun CursorTo(Vector2 world)
	{
		Vector2 mouse;
		if (UnityEngine.Screen.lockCursor) {
			Vector2 cursor = GuiManager.Instance.MousePositionIngameWorld ?? (Vector2)EntityManager.Instance.Players[0].transform.position;
			mouse = (Vector2)Input.mousePosition + (world - cursor) / (0.1f * Settings.Instance.MouseSensitivityWhenLocked);
		} else {
			Vector3 screen = Camera.main.WorldToScreenPoint(world);
			mouse = new Vector2(Mathf.Clamp(screen.x, 0, UnityEngine.Screen.width - 1), Mathf.Clamp(screen.y, 0, UnityEngine.Screen.height - 1));
		}
		return Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", mouse.x, mouse.y));
	}

	/// <summary>
	/// As a player would: opens the net on the screen's inner side of the nearest enemy, sweeps it over the enemy and
	/// closes it.
	/// </summary>
	public void CatchNearestEnemy()
	{
		Player player = EntityManager.Instance.Players[0];
		Enemy enemy = EntityManager.Instance.CatchableEntities.OfType<Enemy>().OrderBy(e => Vector2.Distance(e.transform.position, player.transform.position)).First();
		Vector2 from = Vector2.zero;
		for (int frame = 0; frame < 300 && enemy != null; frame++) {
			Vector2 position = enemy.transform.position;
			Vector2 away = (Vector2)player.transform.position - position;
			from = position + (away.sqrMagnitude < 1 ? Vector2.right : away.normalized) * 6;
			if (Mathf.Abs(from.x) > 13 || Mathf.Abs(from.y) > 6.5f) {
				from = position - position.normalized * 6;
			}
			CursorTo(from);
			// The net is held open at about 6 (it closes by itself after it broke).
			if (player.ActualShipDistance > 6.5f) {
				Do("up 0");
			} else if (player.ActualShipDistance < 5 && !Input.GetMouseButton(0)) {
				Do("down 0");
			}
			if (Vector2.Distance(player.transform.position, from) < 2 && player.ActualShipDistance > 5) {
				break;
			}
		}
		Do("up 0");
		// Sweeps on until the player is 2 past the enemy, so the net wraps around it.
		for (int frame = 0; frame < 240 && enemy != null; frame++) {
			Vector2 position = enemy.transform.position;
			Vector2 direction = (position - from).normalized;
			if (Vector2.Dot((Vector2)player.transform.position - position, direction) > 2) {
				break;
			}
			CursorTo(position + direction * 4);
		}
		Do("down 1");
		for (int frame = 0; frame < 120 && enemy != null && !player.ShipsClosed; frame++) {
			Do("frames 1");
		}
		Do("up 1\nframes 2");
	}

	/// <summary>
	/// Where the first text drawn in the world in the last frame that contains TEXT stands (the screen prints its screen
	/// position, origin bottom-left).
	/// </summary>
	public Vector2 WorldTextPosition(string text)
	{
		string line = Screen.Split('\n').First(l => l.StartsWith("(") && l.Contains(text));
		int[] position = line.Substring(1, line.IndexOf(')') - 1).Split(' ').Select(int.Parse).ToArray();
		return Camera.main.ScreenToWorldPoint(new Vector3(position[0], position[1], 0));
	}
}
