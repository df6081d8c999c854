using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The Game scene: a level played from the menu's Play with the mouse, then the level loop's rules on a short
/// campaign of the tests' own (scoring and combos, stars, level and sector end, life modes).
/// </summary>
public class LevelTests
{
	/// <summary>Two levels in the first sector, one in the second.</summary>
	const string Campaign =
		"<campaign>" +
		"<sector title=\"One\" scoreId=\"100\">" +
		"<level title=\"Alpha\" scoreId=\"1\" bestRatingScore=\"500\"><enemy id=\"Wanderer\" count=\"3\"/></level>" +
		"<level title=\"Beta\" scoreId=\"2\" bestRatingScore=\"500\"><enemy id=\"Wanderer\"/></level>" +
		"</sector>" +
		"<sector title=\"Two\" scoreId=\"200\">" +
		"<level title=\"Gamma\" scoreId=\"3\" bestRatingScore=\"500\"><enemy id=\"Wanderer\"/></level>" +
		"</sector>" +
		"</campaign>";

	[Fact]
	public void PlayFromTheMenuWinsTheFirstLevelWithTheNet()
	{
		using (GameRun run = new GameRun("Menu")) {
			// Play; a windowed first start asks for the mouse speed first. Its cursor follows the locked mouse's
			// movement, so the mouse is moved from a known point down onto [Continue].
			run.Do("wait 0.5\nmouse 640 627\ndown 0\nup 0\nwait 0.5");
			Assert.Contains("[Continue]", run.Screen);
			run.Do("mouse 640 611\nwait 0.2\ndown 0\nup 0\nwait 0.5");
			Assert.Equal("Game", Application.loadedLevelName);
			LevelManager levelManager = LevelManager.Instance;
			// The campaign opens with the tutorial (TutorialTests plays it): its enemy caught, the first level follows.
			run.Do("wait 3");
			GameRun.Catch(EntityManager.Instance.CatchableEntities.ToArray());
			run.Do("wait 3.5");
			Assert.Contains(levelManager.CurrentLevelData.Title, run.Screen);

			run.Do("wait 3");
			for (int round = 0; round < 40 && EntityManager.Instance.CatchableEntitiesCount > 0; round++) {
				run.CatchNearestEnemy();
			}
			Assert.Equal(0, EntityManager.Instance.CatchableEntitiesCount);
			run.Do("wait 0.5");
			Assert.Contains("Level clear", run.Screen);
			int score = EntityManager.Instance.Players[0].ScoreLevel;
			Assert.True(score > 0);

			run.Do("wait 3");
			Assert.Equal(2, levelManager.CurrentLevelData.LevelIndex);
			Assert.Contains(levelManager.CurrentLevelData.Title, run.Screen);
			Assert.Contains("Sector Score: " + score, run.Screen);
			// Stars for the score out of the first level's bestRatingScore, 340 in the campaign.
			Assert.Equal(Mathf.Min(5, score * 5 / 340), PersistentPlayerData.Instance.GetStarCount(1));
			Assert.Equal(1, PersistentPlayerData.Instance.NormalModeMaxLevel);
		}
	}

	[Fact]
	public void F1PausesAndAKeyResumesEachTimeAndEscapeAsksBeforeTheGameEnds()
	{
		using (GameRun run = DeviceAndBoothTests.StartGameFromTheMenu(false)) {
			for (int visit = 0; visit < 2; visit++) {
				run.Do("key F1\nwait 0.2");
				Assert.Contains("] Paused", run.Screen);
				Assert.Equal(0, Time.timeScale);
				run.Do("key A\nwait 0.2");
				Assert.DoesNotContain("] Paused", run.Screen);
				Assert.True(GameManager.Instance.GameRunning);
			}
			run.Do("key Escape\nwait 0.2");
			Assert.Contains("] Quit?", run.Screen);
			// The title stands above the message, as in the pause menu.
			Assert.True(run.TextRect("Quit?").yMax <= run.TextRect("Do you really want to end the game?").yMin);
			run.Do("click \"[No]\"\nwait 0.2");
			Assert.DoesNotContain("] Quit?", run.Screen);
			run.Do("key Escape\nwait 0.2\nclick \"[Yes]\"\nwait 0.2");
			Assert.True(GameManager.Instance.GameEnded);
		}
	}

