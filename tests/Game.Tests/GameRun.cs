using System;
using System.IO;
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
}
