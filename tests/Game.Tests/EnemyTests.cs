using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The enemy kinds in the Game scene: a level of several kinds played to its end with the net, every kind in the
/// campaign, the bestiary and a level, then the rules that break quietly (protection, splitting, replication).
/// </summary>
public class EnemyTests
{
	[Fact]
	public void ALevelOfSeveralKindsPlaysToItsEndWithTheNet()
	{
		using (GameRun run = StartLevel("<enemy id=\"Wanderer\"/><enemy id=\"Drifter\"/><enemy id=\"Spinner\"/><enemy id=\"ZigZagger\"/><enemy id=\"Replicator\"/>")) {
			for (int round = 0; round < 80 && EntityManager.Instance.CatchableEntitiesCount > 0; round++) {
				run.CatchNearestEnemy();
			}
			run.Do("wait 4");
			Assert.Contains("Sector Clear", run.Screen);
			Assert.True(LevelManager.Instance.NewScoreEntrySector.Score > 0);
		}
	}

	[Fact]
	public void EveryKindIsInTheCampaignAndTheBestiaryAndRunsInALevel()
	{
		string log = GameRun.Output(() => {
			using (GameRun run = StartLevel(null)) {
				string[] kinds = EnemyManager.Instance.AllEnemyCreators.Select(kind => kind.name).ToArray();
				foreach (string file in new[] { "Campaign.xml", "Bestiary.xml" }) {
					XDocument data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Data", file));
					Assert.Empty(kinds.Except(data.Descendants("enemy").Select(enemy => (string)enemy.Attribute("id"))));
				}
				Assert.True(EntityManager.Instance.CatchableEntitiesCount >= kinds.Length);
				run.Do("wait 15");
			}
		});
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void AProtectedEnemyIsCaughtOnlyOnceTheOthersAreGone()
	{
		using (GameRun run = StartLevel("<enemy id=\"Drifter\" count=\"2\"/>" +
			"<enemy id=\"Wanderer\"><protectionByCount remainingEnemiesAllowed=\"2\"/></enemy>" +
			"<enemy id=\"ZigZagger\"><protectionById remainingEnemiesAllowed=\"ZigZagger, Wanderer\"/></enemy>")) {
			Enemy wanderer = Find("Wanderer")[0];
			Enemy zigZagger = Find("ZigZagger")[0];
			Assert.True(wanderer.ProtectedFromCatch && zigZagger.ProtectedFromCatch);
			Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<ProtectionCircleMarker>().Length);
			Assert.False(wanderer.CanCurrentlyBeCaught || zigZagger.CanCurrentlyBeCaught);
			Find("Drifter")[0].Caught();
			run.Do("frames 2");
			Assert.True(wanderer.ProtectedFromCatch && zigZagger.ProtectedFromCatch);
			Find("Drifter")[0].Caught();
			run.Do("frames 2");
			Assert.False(wanderer.ProtectedFromCatch || zigZagger.ProtectedFromCatch);
			run.Do("wait 2");
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<ProtectionCircle>());
		}
	}

	[Fact]
	public void AnAsteroidHitByAShipSplitsIntoGrowingPiecesThatShareItsPoints()
	{
		using (GameRun run = StartLevel("<enemy id=\"Asteroid\"/>")) {
			Find("Asteroid")[0].transform.position = EntityManager.Instance.PlayerShips[0].transform.position;
			run.Do("frames 3");
			Enemy[] pieces = Find("Asteroid");
			Assert.Equal(3, pieces.Length);
			Assert.Equal(300, pieces.Sum(piece => piece.Points));
			Assert.All(pieces, piece => Assert.False(piece.GetComponent<SpecializedAsteroid>().FullyGrown));
			// While pushed apart they do not wander.
			Assert.All(pieces, piece => Assert.False(piece.GetComponent<MovementRandom>().enabled));
			// Each grows to full size within its growth time (once grown, a ship may split it again).
			bool[] grown = new bool[pieces.Length];
			for (int frame = 0; frame < 220; frame++) {
				run.Do("frames 1");
				for (int i = 0; i < pieces.Length; i++) {
					grown[i] |= pieces[i].GetComponent<SpecializedAsteroid>().FullyGrown;
				}
			}
			Assert.All(grown, Assert.True);
		}
	}

	[Fact]
	public void ReplicationStopsAtItsLimits()
	{
		using (GameRun run = StartLevel("<enemy id=\"Multiplier\"/><enemy id=\"Replicator\"/>")) {
			List<string> added = new List<string>();
			EntityManager.Instance.EventCatchableEntityAdded += entity => added.Add(entity.transform.name);
			run.Do("wait 25");
			// At most three replicas, which fade once the replicator is gone.
			Assert.Equal(3, added.Count(name => name.StartsWith("Replica(")));
			Assert.NotEmpty(Find("Replica"));
			Find("Replicator")[0].Caught();
			run.Do("wait 2");
			Assert.Empty(Find("Replica"));
			run.Do("wait 10");
			// Three generations of two copies each; the copies share the first one's points.
			Assert.Equal(7, Find("Multiplier").Length);
			Assert.Equal(400, Find("Multiplier").Sum(copy => copy.Points));
		}
	}

	/// <summary>
	/// The Game scene on a one-level sector of the given enemies (null: one of every kind), once the level's intro is
	/// over. The screen is full so the cursor is not locked: the mouse points where it is.
	/// </summary>
	static GameRun StartLevel(string enemies)
	{
		GameRun run = new GameRun("Menu");
		Engine.SetScreen(1280, 720, true);
		enemies = enemies ?? string.Concat(EnemyManager.Instance.AllEnemyCreators.Select(kind => "<enemy id=\"" + kind.name + "\"/>"));
		return run.Do("mouse 640 360").StartGame("<campaign><sector title=\"S\" scoreId=\"100\"><level title=\"L\" scoreId=\"1\" bestRatingScore=\"500\">" + enemies + "</level></sector></campaign>", 0);
	}

	static Enemy[] Find(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<Enemy>().Where(enemy => enemy.name == name).ToArray();
	}

	[Fact]
	public void AShyEnemyFadesOutAsAShipComesNear()
	{
		using (GameRun run = StartLevel("<enemy id=\"Shy\"/>")) {
			Enemy shy = Find("Shy")[0];
			Renderer renderer = shy.GetComponent<AbstractShape>().renderer;
			Vector2 ship = EntityManager.Instance.PlayerShips[0].transform.position;
			Vector2 away = new Vector2(ship.x > 0 ? -1 : 1, 0);
			// Hidden within 3 of the nearest ship, fully seen from 10, half seen halfway.
			foreach (float distance in new[] { 2f, 6.5f, 12f }) {
				shy.transform.position = ship + away * distance;
				run.Do("frames 1");
				float nearest = EntityManager.Instance.PlayerShips.Min(s => Vector2.Distance(s.transform.position, shy.transform.position));
				Assert.Equal(Mathf.Clamp01((nearest - 3) / 7), renderer.material.color.a, 2);
			}
		}
	}

	[Fact]
	public void ZigZaggersWaitTheirExtraStartTimeBeforeTheFirstJump()
	{
		// Time shift offsets 0 and 1 pick extra start waits of 0 and 1 s from the kind's range.
		using (GameRun run = StartLevel("<enemy id=\"ZigZagger\" count=\"2\"><timeShiftOffset start=\"0\" step=\"1\"/></enemy>")) {
			Enemy[] zigZaggers = Find("ZigZagger").OrderBy(zigZagger => zigZagger.TimeShiftOffset).ToArray();
			Vector3[] start = zigZaggers.Select(zigZagger => zigZagger.transform.position).ToArray();
			float[] firstJump = new float[2];
			for (int frame = 0; frame < 300 && firstJump.Contains(0); frame++) {
				run.Do("frames 1");
				for (int i = 0; i < 2; i++) {
					if (firstJump[i] == 0 && zigZaggers[i].transform.position != start[i]) {
						firstJump[i] = Time.time;
					}
				}
			}
			Assert.DoesNotContain(0, firstJump);
			// The second about a second later (entity time, which the fixed steps take from the frame's).
			Assert.InRange(firstJump[1] - firstJump[0], 0.9f, 1.5f);
		}
	}
}
