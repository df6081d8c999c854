/*
 * Builds up a velocity toward the target. Each step adds a pull of directionMultiplicator plus
 * distance times distanceMultiplicator, scaled by the warm-up countdown's Percent and a random
 * speed factor. The move is capped at maxSpeed, and a blocked move can clear the built-up
 * velocity.
 */
using UnityEngine;

public class MovementHomingAcceleration : Movement
{
	[SerializeField]
	private SupportTarget target;

	[SerializeField]
	private float maxSpeed = 50f;

	[SerializeField]
	private float distanceMultiplicator = 5E-06f;

	[SerializeField]
	private float directionMultiplicator;

	[SerializeField]
	private float warmUpTime;

	[SerializeField]
	private bool resetCurrentSpeedOnCollision = true;

	[SerializeField]
	private bool accumulateMovement = true;

	[SerializeField]
	private RandomValueSwitcher speedRandomizer;

	private Vector2 movement;

	private Countdown warmUpCountdown;

	protected override void Awake()
	{
		base.Awake();
		movement = default(Vector2);
		warmUpCountdown = new Countdown(warmUpTime);
		speedRandomizer.Initialize();
	}

	private void OnPoolReactivate()
	{
		// Restarts the ramp and drops the built-up movement so a reused enemy accelerates from rest again.
		warmUpCountdown.Reset();
		movement = default(Vector2);
	}

	private void FixedUpdate()
	{
		if (!warmUpCountdown.ReachedZero)
		{
			warmUpCountdown.Update(DeltaTime);
		}
		if (!accumulateMovement)
		{
			// Without accumulation, each step moves by only that step's pull, already scaled by
			// the frame time.
			movement.Set(0f, 0f);
		}
		speedRandomizer.Update();
		Vector2 direction = (target.Target - (Vector2)base.transform.position).normalized;
		// With the defaults, a target 100 units away and directionMultiplicator 0 gives a pull of
		// 100 × 5E-06 = 0.0005.
		Vector2 pull = direction * (directionMultiplicator + (target.Target - (Vector2)base.transform.position).magnitude * distanceMultiplicator);
		movement += pull * DeltaTime * warmUpCountdown.Percent * speedRandomizer.CurrentValue;
		if (!ingameEntity.Move(Vector3.ClampMagnitude(movement, maxSpeed) * DeltaTime) && resetCurrentSpeedOnCollision)
		{
			movement.Set(0f, 0f);
		}
	}

	public override void PickNewDirection()
	{
	}
}
