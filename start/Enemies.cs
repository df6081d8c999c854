using UnityEngine;

/// <summary>
/// The enemy prefabs of a scene, built in code: every enemy kind under the id the data files use, and the support
/// prefabs they need.
/// </summary>
public static class Enemies
{
	/// <summary>Every enemy kind as a prefab (for EnemyManager.enemyCreators), named by its id in the level and bestiary XML.</summary>
	public static EnemyCreator[] CreatePrefabs()
	{
		return new EnemyCreator[0];
	}

	/// <summary>VisualSettings.protectionCirclePrefab.</summary>
	public static ProtectionCircle CreateProtectionCirclePrefab()
	{
		return null;
	}

	/// <summary>EntityManager.entitySpawnerAppearingPrefab (null: enemies appear without the spawn-in effect).</summary>
	public static EntitySpawnerAppearing CreateSpawnerAppearingPrefab()
	{
		return null;
	}
}
