using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The bestiary, booth mode, gamepads and touch, each reached from the main menu: the main menu's buttons switching to
/// the bestiary and back, the bestiary's cages of unlocked enemies, booth mode's attract loop, its way back from an idle game and its exit sequence, the gamepad control
/// schemes steered by input axes, and the touch controls on a mobile platform.
/// </summary>
public class DeviceAndBoothTests
{
	[Fact]
	public void TheBestiaryKeepsTheUnlockedEnemiesAliveInTheirCagesPageByPage()
	{
		using (GameRun run = new GameRun("Menu")) {
			// As a finished level approves the enemies it spawned.
			PersistentPlayerData.Instance.EnemyInstantiated("Wanderer");
			PersistentPlayerData.Instance.EnemyInstantiated("Spinner");
			PersistentPlayerData.Instance.ApproveSeenEnemies();
			run.Do("wait 0.5");
			Assert.Contains("] Net Catcher", run.Screen);
			Assert.Contains("[Play]", run.Screen);
			Assert.Contains("[Bestiary]", run.Screen);
			Assert.Contains("[Exit]", run.Screen);
			run.Do("click \"[Bestiary]\"\nwait 0.5");
			Assert.Contains("] Bestiary\n", run.Screen);
			Assert.Contains("[Back]", run.Screen);
			Assert.DoesNotContain("[Play]", run.Screen);
			Assert.Equal(new[] { "Wanderer", "Wanderer" }, CageInhabitants("Wanderers"));
			Assert.Equal(new[] { "Spinner", "Spinner" }, CageInhabitants("Spinners"));
			Assert.Empty(CageInhabitants("Chasers"));
			// The locked Drifter is missing from the Wanderers; no Chaser nor Seeker is caught yet.
			Assert.Contains("Some inhabitants have not been caught yet.", run.Screen);
			Assert.Contains("Its inhabitants have not been caught yet.", run.Screen);
			Assert.Contains("Its inhabitant has not been caught yet.", run.Screen);
			Assert.DoesNotContain("[Previous Page]", run.Screen);

			// A click where the hidden button would be is nothing; the next page is the next room.
			run.Do("click 156 55\nclick \"[Next Page]\"\nwait 0.5");
			Assert.Contains("Clockworks", run.Screen);
			Assert.Empty(CageInhabitants("Wanderers"));
			run.Do("click \"[Next Page]\"\nclick \"[Next Page]\"\nwait 0.5");
			Assert.Contains("Hatchlings", run.Screen);
			Assert.DoesNotContain("[Next Page]", run.Screen);
			run.Do("click \"[Previous Page]\"\nwait 0.5");
			Assert.Contains("Swimmers", run.Screen);

			// Back in the main menu and in again: the first room.
			run.Do("key Escape\nwait 0.5");
			Assert.Contains("[Play]", run.Screen);
			Assert.DoesNotContain("[Back]", run.Screen);
			run.Do("click \"[Bestiary]\"\nwait 0.5");
			Assert.Equal(2, CageInhabitants("Wanderers").Length);
		}
	}

	[Fact]
	public void ACageRefillsAnEntryWithARespawnLimitOnceItsDelayIsOver()
	{
		using (GameRun run = new GameRun("Menu")) {
			PersistentPlayerData.Instance.EnemyInstantiated("Asteroid");
			PersistentPlayerData.Instance.ApproveSeenEnemies();
			run.Do("wait 0.5\nclick \"[Bestiary]\"\nwait 0.5");
			Enemy asteroid = Cage("Asteroids").GetComponentInChildren<Enemy>();
			Object.Destroy(asteroid.gameObject);
			run.Do("wait 1.5");
			Assert.Contains("Inhabitant respawning in 2 s", run.Screen);
			Assert.Empty(CageInhabitants("Asteroids"));
			run.Do("wait 1.6");
			Assert.Equal(new[] { "Asteroid" }, CageInhabitants("Asteroids"));
			Assert.DoesNotContain("respawning", run.Screen);
		}
	}

