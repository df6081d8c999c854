/*
 * Copies the entity, or a chosen prefab, through the pool manager after random delays drawn from a
 * range that widens with each copy. Each copy takes over the source's current delay range and one
 * fewer generation, shares the points, is placed at the same parent, position and rotation, and
 * makes the listed movements pick new directions. Replication stops at generation 1, when no
 * copies are left, or once the range's lower bound passes stopWhenMinReplicationDelayOver.
 */
using System;
using UnityEngine;

public class BehaviourReplicate : BehaviourBase
{
	[SerializeField]
	private BetweenFloat replicationDelay = new BetweenFloat(2f, 4f);

	[SerializeField]
	private float replicationDecayMultiplicator = 1.3f;

	/// <summary>
	/// Counting down from 3 stops at the grandchild (3, 2, 1). Starting at -1 goes to -2 and so on,
	/// never reaching 1, so there is no limit.
	/// </summary>
	[SerializeField]
	private int maxGenerationCount = -1;

	[SerializeField]
	private GameObject prefabToReplicate;

	/// <summary>
	/// -1 only moves further from zero when decremented, so it allows unlimited copies.
	/// </summary>
	[SerializeField]
	private int maxReplicationCount = -1;

	[SerializeField]
	private float stopWhenMinReplicationDelayOver = float.PositiveInfinity;

	[SerializeField]
	private Movement[] newDirectionForMovements;

	[SerializeField]
	private int sfxIndex = -1;

	private Countdown countdown;

	private int maxReplicationCountLeft;

	private GameObject CopySource => (prefabToReplicate == null) ? base.gameObject : prefabToReplicate;

	protected override void Awake()
	{
		base.Awake();
		countdown = new Countdown(replicationDelay.Random);
		maxReplicationCountLeft = maxReplicationCount;
	}

	private void OnReplicated(GameObject original)
	{
		BehaviourReplicate originalReplicate = original.GetComponent<BehaviourReplicate>();
		replicationDelay = originalReplicate.replicationDelay;
		// The values come from CopySource: this object itself when no prefab is set, otherwise the
		// prefab.
		maxGenerationCount = originalReplicate.maxGenerationCount - 1;
		countdown = new Countdown(replicationDelay.Random);
	}

	private void OnPoolReactivate()
	{
		countdown = new Countdown(replicationDelay.Random);
		maxReplicationCountLeft = maxReplicationCount;
	}

	private void Update()
	{
		if (maxGenerationCount != 1 && maxReplicationCountLeft != 0 && !(replicationDelay.From > stopWhenMinReplicationDelayOver) && countdown.Update(DeltaTime))
		{
			Decay();
			// Widening the range first means the next delay is drawn from the larger range.
			countdown.Reset(replicationDelay.Random);
			Replicate();
		}
	}

	private void Replicate()
	{
		GameObject copy = poolManager.InstantiateOrGetEnemy(CopySource, CreateInitializationDataCopy());
		Enemy copyEnemy = copy.GetComponent<Enemy>();
		if (copyEnemy != null && copyEnemy.CanCurrentlyBeCaught)
		{
			// Points are split so none are lost: 5 points keep 3 (rounded up) and give the copy 2.
			int keptPoints = Mathf.CeilToInt(Points / 2f);
			copyEnemy.Points = Points - keptPoints;
			Points = keptPoints;
		}
		copy.transform.parent = base.transform.parent;
		UnityHelper.CopyPositionAndRotatationFrom(copy.transform, base.transform);
		copy.SendMessage("OnReplicatedBy", this, SendMessageOptions.DontRequireReceiver);
		copy.SendMessage("OnReplicated", CopySource);
		foreach (Movement movement in newDirectionForMovements)
		{
			movement.PickNewDirection();
		}
		maxReplicationCountLeft--;
		if (SoundsEnabled)
		{
			sfxManager.PlayEnemyReplicatorReplicates(sfxIndex, base.transform.position.x);
		}
	}

	private void Decay()
	{
		// With the default multiplier 1.3, a range of 2 to 4 becomes 2.6 to 5.2.
		replicationDelay = new BetweenFloat(replicationDelay.From * replicationDecayMultiplicator, replicationDelay.To * replicationDecayMultiplicator);
	}
}
