/*
 * For enemies not in background mode, places a protection object at this position with the same
 * area and border, shows it at full size, wraps it in the appearing spawner, ties its freezing to
 * this entity and starts shrinking it.
 */
using UnityEngine;

public class CreatorSpawnProtection : Creator
{
	[SerializeField]
	private SupportShrinkingGrowing spawnProtectionPrefab;

	private void Start()
	{
		// No spawn protection for background enemies.
		if (enemy.Mode != Enemy.EnemyMode.Background)
		{
			SupportShrinkingGrowing supportShrinkingGrowing = UnityHelper.InstantiateGameObject(spawnProtectionPrefab, base.transform.position, default(Quaternion));
			supportShrinkingGrowing.transform.parent = base.transform.parent;
			supportShrinkingGrowing.GetComponent<ShapedIngameEntity>().Initialize(ingameEntity.UseableArea, ingameEntity.AreaBorder);
			supportShrinkingGrowing.SetFullSize();
			entityManager.WrapInEntitySpawnerAppearing(supportShrinkingGrowing.gameObject);
			supportShrinkingGrowing.IngameEntityFrozenOverride = ingameEntity;
			supportShrinkingGrowing.Shrink();
		}
	}
}