	[Fact]
	public void BoothModeRunsItsAttractLoopAndAnIdleGameGoesBackToItAndLogsTheSession()
	{
		string previousDirectory = Directory.GetCurrentDirectory();
		string directory = Directory.CreateTempSubdirectory("booth").FullName;
		Directory.SetCurrentDirectory(directory);
		// The game's frames are cheaper with this background; the booth waits over half a minute of them.
		Backgrounds.Kind = "Blocks";
		try {
			using (GameRun run = new GameRun("Menu")) {
				run.Do("wait 0.5\nclick \"[Booth Mode]\"\nwait 0.5");
				Assert.Contains("hold the left mouse button and click the right one 5 times", run.Screen);
				run.Do("click \"[Without Internet]\"\nwait 0.5");
				Assert.True(Settings.Instance.BoothMode);
				Assert.False(Settings.Instance.InternetActiveMode);
				Assert.Equal(int.MaxValue - 1, PersistentPlayerData.Instance.NormalModeMaxLevel);
				Assert.Contains("Hatchling", PersistentPlayerData.Instance.UnlockedEnemies);

				// The attract loop: the title over the bare backdrop until someone moves the mouse or presses a key;
				// 15 s without input bring it back.
				Assert.DoesNotContain("[Play]", run.Screen);
				Renderer overlay = Object.FindObjectOfType<EnemyBackdrop>().GetComponentsInChildren<Renderer>().First(r => r.name == "Overlay");
				Assert.False(overlay.enabled);
				run.Do("mouse 600 300\nwait 0.5");
				Assert.Contains("[Select Level]", run.Screen);
				Assert.True(overlay.enabled);
				// Input while they show starts the 15 s again.
				run.Do("wait 10\nmouse 650 300\nwait 10");
				Assert.Contains("[Play]", run.Screen);
				run.Do("wait 5.5");
				Assert.DoesNotContain("[Play]", run.Screen);
				run.Do("key A\nwait 0.5");
				Assert.Contains("[Play]", run.Screen);

				// Nobody plays: 30 s after the last move a countdown covers the game, and Escape goes back at once (the
				// game's quit dialog, which the same Escape opens, leaves no pause behind).
				run.Do("click \"[Play]\"\nwait 5\nmouse 500 300\nwait 31.5");
				Assert.Equal("Game", Application.loadedLevelName);
				Assert.Contains("Back to the booth menu in 29 s.", run.Screen);
				run.Do("key Escape\nwait 0.5");
				Assert.Equal("Menu", Application.loadedLevelName);
				Assert.Contains("] Net Catcher", run.Screen);
				Assert.DoesNotContain("[Play]", run.Screen);
				run.Do("mouse 600 300\nwait 0.5\nwait 15");
				Assert.DoesNotContain("[Play]", run.Screen);

				string[] statistics = File.ReadAllLines("booth statistics.txt");
				Assert.Equal("No player name given", statistics[0]);
				Assert.StartsWith("Session started: ", statistics[1]);
				// The 5 s played count, not the time nobody played.
				Assert.Matches(@"^- Level 00: 0 deaths, [56] seconds - UNFINISHED$", statistics[2]);
				Assert.Matches(@"^- Idle for 3\d seconds\. Switching back to booth mode\.$", statistics[3]);

				// A new game leaves its intro; the program quitting while it runs still logs its session.
				run.Do("key A\nwait 0.5\nclick \"[Play]\"\nwait 4");
				Assert.True(GameManager.Instance.GameRunning);
				Engine.Run(new StringReader("quit"), TextWriter.Null);
				Assert.Equal(2, File.ReadAllLines("booth statistics.txt").Count(line => line.StartsWith("Session started: ")));
			}
		} finally {
			Backgrounds.Kind = null;
			Directory.SetCurrentDirectory(previousDirectory);
			Directory.Delete(directory, true);
		}
	}

