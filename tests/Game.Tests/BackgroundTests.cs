using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The scenes' procedural backgrounds: the Game's builds its mesh and builds anew when a level ends.
/// </summary>
public class BackgroundTests
{
	static Mesh BackgroundMesh()
	{
		return UnityEngine.Object.FindObjectOfType<Background>().GetComponent<MeshFilter>().sharedMesh;
	}

	[Fact]
	public void TheGameBackgroundBuildsItsMeshAndBuildsAnewWhenALevelEnds()
	{
		// The campaign's first level of enemies: it opens with the tutorial (TutorialTests plays it).
		using (var run = new GameRun("Menu").StartGame(Build.Data("Campaign.xml").text, 1)) {
			Mesh mesh = BackgroundMesh();
			Assert.True(mesh.triangles.Length / 3 >= 1000, "triangles: " + mesh.triangles.Length / 3);
			Vector3[] built = mesh.vertices;
			Vector3[] atLevelEnd = null;
			LevelManager.Instance.EventLevelFinished += (level, score) => atLevelEnd = mesh.vertices;

			run.Do("wait 4");
			GameRun.Catch(EntityManager.Instance.CatchableEntities.ToArray());
			run.Do("wait 3.5");
			Assert.NotNull(atLevelEnd);
			Assert.Equal(built, atLevelEnd);
			run.Do("wait 3");
			Assert.True(mesh.triangles.Length / 3 >= 1000, "triangles: " + mesh.triangles.Length / 3);
			Assert.NotEqual(built, mesh.vertices);
		}
	}

	/// <summary>The centres of the gradient squares (four corners each, around the centre).</summary>
	static Vector2[] SquareCentres()
	{
		Vector3[] corners = BackgroundMesh().vertices;
		return Enumerable.Range(0, corners.Length / 4).Select(i => (Vector2)(corners[i * 4] + corners[i * 4 + 2]) / 2).ToArray();
	}

	[Fact]
	public void GradientSquaresArePushedAwayFromEachCatchAndAFadedPushDoesNotAddToTheNext()
	{
		Backgrounds.Kind = "GradientSquares";
		try {
			using (var run = new GameRun("Menu").StartGame(Build.Data("Campaign.xml").text, 1)) {
				ICatchableEntity first = EntityManager.Instance.CatchableEntities.First();
				Vector2 from = first.transform.position;
				ICatchableEntity[] order = EntityManager.Instance.CatchableEntities.OrderBy(e => Vector2.Distance(e.transform.position, from)).ToArray();
				int pushed = 0;
				foreach (ICatchableEntity enemy in order) {
					// The earlier push (at most 2 s) has faded.
					run.Do("wait 2.5");
					Vector2 at = enemy.transform.position;
					Vector2[] before = SquareCentres();
					GameRun.Catch(enemy);
					run.Do("frames 1");
					Vector2[] after = SquareCentres();
					for (int i = 0; i < before.Length; i++) {
						Vector2 push = after[i] - before[i];
						if (push.magnitude < 0.01f) {
							continue;
						}
						pushed++;
						// Straight away from the catch, at most the strongest push (1.5 at the catch point).
						Vector2 away = (before[i] - at).normalized;
						Assert.True(push.magnitude <= 1.5f && Mathf.Abs(away.x * push.y - away.y * push.x) < 0.01f, "square " + i + " pushed by " + push + " from " + at);
					}
				}
				Assert.True(pushed > 10, "pushed: " + pushed);
			}
		} finally {
			Backgrounds.Kind = null;
		}
	}
}
