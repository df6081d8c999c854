/*
 * Keeps a text log of one booth-mode session and appends it to "booth statistics.txt" when the
 * component is destroyed. Without Settings.BoothMode it disables itself and subscribes to nothing.
 * LevelManager events reset or close the per-level counters, and each closed level becomes one
 * line with its deaths, its seconds and either its score or UNFINISHED. Update adds frame time to
 * the current level and moves time spent idle past a threshold out of the level into an idle
 * total. The player name is sampled every frame and written at the top of the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BoothStatistics : MonoBehaviour
{
	[SerializeField]
	private WidgetSwitchBackToBoothMode widgetSwitchBackToBoothMode;

	[SerializeField]
	private float discardTimeWhenIdle = 15f;

	private Settings settings;

	private LevelManager levelManager;

	private GameManager gameManager;

	private bool boothMode;

	/// <summary>
	/// True while the current idle stretch has already been taken out of levelTime, so it is
	/// subtracted only once.
	/// </summary>
	private bool timeDiscarded;

	private int levelIndex;

	private float levelTime;

	private int levelDeaths;

	private float totalPlayTime;

	private float totalIdleTimeIngame;

	/// <summary>
	/// Last idle time reported by a switch back; it only decides whether the idle summary line gets
	/// its note.
	/// </summary>
	private float idleTimeSpentBeforeSwitchingBack;

	private string playerName;

	private List<string> lines;

	private bool statisticsWritten;

	private void Awake()
	{
		this.settings = PersistentSingletonMonoBehaviour<Settings>.Instance;
		if (!this.settings.BoothMode)
		{
			base.enabled = false;
		}
		else
		{
			this.levelManager = SingletonMonoBehaviour<LevelManager>.Instance;
			this.gameManager = SingletonMonoBehaviour<GameManager>.Instance;
			this.levelManager.EventLevelLoaded += this.OnLevelLoaded;
			this.levelManager.EventLevelFinished += this.OnLevelFinished;
			this.levelManager.EventGameOver += this.OnGameOver;
			this.levelManager.EventPlayerDied += this.OnPlayerDied;
			this.widgetSwitchBackToBoothMode.EventSwitchBack += this.OnSwitchBackToBoothMode;
			this.levelTime = 0f;
			// -1 makes the first load of any other index reset the counters.
			this.levelIndex = -1;
			this.lines = new List<string>();
			this.lines.Add(string.Format("Session started: {0}", DateTime.Now));
		}
	}

	private void OnDestroy()
	{
		if (!this.settings.BoothMode)
		{
			return;
		}
		this.WriteAllToFile();
	}

	private void Update()
	{
		// Read before the pause check, so the name stays current while the game is paused.
		this.playerName = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance.PlayerName;
		if (this.gameManager.Paused)
		{
			return;
		}
		// On the first frame past the threshold (15 s by default), all idle seconds already added
		// to the level are taken back: 15.02 idle seconds remove 15.02 from levelTime and add 15
		// to the idle total. Later idle frames add only to the idle total.
		if (this.widgetSwitchBackToBoothMode.PlayerIsIdleTime >= this.discardTimeWhenIdle)
		{
			if (this.timeDiscarded)
			{
				this.totalIdleTimeIngame += Time.deltaTime;
			}
			else
			{
				this.levelTime -= this.widgetSwitchBackToBoothMode.PlayerIsIdleTime;
				this.totalIdleTimeIngame += this.discardTimeWhenIdle;
				this.timeDiscarded = true;
			}
		}
		else
		{
			this.timeDiscarded = false;
			this.levelTime += Time.deltaTime;
		}
	}

	private void OnLevelLoaded(int levelIndex)
	{
		// A repeated load of the same level keeps its running time and deaths.
		if (this.levelIndex == levelIndex)
		{
			return;
		}
		this.levelTime = 0f;
		this.levelDeaths = 0;
		this.levelIndex = levelIndex;
	}

	private void OnLevelFinished(int levelindex, int score)
	{
		this.WriteLevelLine(new int?(score));
	}

	private void OnGameOver(GameOverReason reason)
	{
		// For any reason other than Finished, the level is written as unfinished; with Finished,
		// no level line is added here.
		if (reason != GameOverReason.Finished)
		{
			this.WriteLevelLine(null);
		}
		this.lines.Add("- Game Over: " + reason);
	}

	private void OnPlayerDied(Player player)
	{
		this.levelDeaths++;
	}

	private void OnSwitchBackToBoothMode(float idleTimeSpent)
	{
		// The reported idle time is removed from the idle total, which is why the summary line may
		// say it excludes the time before switching back.
		this.totalIdleTimeIngame -= idleTimeSpent;
		this.WriteLevelLine(null);
		this.lines.Add(string.Format("- Idle for {0} seconds. Switching back to booth mode.", Mathf.CeilToInt(idleTimeSpent)));
		this.idleTimeSpentBeforeSwitchingBack = idleTimeSpent;
	}

	private void WriteLevelLine(int? score)
	{
		// Level 3 with 2 deaths and 41.2 seconds gives "- Level 03: 2 deaths, 42 seconds", since
		// the seconds are rounded up.
		string text = string.Format("- Level {0}: {1} deaths, {2} seconds", this.levelIndex.ToString("00"), this.levelDeaths, Mathf.CeilToInt(this.levelTime));
		if (score == null)
		{
			text += " - UNFINISHED";
		}
		else
		{
			text += string.Format(", {0} points", score);
		}
		// Every written level line adds to the total, finished or not, once: the level's counts
		// start again from zero.
		this.totalPlayTime += this.levelTime;
		this.levelTime = 0f;
		this.levelDeaths = 0;
		this.lines.Add(text);
	}

	/// <summary>
	/// Runs once per session. The name line goes first, the totals go last, and the idle total is
	/// listed only when it exceeds one second. The file is opened for appending, so each session
	/// adds a block after the previous ones.
	/// </summary>
	private void WriteAllToFile()
	{
		if (this.statisticsWritten)
		{
			return;
		}
		if (this.playerName.Length > 0)
		{
			this.lines.Insert(0, "Player Name: " + this.playerName);
		}
		else
		{
			this.lines.Insert(0, "No player name given");
		}
		this.lines.Add(string.Format("- Total play time: {0} seconds", Mathf.CeilToInt(this.totalPlayTime)));
		if (this.totalIdleTimeIngame > 1f)
		{
			string idleLine = string.Format("- Total play time discarded as idle: {0} seconds", Mathf.CeilToInt(this.totalIdleTimeIngame));
			if (this.idleTimeSpentBeforeSwitchingBack > 0f)
			{
				idleLine += string.Format(" (not counting the time before switching back)", new object[0]);
			}
			this.lines.Add(idleLine);
		}
		this.lines.Add("\n\n");
		using (StreamWriter streamWriter = new StreamWriter("booth statistics.txt", true))
		{
			foreach (string line in this.lines)
			{
				streamWriter.WriteLine(line);
			}
		}
		this.statisticsWritten = true;
	}
}
