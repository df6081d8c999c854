/*
 * Moves the entity straight toward the target each physics step, by a randomized speed times the
 * frame time; PickNewDirection does nothing.
 */
using UnityEngine;

public class MovementHoming : Movement
{
	[SerializeField]
	private SupportTarget target;

	[SerializeField]
	private RandomValueSwitcher randomSpeed;

	protected override void Awake()
	{
		base.Awake();
		randomSpeed.Initialize();
	}

	private void FixedUpdate()
	{
		randomSpeed.Update();
		ingameEntity.MoveTowards(target.Target, randomSpeed.CurrentValue * DeltaTime);
	}

	public override void PickNewDirection()
	{
	}
}
