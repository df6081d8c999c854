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
}