	[Fact]
	public void BoothModeEndsOnlyOnFiveRightClicksWhileTheLeftButtonIsHeldOrOnShiftEscape()
	{
		using (GameRun run = new GameRun("Menu")) {
			// Away from where [Play] shows up: the first press would click it.
			run.Do("wait 0.5\nclick \"[Booth Mode]\"\nwait 0.5\nclick \"[Without Internet]\"\nwait 0.5\nmouse 100 650");
			foreach (int clicks in new[] { 4, 6, 5 }) {
				run.Do("down 0\n" + string.Concat(Enumerable.Repeat("down 1\nup 1\n", clicks)) + "up 0\nwait 0.2");
				Assert.Equal(clicks != 5, Settings.Instance.BoothMode);
			}
			// Leaving brings the internet back.
			Assert.True(Settings.Instance.InternetActiveMode);
			Assert.Contains("[Bestiary]", run.Screen);

			// [With Internet] shows where [Booth Mode] was pressed: the press that showed it doesn't choose it.
			run.Do("click \"[Booth Mode]\"\nwait 0.5");
			Assert.Contains("[With Internet]", run.Screen);
			Assert.False(Settings.Instance.BoothMode);
			run.Do("click \"[With Internet]\"\nwait 0.5\nkey Escape\nwait 0.2");
			Assert.True(Settings.Instance.BoothMode);
			run.Do("hold \"left shift\"\nkey Escape\nrelease \"left shift\"\nwait 0.2");
			Assert.False(Settings.Instance.BoothMode);
			Assert.Contains("[Bestiary]", run.Screen);
		}
	}

	[Fact]
	public void AGamepadsStickAndTriggerSteerTheShipsThroughTheKeyboardOrTheJoystick()
	{
		using (GameRun run = StartGameFromTheMenu(false)) {
			Player player = EntityManager.Instance.Players[0];
			PlayerControlController controller = player.GetComponent<PlayerControlController>();

			// A stick inside its dead zone leaves the mouse in control.
			run.Do("axis \"Pad1 X\" 0.2\nwait 0.2");
			Assert.True(player.GetComponent<PlayerControlMouse>().enabled);
			Assert.False(controller.enabled);

			float x = player.transform.position.x;
			run.Do("axis \"Pad1 X\" 1\nwait 0.3\naxis \"Pad1 X\" 0");
			Assert.True(controller.enabled);
			Assert.False(player.GetComponent<PlayerControlMouse>().enabled);
			Assert.True(player.transform.position.x > x + 2);

			// Unity's joystick axes: y is down, the trigger opens the net.
			float y = player.transform.position.y;
			float distance = player.TargetShipDistance;
			run.Do("axis axis1_1 -1\nwait 0.3\naxis axis1_1 0\naxis axis1_2 1\nwait 0.5\naxis axis1_2 0");
			Assert.True(player.transform.position.y > y + 2);
			Assert.True(player.TargetShipDistance > distance + 1);
		}
	}

	[Fact]
	public void WithTheSettingTheStickMovesACursorTheShipsFollow()
	{
		using (GameRun run = StartGameFromTheMenu(false, "ControllerMouse")) {
			Player player = EntityManager.Instance.Players[0];
			float x = player.transform.position.x;
			run.Do("axis \"Pad1 X\" 1\nwait 0.3\naxis \"Pad1 X\" 0\nwait 0.5");
			Assert.True(player.GetComponent<PlayerControlControllerMouse>().enabled);
			Assert.True(player.transform.position.x > x + 3);
		}
	}

