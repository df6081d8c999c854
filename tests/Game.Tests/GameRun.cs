using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player loop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the program for one test: a fresh engine with its own PlayerPrefs file, the scenes registered and a scene
/// loaded; input commands go in as the program reads them, the screen's texts come out.
/// </summary>
public sealed class GameRun : IDisposable
{
	readonly string prefsFile = Path.GetTempFileName();

	public GameRun(string scene = "Menu", string hosts = null, bool mobile = false)
	{
		Environment.SetEnvironmentVariable("GAME_PREFS", prefsFile);
		Environment.SetEnvironmentVariable("GAME_HOSTS", hosts);
		Environment.SetEnvironmentVariable("GAME_MOBILE", mobile ? "1" : null);
		Engine.Reset();
		UnityEngine.Random.seed = 1;
		Scenes.Register();
		Engine.LoadScene(scene);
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
	/// The GUI rect (origin top-left, as the screen prints it) of the first text drawn in the last frame that contains TEXT.
	/// </summary>
	public Rect TextRect(string text)
	{
		string line = Screen.Split('\n').First(l => l.StartsWith("[") && l.Contains(text));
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
	/// Moves the mouse so that the in-game cursor lands on a point in the world. The cursor is locked in the game: it
	/// moves by the mouse's movement times the mouse speed setting (the "Mouse X/Y" axes give a tenth of the pixels).
	/// </summary>
	public GameRun CursorTo(Vector2 world)
	{
		Vector2 cursor = GuiManager.Instance.MousePositionIngameWorld ?? (Vector2)EntityManager.Instance.Players[0].transform.position;
		Vector2 mouse = (Vector2)Input.mousePosition + (world - cursor) / (0.1f * Settings.Instance.MouseSensitivityWhenLocked);
		return Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", mouse.x, mouse.y));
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
