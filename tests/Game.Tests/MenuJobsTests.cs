/*
 * Each test drives a fresh GameRun through typed input commands and checks the texts it reads back
 * from the screen, sometimes together with the singletons behind the menus. Saved progress,
 * settings and tournaments are seeded directly on PersistentPlayerData, Settings and
 * TournamentManager. This happens after the run is built, because its constructor resets the
 * engine, and before the first wait, so the menu reads the seeded state when it appears. The
 * helpers below find buttons by object name, parse place numbers out of the screen text and click
 * through the locked cursor of the mouse speed menu.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu jobs from the main menu: the levels menu with the saved progress, the showcase, the tournament, the mouse
/// speed calibration, the settings hotkeys and the fullscreen button; then the rules that break quietly (progress
/// unlocking and what survives a restart, ranking ties and paging in the tournament results).
/// </summary>
public class MenuJobsTests
{
	[Fact]
	public void AClearedLevelIsListedWithItsStarsAndTheNextOneStartsFromTheLevelsMenu()
	{
		using (GameRun run = new GameRun("Menu")) {
			// Marking the mouse speed as already set keeps the windowed first start from opening
			// the calibration menu, so Play goes straight into the game.
			Settings.Instance.MouseSensitivityWhenLockedSet = true;
			// A fresh profile starts the first level at once.
			run.Do("wait 0.5\nclick \"[Play]\"\nwait 3.5");
			Assert.Equal(0, LevelManager.Instance.CurrentLevelData.LevelIndex);
			// The tutorial first (TutorialTests plays it), then the first level of enemies.
			GameRun.Catch(EntityManager.Instance.CatchableEntities.ToArray());
			// The first catch clears the tutorial; this wait covers the next level's intro, and
			// the second catch clears that level, whose score entry is index 1 in the sector's
			// list.
			run.Do("wait 6.5");
			GameRun.Catch(EntityManager.Instance.CatchableEntities.ToArray());
			run.Do("wait 4");
			int stars = LevelManager.Instance.NewScoreEntriesLevel[1].Stars.Value;
			Assert.True(stars > 0);

			// Quitting via Escape and Yes leads to the over menu; back in the main menu, Play now
			// opens the levels list, since the profile is no longer fresh.
			run.Do("key Escape\nwait 0.3\nclick \"[Yes]\"\nwait 3\nclick \"[Back to Menu]\"\nwait 0.5\nclick \"[Play]\"\nwait 1");
			Assert.Contains("] Levels\n", run.Screen);
			// Only the cleared level and the next one are listed; later levels such as Spin stay
			// hidden until reached.
			Assert.Contains("[Drifters]", run.Screen);
			Assert.Contains("[Changing Course]", run.Screen);
			Assert.DoesNotContain("[Spin]", run.Screen);
			Assert.True(Button("Changing Course").Highlighted);
			Assert.False(Button("Drifters").Highlighted);
			// Five stars a level: the cleared level's earned ones are filled.
			ScoreStar[] shown = Object.FindObjectsOfType<ScoreStar>();
			// Two listed levels with five stars each make 10.
			Assert.Equal(10, shown.Length);
			Assert.Equal(stars, shown.Count(star => star.StaticState == ScoreStar.State.Active));

			run.Do("click \"[Changing Course]\"\nwait 0.5");
			Assert.Equal("Game", Application.loadedLevelName);
			Assert.Equal(2, LevelManager.Instance.CurrentLevelData.LevelIndex);
			Assert.True(GameSettings.Instance.IsNormalMode);
		}
	}

	[Fact]
	public void AShowcaseEntryPlaysFromItsLevelAndItsOverMenuRestartsTheLevelOrGoesBack()
	{
		using (GameRun run = new GameRun("Menu")) {
			run.Do("wait 0.5");
			// The build line ends in "[Showcase]" too.
			run.MouseAt(run.TextRect("[Showcase]").center).Do("down 0\nup 0\nwait 0.5");
			Assert.Contains("[First Sector]", run.Screen);
			run.Do("click \"[Second Sector]\"\nwait 1");
			Assert.True(GameSettings.Instance.IsShowcaseMode);
			Assert.Equal("Chasers", LevelManager.Instance.CurrentLevelData.Title);

			run.Do("key Escape\nwait 0.3\nclick \"[Yes]\"\nwait 3");
			Assert.Contains("] Showcase Over\n", run.Screen);
			// Nothing was caught before quitting, so the over menu reports 0 points in the one
			// level played.
			Assert.Contains("You scored 0 points in 1 levels.", run.Screen);
			Assert.Contains("[Restart All]", run.Screen);

			run.Do("click \"[Restart Level]\"\nwait 1");
			Assert.True(GameSettings.Instance.IsShowcaseMode);
			Assert.Equal("Chasers", LevelManager.Instance.CurrentLevelData.Title);

			// Restart All goes back to the entry's first level.
			run.Do("key Escape\nwait 0.3\nclick \"[Yes]\"\nwait 3\nclick \"[Restart All]\"\nwait 1");
			Assert.True(GameSettings.Instance.IsShowcaseMode);
			Assert.Equal("Chasers", LevelManager.Instance.CurrentLevelData.Title);

			run.Do("key Escape\nwait 0.3\nclick \"[Yes]\"\nwait 3\nclick \"[Back to Menu]\"\nwait 0.5");
			Assert.Equal("Menu", Application.loadedLevelName);
			Assert.Contains("[Second Sector]", run.Screen);
		}
	}

	[Fact]
	public void TwoPlayersPlayTimedRoundsOfANewTournamentAndShareThePlaceOfTheirTie()
	{
		using (GameRun run = new GameRun("Menu")) {
			run.Do("wait 0.5\nclick \"[Tournament]\"\nwait 0.3");
			// A short round for the test; it is copied into each new tournament.
			Build.Set(Object.FindObjectOfType<MenuTournamentSelection>(), "playTime", 4f);
			run.Do("click \"[New Tournament]\"\nwait 0.2");
			// A fresh PlayerPrefs file holds no tournaments, so no numbered entry is shown yet.
			Assert.DoesNotContain("#1", run.Screen);
			NewTournament(run, "Spring Cup");
			NewTournament(run, "Autumn Cup");
			Assert.Contains("#2 Autumn Cup (", run.Screen);
			run.Do("click \"[Previous]\"\nwait 0.2");
			Assert.Contains("#1 Spring Cup (", run.Screen);
			Assert.Contains("Campaign (0:04)", run.Screen);

			// A name of only spaces does not start the round: the Menu scene stays loaded.
			run.Do("click \"[Start Round]\"\nwait 0.3\ntype \"  \"\nclick \"[Start]\"\nwait 0.2");
			Assert.Equal("Menu", Application.loadedLevelName);
			Vector2[] firstEnemies = PlayRound(run, "Ann");
			// Nothing is caught in the 4 s round, so the player ends on 0 points and 0 levels.
			Assert.Contains("Time is up, Ann! You scored 0 points and completed 0 of 29 levels.", run.Screen);
			run.Do("click \"[Back to Menu]\"\nwait 0.5");
			Assert.Contains("] Tournament Round\n", run.Screen);
			// Every round of a tournament meets the same enemies.
			Assert.Equal(firstEnemies, PlayRound(run, "Bob"));

			run.Do("click \"[Back to Menu]\"\nwait 0.5\nclick \"[Back]\"\nwait 0.3");
			Assert.Contains("#1 Spring Cup (", run.Screen);
			Assert.Contains("2 participants", run.Screen);
			// Space does not reveal the whole list (Bob is still missing); Return does.
			run.Do("click \"[Show Results]\"\nwait 0.2\nkey Space");
			Assert.Contains("] Ann\n", run.Screen);
			Assert.DoesNotContain("] Bob\n", run.Screen);
			run.Do("key Return");
			Assert.Contains("] Bob\n", run.Screen);
			// Ann and Bob both scored 0, so they tie for first: the place "1." is printed once and
			// no "2." follows.
			Assert.Single(Regex.Matches(run.Screen, @"\] 1\.\n"));
			Assert.DoesNotContain("] 2.\n", run.Screen);
		}
	}

	[Fact]
	public void MouseSpeedIsCalibratedWithTheButtonsTheWheelAndTheKeys()
	{
		using (GameRun run = new GameRun("Menu")) {
			run.Do("wait 0.5\nclick \"[Mouse Speed]\"\nwait 0.3");
			// A fresh profile starts at speed 10; each button click moves it by 1, and scrolling
			// -3 lowers it by 3 (11 to 8).
			Assert.Contains("Current speed: 10", run.Screen);
			ClickLocked(run, "[Faster]");
			Assert.Contains("Current speed: 11", run.Screen);
			run.Do("scroll -3\nframes 1");
			Assert.Contains("Current speed: 8", run.Screen);
			ClickLocked(run, "[Slower]");
			Assert.Contains("Current speed: 7", run.Screen);
			// The menu shows the speed itself: no message over it.
			run.Do("key Plus\nframes 1");
			Assert.Contains("Current speed: 8", run.Screen);
			Assert.DoesNotContain("Mouse Speed: 8", run.Screen);

			ClickLocked(run, "[Continue]");
			Assert.Contains("[Play]", run.Screen);
			Assert.True(Settings.Instance.MouseSensitivityWhenLockedSet);
			// Leaving the calibration menu releases the cursor lock.
			Assert.False(Screen.lockCursor);
			// In the main menu the same hotkey changes the saved speed and shows it as a message.
			run.Do("key Minus\nframes 1");
			Assert.Contains("Mouse Speed: 7", run.Screen);
			Assert.Equal(7, Settings.Instance.MouseSensitivityWhenLocked);
		}
	}

	[Fact]
	public void TheSettingsHotkeysToggleAndTheirSettingsSurviveARestart()
	{
		using (GameRun run = new GameRun("Menu")) {
			run.Do("wait 0.5\nkey M\nframes 1");
			Assert.Contains("Music: Off", run.Screen);
			run.Do("key N\nframes 1");
			Assert.Contains("Sound Effects: Off", run.Screen);
			run.Do("key S\nframes 1");
			Assert.Contains("Screen Shake: Off", run.Screen);
			run.Do("key I\nframes 1");
			// The expected text holds a backslash followed by n, not a line break.
			Assert.Contains("Info Level: -1:\\nNo helpers", run.Screen);
			run.Do("hold LeftShift\nkey F5\nrelease LeftShift\nwait 0.6");
			Assert.Contains("Framerate: ", run.Screen);
			run.Do("key F\nframes 1");
			Assert.True(Screen.fullScreen);
			Assert.DoesNotContain("[Full Screen]", run.Screen);

			// Restart reuses the same PlayerPrefs file, so every toggled setting must be read back
			// from it.
			run.Restart();
			run.Do("wait 0.6");
			Assert.False(Settings.Instance.Music);
			Assert.False(Settings.Instance.Sfx);
			Assert.Equal(0f, Settings.Instance.ScreenShakeIntensity);
			Assert.Equal(-1, Settings.Instance.InfoLevel);
			Assert.Contains("Framerate: ", run.Screen);
		}
	}

	[Fact]
	public void TheFullScreenButtonLeavesTheWindowAndPlaySkipsTheMouseSpeed()
	{
		using (GameRun run = new GameRun("Menu")) {
			run.Do("wait 0.5\nclick \"[Full Screen]\"\nframes 1");
			Assert.True(Screen.fullScreen);
			Assert.DoesNotContain("[Full Screen]", run.Screen);
			// In fullscreen the mouse speed button is gone, and Play loads the game without asking
			// for calibration.
			Assert.DoesNotContain("[Mouse Speed]", run.Screen);
			run.Do("click \"[Play]\"\nwait 0.5");
			Assert.Equal("Game", Application.loadedLevelName);
		}
	}

	[Fact]
	public void ProgressListsTheLevelsUpToTheNextAndKeepsItAndTheSelectedSectorOverARestart()
	{
		using (GameRun run = new GameRun("Menu")) {
			Settings.Instance.MouseSensitivityWhenLockedSet = true;
			// Chasers, the second sector's first level, is done; progress only rises.
			PersistentPlayerData.Instance.FinishedNormalLevel(5);
			PersistentPlayerData.Instance.FinishedNormalLevel(3);
			run.Do("wait 0.5\nclick \"[Play]\"\nwait 1.5");
			Assert.Contains("[Seekers]", run.Screen);
			// Levels beyond the next one after the saved maximum are not listed.
			Assert.DoesNotContain("[Orbits]", run.Screen);
			Assert.DoesNotContain("[Rocks and Gears]", run.Screen);
			Assert.True(Button("Seekers").Highlighted);
			// The saved sector (the first) is shown, not the last one reached.
			Assert.True(Button("First Contact").Marked);

			// Clicking the Pursuit sector selects it; the selection must be stored, since the
			// restart below shows it marked again.
			run.Do("click \"[Pursuit]\"\nwait 1.5");
			run.Restart();
			run.Do("wait 0.5\nclick \"[Play]\"\nwait 1.5");
			Assert.Contains("] Levels\n", run.Screen);
			Assert.Equal(5, PersistentPlayerData.Instance.NormalModeMaxLevel);
			Assert.True(Button("Seekers").Highlighted);
			Assert.True(Button("Pursuit").Marked);
			Assert.False(Button("First Contact").Marked);
		}
	}

	[Fact]
	public void TournamentResultsRankTiesTogetherAndPageFromTheFirstPageOfEachTournament()
	{
		using (GameRun run = new GameRun("Menu")) {
			// Entries are added in reverse, so P0 gets 100 and P11 gets 900. The places are 900:
			// 1, the two 800s: 2, 700: 4, the three 600s: 5, 500: 8, 400: 9, 300: 10, 200: 11 and
			// 100: 12.
			int[] scores = { 900, 800, 800, 700, 600, 600, 600, 500, 400, 300, 200, 100 };
			TournamentManager tournaments = TournamentManager.Instance;
			// CreateTournament's return value is used as the index into Tournaments.
			int spring = tournaments.CreateTournament("Spring Cup", "Campaign", "<campaign/>", "Campaign", 300);
			tournaments.CreateTournament("Autumn Cup", "Campaign", "<campaign/>", "Campaign", 300);
			for (int i = 0; i < scores.Length; i++) {
				tournaments.Tournaments.ElementAt(spring).AddEntry("P" + i, scores[scores.Length - 1 - i]);
			}
			tournaments.Tournaments.Last().AddEntry("Ann", 50);

			run.Do("wait 0.5\nclick \"[Tournament]\"\nwait 0.3\nclick \"[Previous]\"\nwait 0.2\nclick \"[Show Results]\"\nwait 0.2");
			// The results list shows no place until Return is pressed.
			Assert.DoesNotContain("] 1.\n", run.Screen);
			run.Do("key Return");
			// Ten rows fill the first page, but tied rows print their place only once, giving
			// seven labels from P11 down to the 300 entry.
			Assert.Equal(new[] { "1.", "2.", "4.", "5.", "8.", "9.", "10." }, Places(run));
			Assert.Contains("] P11\n", run.Screen);
			Assert.DoesNotContain("] P0\n", run.Screen);
			Assert.DoesNotContain("[Previous Page]", run.Screen);

			run.Do("click \"[Next Page]\"\nframes 1");
			Assert.Equal(new[] { "11.", "12." }, Places(run));
			Assert.Contains("] P0\n", run.Screen);
			Assert.Contains("[Previous Page]", run.Screen);

			// Moving to the next tournament and showing its results starts again on the first
			// page, so no previous page button appears.
			run.Do("key Escape\nwait 0.2\nclick \"[Next]\"\nwait 0.2\nclick \"[Show Results]\"\nwait 0.2\nkey Return");
			Assert.Contains("] Autumn Cup\n", run.Screen);
			Assert.Equal(new[] { "1." }, Places(run));
			Assert.DoesNotContain("[Previous Page]", run.Screen);
		}
	}

	/// <summary>
	/// Types a title into the new tournament's name field (left of its button) and creates it.
	/// </summary>
	static void NewTournament(GameRun run, string title)
	{
		// The x of 100 (GUI pixels from the left) lies in the name field left of the button;
		// clicking there focuses the field before the title is typed.
		run.MouseAt(new Vector2(100, run.TextRect("[New Tournament]").center.y)).Do("down 0\nup 0\ntype " + title + "\nclick \"[New Tournament]\"\nwait 0.2");
	}

	/// <summary>
	/// Starts a round under the name until its time is up; gives where the first level's enemies began.
	/// </summary>
	static Vector2[] PlayRound(GameRun run, string playerName)
	{
		// The 30 frames let the game scene spawn its enemies, so their start positions are read
		// before they move.
		run.Do("type " + playerName + "\nclick \"[Start]\"\nframes 30");
		Assert.True(GameSettings.Instance.IsTournamentMode);
		Vector2[] enemies = EntityManager.Instance.CatchableEntities.Select(enemy => (Vector2)enemy.transform.position).ToArray();
		Assert.NotEmpty(enemies);
		// Waits well past the 4 s round set in the tournament test, so the round has timed out and
		// its over menu shows.
		run.Do("wait 9.5");
		Assert.True(LevelManager.Instance.TimeIsUp);
		Assert.Contains("] Round Over\n", run.Screen);
		return enemies;
	}

	static GuiButton Button(string label)
	{
		// Buttons are matched by their object name, "Button: " plus the label; Single throws if
		// none or several match.
		return Object.FindObjectsOfType<GuiButton>().Single(button => button.name == "Button: " + label);
	}

	/// <summary>The place numbers shown in the results, top to bottom.</summary>
	static string[] Places(GameRun run)
	{
		// Only lines ending in "] " plus a number and a dot count, so a tied row that prints no
		// place is skipped.
		return Regex.Matches(run.Screen, @"\] (\d+\.)\n").Select(match => match.Groups[1].Value).ToArray();
	}

	/// <summary>
	/// Clicks a button with the locked cursor of the mouse speed menu, which moves as the game's cursor does.
	/// </summary>
	static void ClickLocked(GameRun run, string text)
	{
		Vector2 centre = run.TextRect(text).center;
		// TextRect gives GUI coordinates with the origin at the top left; the y is flipped to
		// screen coordinates before conversion to a world point, which CursorTo then reaches
		// through the locked-cursor movement.
		run.CursorTo(Camera.main.ScreenToWorldPoint(new Vector3(centre.x, Screen.height - centre.y))).Do("down 0\nup 0\nframes 1");
	}

	[Fact]
	public void TheShowcaseListsNoEntrySetInvisible()
	{
		using (GameRun run = new GameRun("Menu")) {
			// The second entry set invisible, as the inspector would.
			object showcase = typeof(MainMenuManager).GetField("menuShowcase", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MainMenuManager.Instance);
			System.Array entries = (System.Array)typeof(MenuShowcase).GetField("entriesData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(showcase);
			Build.Set(entries.GetValue(1), "visible", false);
			run.Do("wait 0.5");
			run.MouseAt(run.TextRect("[Showcase]").center).Do("down 0\nup 0\nwait 0.5");
			Assert.Contains("[First Sector]", run.Screen);
			Assert.DoesNotContain("[Second Sector]", run.Screen);
		}
	}
}
