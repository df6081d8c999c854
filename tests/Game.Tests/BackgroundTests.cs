using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The scenes' procedural backgrounds: the Game's builds its mesh and builds anew when a level ends; the Delaunay-based
/// ones tile their area; the noise-driven ones vary.
/// </summary>
public class BackgroundTests
{
	static GameRun Run(string scene, string kind)
	{
		Backgrounds.Kind = kind;
		try {
			return new GameRun(scene);
		} finally {
			Backgrounds.Kind = null;
		}
	}

	static Mesh BackgroundMesh()
	{
		return UnityEngine.Object.FindObjectOfType<Background>().GetComponent<MeshFilter>().sharedMesh;
	}

	/// <summary>
	/// Sample points over the middle of the screen: each lies in exactly one triangle (seen from the camera), and
	/// that triangle's first corner is the one the check accepts.
	/// </summary>
	static void AssertTiled(Mesh mesh, Func<Vector2, Vector2, bool> acceptFirstCorner)
	{
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		for (float x = -8; x <= 8; x += 1.7f) {
			for (float y = -5; y <= 5; y += 1.3f) {
				var point = new Vector2(x, y);
				int[] inside = Enumerable.Range(0, triangles.Length / 3)
					.Where(t => Contains(vertices[triangles[t * 3]], vertices[triangles[t * 3 + 1]], vertices[triangles[t * 3 + 2]], point)).ToArray();
				Assert.True(inside.Length == 1, point + " lies in " + inside.Length + " triangles");
				Assert.True(acceptFirstCorner(point, vertices[triangles[inside[0] * 3]]), point + " lies in the wrong cell");
			}
		}
	}

	static bool Contains(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
	{
		float ab = Cross(b - a, p - a), bc = Cross(c - b, p - b), ca = Cross(a - c, p - c);
		return (ab >= 0 && bc >= 0 && ca >= 0) || (ab <= 0 && bc <= 0 && ca <= 0);
	}

	static float Cross(Vector2 u, Vector2 v) { return u.x * v.y - u.y * v.x; }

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

	[Fact]
	public void DelaunayBackgroundsTileTheirArea()
	{
		using (Run("Game", "Hills")) {
			AssertTiled(BackgroundMesh(), (point, corner) => true);
		}
		using (Run("Menu", "VoronoiNoise")) {
			// A fan is a Voronoi cell around its site (the first corner): every point in it is nearest to that site.
			Mesh mesh = BackgroundMesh();
			Vector2[] sites = Enumerable.Range(0, mesh.triangles.Length / 3).Select(t => (Vector2)mesh.vertices[mesh.triangles[t * 3]]).Distinct().ToArray();
			AssertTiled(mesh, (point, site) => sites.All(other => (other - point).sqrMagnitude >= (site - point).sqrMagnitude - 1e-4f));
		}
	}

	[Fact]
	public void NoiseTexturesVaryOverThePictureAndOnEachRefresh()
	{
		using (Run("Menu", "Noise")) {
			Texture2D[] textures = UnityEngine.Object.FindObjectsOfType<BackgroundPartNoise>()
				.Select(part => (Texture2D)part.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture).ToArray();
			Assert.Equal(2, textures.Length);
			Color[][] before = textures.Select(texture => texture.GetPixels()).ToArray();
			foreach (Color[] pixels in before) {
				float[] brightness = pixels.Select(c => c.r + c.g + c.b).ToArray();
				Assert.True(brightness.Max() - brightness.Min() > 0.3f, "flat noise: " + brightness.Min() + ".." + brightness.Max());
			}
			UnityEngine.Object.FindObjectOfType<Background>().Refresh();
			for (int i = 0; i < textures.Length; i++) {
				Assert.NotEqual(before[i], textures[i].GetPixels());
			}
		}
	}
}