	[Fact]
	public void CatchesScoreWithTheComboBonusAndEarnStars()
	{
		using (GameRun run = new GameRun("Menu").StartGame(Campaign, 0)) {
			List<ICatchableEntity> enemies = EntityManager.Instance.CatchableEntities.ToList();
			int points = enemies[0].Points;
			GameRun.Catch(enemies[0]);
			run.Do("frames 2");
			Assert.Contains("Level Score: " + points, run.Screen);
			// Within the combo time: a combo of 3 earns (3 - 1) x 15 % on top.
			GameRun.Catch(enemies[1], enemies[2]);
			int comboPoints = Mathf.RoundToInt(2 * points * 1.3f);
			run.Do("frames 2");
			Assert.Contains("+" + comboPoints + " x1.3", run.Screen);
			int expected = points + comboPoints;
			Assert.Equal(expected, EntityManager.Instance.Players[0].ScoreLevel);

			// No catchable left: the level ends with stars for the score out of bestRatingScore 500.
			run.Do("wait 0.5");
			Assert.Contains("Level clear", run.Screen);
			int stars = expected * 5 / 500;
			Assert.Equal(stars, LevelManager.Instance.NewScoreEntriesLevel[0].Stars);
			Assert.Equal(stars, PersistentPlayerData.Instance.GetStarCount(1));
			// The level ended before its introduction help's delay was over: the help stays hidden.
			run.Do("wait 1.5");
			Assert.DoesNotContain("Move the mouse to steer.", run.Screen);

			run.Do("wait 1.5");
			Assert.Contains("Beta", run.Screen);
			Assert.Equal(0, PersistentPlayerData.Instance.NormalModeMaxLevel);
		}
	}

	[Fact]
	public void TheSectorsLastLevelEndsTheGameAndNextSectorGoesOn()
	{
		using (GameRun run = new GameRun("Menu").StartGame(Campaign, 1)) {
			GameRun.Catch(EntityManager.Instance.CatchableEntities.ToArray());
			run.Do("wait 4");
			Assert.True(LevelManager.Instance.FinishedSector);
			Assert.Contains("Sector Clear", run.Screen);
			Assert.Contains("[Restart Sector]", run.Screen);
			Assert.Contains("[Back to Menu]", run.Screen);
			Assert.Equal(1, PersistentPlayerData.Instance.NormalModeMaxLevel);

			run.Do("click \"[Next Sector]\"\nwait 0.5");
			Assert.Equal(2, LevelManager.Instance.CurrentLevelData.LevelIndex);
			Assert.Contains("Gamma", run.Screen);
		}
	}

	[Fact]
	public void WithLimitedLivesADeathRestartsTheLevelUntilNoExtraLifeIsLeft()
	{
		using (GameRun run = new GameRun("Menu").StartGame(Campaign, 0)) {
			Player player = EntityManager.Instance.Players[0];
			GameRun.Catch(EntityManager.Instance.CatchableEntities.First());
			for (int extraLives = 1; extraLives >= 0; extraLives--) {
				player.HealthPercent = 0;
				run.Do("wait 0.5");
				Assert.Equal(extraLives, player.LifesLeft);
				Assert.Equal(1, player.HealthPercent);
				Assert.Equal(0, player.ScoreLevel);
				Assert.Equal(3, EntityManager.Instance.CatchableEntitiesCount);
				Assert.Contains("Extra Lives: " + extraLives, run.Screen);
				run.Do("wait 3");
			}
			player.HealthPercent = 0;
			run.Do("wait 2.5");
			Assert.True(GameManager.Instance.GameEnded);
			Assert.Contains("Game Over", run.Screen);
		}
	}

	[Fact]
	public void WithUnlimitedLivesWithMalusADeathCostsPoints()
	{
		using (GameRun run = new GameRun("Menu")) {
			Build.Set(GameSettings.Instance, "playerLifeMode", GameSettings.LifeMode.UnlimitedLivesWithMalus);
			run.StartGame(Campaign, 0);
			Player player = EntityManager.Instance.Players[0];
			player.HealthPercent = 0;
			run.Do("wait 0.5");
			Assert.Equal(-100, player.ScoreLevel);
			Assert.Contains("Level Score: -100", run.Screen);
			Assert.DoesNotContain("Extra Lives", run.Screen);
		}
	}

	[Fact]
	public void ACampaignOpeningWithAnXmlDeclarationAndACommentLoadsItsLevels()
	{
		using (GameRun run = new GameRun("Menu").StartGame("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!-- The tests' campaign -->\n" + Campaign, 1)) {
			Assert.Equal("Beta", LevelManager.Instance.CurrentLevelData.Title);
		}
	}

	[Fact]
	public void ASnakesRearSegmentLeftAloneKeepsFollowingItsPath()
	{
		using (GameRun run = new GameRun("Menu").StartGame("<campaign><sector title=\"S\" scoreId=\"100\"><level title=\"L\" scoreId=\"1\" bestRatingScore=\"500\"><enemy id=\"Snake\"/></level></sector></campaign>", 0)) {
			// The rear segment sits at the path's own index (0); the others lie ahead of it.
			FieldInfo index = typeof(MovementFollowSpline).GetField("index", BindingFlags.Instance | BindingFlags.NonPublic);
			MovementFollowSpline[] segments = Object.FindObjectsOfType<MovementFollowSpline>();
			MovementFollowSpline rear = segments.Single(segment => (int)index.GetValue(segment) == 0);
			GameRun.Catch(segments.Where(segment => segment != rear).Select(segment => segment.GetComponent<Enemy>()).ToArray());
			for (int second = 0; second < 18; second++) {
				Vector3 position = rear.transform.position;
				run.Do("wait 1");
				Assert.True(Vector3.Distance(position, rear.transform.position) > 1);
			}
		}
	}
}
