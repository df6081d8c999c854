/*
 * Protects the entity until no more than remainingEnemiesAllowed counted enemies remain;
 * Initialize can set that limit and the circle radius at runtime.
 */
using System;
using System.Linq;
using UnityEngine;

public class BehaviourProtectionByRemainingEnemyCount : BehaviourProtectionByRemainingEnemyBase
{
	[SerializeField]
	private int remainingEnemiesAllowed = 1;

	public void Initialize(int remainingEnemiesAllowed, float protectionCircleRadius)
	{
		this.remainingEnemiesAllowed = remainingEnemiesAllowed;
		this.protectionCircleRadius = protectionCircleRadius;
	}

	protected override int CalculateEnemyDelta()
	{
		// For example, 5 counted enemies with 1 allowed need 4 more removed; Max keeps the result
		// at 0 when fewer remain.
		return Mathf.Max(0, entityManager.CatchableEntities.Count((ICatchableEntity entity) => entity.CountForProtection) - remainingEnemiesAllowed);
	}
}
