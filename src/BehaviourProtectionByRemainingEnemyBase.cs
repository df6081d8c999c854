/*
 * Protects the entity from being caught while a count from the subclass, of enemies that still
 * need to be removed, is above zero. On the first Update it subscribes to the entity manager's
 * added and removed events and counts once. Each recount writes the number into
 * ProtectedFromCatchCounter, creates or updates a protection circle with markers, and removes this
 * component once the count reaches zero.
 */
using System;
using UnityEngine;

public abstract class BehaviourProtectionByRemainingEnemyBase : BehaviourBase
{
	[SerializeField]
	protected float protectionCircleRadius = 2f;

	private int enemiesStillNeeded;

	private ProtectionCircle protectionCircle;

	private bool entityCountInitialized;

	protected abstract int CalculateEnemyDelta();

	private void OnDestroy()
	{
		entityManager.EventCatchableEntityAdded -= OnCatchableEntityAdded;
		entityManager.EventCatchableEntityRemoved -= OnCatchableEntityRemoved;
	}

	private void Update()
	{
		if (!entityCountInitialized)
		{
			// The subscription happens only once; OnDestroy undoes both subscriptions.
			entityCountInitialized = true;
			entityManager.EventCatchableEntityAdded += OnCatchableEntityAdded;
			entityManager.EventCatchableEntityRemoved += OnCatchableEntityRemoved;
			// No entity is passed for the first count or for additions; only removals pass the
			// entity that left.
			RefreshStilNeededEnemyCount(null);
		}
	}

	private void OnCatchableEntityAdded(ICatchableEntity catchableEntity)
	{
		RefreshStilNeededEnemyCount(null);
	}

	private void OnCatchableEntityRemoved(ICatchableEntity catchableEntity)
	{
		RefreshStilNeededEnemyCount(catchableEntity);
	}

	private void RefreshStilNeededEnemyCount(ICatchableEntity removedEntity)
	{
		int stillNeededEnemyCount = CalculateEnemyDelta();
		ProtectedFromCatchCounter = stillNeededEnemyCount;
		// No ring for a count that is already 0: without a marker to remove it would never vanish.
		if (protectionCircle == null && stillNeededEnemyCount > 0)
		{
			protectionCircle = UnityHelper.InstantiateGameObject<ProtectionCircle>(SingletonMonoBehaviour<VisualSettings>.Instance.ProtectionCirclePrefab);
			protectionCircle.Initialize(base.transform, protectionCircleRadius, stillNeededEnemyCount);
		}
		else if (protectionCircle != null)
		{
			protectionCircle.SetMarkerCount(stillNeededEnemyCount, removedEntity);
		}
		if (stillNeededEnemyCount == 0)
		{
			// Only this component is destroyed, which also runs OnDestroy and unsubscribes the
			// handlers.
			UnityEngine.Object.Destroy(this);
		}
	}
}
