/*
 * Protects the entity until every counted enemy whose transform name is not in the allowed list is
 * gone; Initialize can replace the list and radius.
 */
using System;
using System.Linq;
using UnityEngine;

public class BehaviourProtectionByRemainingEnemyNames : BehaviourProtectionByRemainingEnemyBase
{
	[SerializeField]
	private string[] remainingEnemiesAllowed;

	public void Initialize(string[] remainingEnemiesAllowed, float protectionCircleRadius)
	{
		this.remainingEnemiesAllowed = remainingEnemiesAllowed;
		this.protectionCircleRadius = protectionCircleRadius;
	}

	protected override int CalculateEnemyDelta()
	{
		// Names are compared exactly against each entity's transform name, so allowed entities
		// never add to the count.
		return entityManager.CatchableEntities.Count((ICatchableEntity entity) => entity.CountForProtection && !remainingEnemiesAllowed.Contains(entity.transform.name));
	}
}