	[Fact]
	public void OnAMobilePlatformTouchesPressButtonsSwitchTheOrientationAndSteerTheShips()
	{
		using (GameRun run = new GameRun("Menu", mobile: true)) {
			run.Do("wait 0.5");
			Assert.DoesNotContain("[Exit]", run.Screen);
			Assert.DoesNotContain("[Full Screen]", run.Screen);
			Touch(run, "[Switch Orientation]");
			Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
			Touch(run, "[Switch Orientation]");
			Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);

			// The menu's invisible player follows a moving finger; its lift ends it once.
			int ended = 0;
			PointInputManager.Instance.EventTouchEnded += fingerId => ended++;
			run.Do("touch 1 900 500\ntouch 1 1000 540\nuntouch 1");
			Assert.True(Vector2.Distance(new Vector2(10, 5), EntityManager.Instance.Players[0].transform.position) < 0.01f);
			run.Do("frames 1");
			Assert.Equal(1, ended);

			Touch(run, "[Bestiary]");
			Assert.Contains("] Bestiary\n", run.Screen);
			Touch(run, "[Back]");
			Touch(run, "[Play]");
			run.Do("wait 3.5");
			Assert.Equal("Game", Application.loadedLevelName);
			Player player = EntityManager.Instance.Players[0];
			Assert.True(player.GetComponent<PlayerControlTouchMouse>().enabled);

			// One finger steers; a finger in the right edge strip drags the ships apart.
			run.Do("touch 1 1000 360\nwait 0.5\nuntouch 1");
			Assert.True(player.transform.position.x > 3);
			float distance = player.TargetShipDistance;
			run.Do("touch 2 1275 200\ntouch 2 1275 500\nwait 1\nuntouch 2");
			Assert.True(player.TargetShipDistance > distance + 4);
		}
	}

	[Fact]
	public void WithTheSettingEachFingerHoldsAShipAndAThirdIsIgnored()
	{
		using (GameRun run = StartGameFromTheMenu(true, "TouchDirect")) {
			Player player = EntityManager.Instance.Players[0];
			Assert.True(player.GetComponent<PlayerControlTouchDirect>().enabled);
			// Ship 0 is the lower one: the lower finger takes it.
			run.Do("touch 1 460 180\ntouch 2 820 540\nwait 1");
			Vector3 lower = player.PlayerShips[0].transform.position, upper = player.PlayerShips[1].transform.position;
			Assert.True(lower.x < -2 && lower.y < -2 && upper.x > 2 && upper.y > 2);
			// The ships stay in the player's plane, in front of the background.
			Assert.Equal(player.OffsetZ, lower.z);
			Assert.Equal(player.OffsetZ, upper.z);
			// A third finger moves nothing; the second one's way is its ship's way.
			run.Do("touch 3 640 700\ntouch 3 100 100\nwait 0.5");
			Assert.Equal(upper, player.PlayerShips[1].transform.position);
			run.Do("touch 2 1000 540\nwait 1");
			Assert.True(player.PlayerShips[1].transform.position.x > upper.x + 3);

			// Both fingers on one point give no direction: the ships keep their targets, then follow again.
			run.Do("touch 2 460 180\nwait 0.5\ntouch 2 820 540\nwait 1");
			Assert.True(Vector3.Distance(upper, player.PlayerShips[1].transform.position) < 0.01f);
		}
	}

	/// <summary>
	/// The first level, from the main menu's Play on a fresh profile, once its intro is over: in fullscreen on the
	/// desktop (no mouse speed calibration first), or touched on a mobile platform; with the control schemes offered.
	/// </summary>
	internal static GameRun StartGameFromTheMenu(bool mobile, string controls = null)
	{
		GameRun run = new GameRun("Menu", mobile: mobile, controls: controls);
		run.Do("wait 0.5");
		if (mobile) {
			Touch(run, "[Play]");
		} else {
			Engine.SetScreen(1280, 720, true);
			run.Do("click \"[Play]\"");
		}
		run.Do("wait 3.5");
		Assert.True(GameManager.Instance.GameRunning);
		return run;
	}

	/// <summary>
	/// A finger on the middle of a text drawn on the screen (GUI rects have their origin top-left, touches bottom-left).
	/// </summary>
	static void Touch(GameRun run, string text)
	{
		Vector2 centre = run.TextRect(text).center;
		run.Do(string.Format(CultureInfo.InvariantCulture, "touch 9 {0} {1}\nuntouch 9\nwait 0.2", centre.x, Screen.height - centre.y));
	}

	static MenuBestiaryCage Cage(string title)
	{
		FieldInfo cageData = typeof(MenuBestiaryCage).GetField("cageData", BindingFlags.Instance | BindingFlags.NonPublic);
		return Object.FindObjectsOfType<MenuBestiaryCage>().FirstOrDefault(cage => ((MenuBestiary.CageData)cageData.GetValue(cage)).TitleKey == title);
	}

	/// <summary>
	/// The names of the enemies alive in the shown cage of that title (none if no such cage is shown).
	/// </summary>
	static string[] CageInhabitants(string title)
	{
		MenuBestiaryCage cage = Cage(title);
		return cage == null ? new string[0] : cage.GetComponentsInChildren<Enemy>().Select(enemy => enemy.name).ToArray();
	}
}
