/*
 * Turns toward the target, either at once or at a capped rate, and moves along its own facing at a
 * randomized speed; the Move and Turn switches turn each part off.
 */
using UnityEngine;

public class MovementHomingAngle : Movement
{
	[SerializeField]
	private SupportTarget target;

	[SerializeField]
	private RandomValueSwitcher randomSpeed;

	[SerializeField]
	private bool immediateTurn;

	[SerializeField]
	private float fullTurnTime = 4f;

	[SerializeField]
	private bool move = true;

	[SerializeField]
	private bool turn = true;

	public bool Move
	{
		get
		{
			return move;
		}
		set
		{
			move = value;
		}
	}

	public bool Turn
	{
		get
		{
			return turn;
		}
		set
		{
			turn = value;
		}
	}

	public bool ImmediateTurn
	{
		get
		{
			return immediateTurn;
		}
		set
		{
			immediateTurn = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		randomSpeed.Initialize();
	}

	private void FixedUpdate()
	{
		Vector2 direction = (target.Target - (Vector2)base.transform.position).normalized;
		if (turn)
		{
			if (ImmediateTurn)
			{
				ingameEntity.RotationDeg = UnityHelper.GetAngleDeg(direction);
			}
			else
			{
				// A fullTurnTime of 4 allows 360 / 4 = 90 degrees per second.
				ingameEntity.RotateTowardsDeg(UnityHelper.GetAngleDeg(direction), 360f / fullTurnTime * DeltaTime);
			}
		}
		if (move)
		{
			randomSpeed.Update();
			// The movement follows the current facing, not the direct line to the target, so a
			// slow turn makes the path curve.
			ingameEntity.Move(base.transform.right * randomSpeed.CurrentValue * DeltaTime);
		}
	}

	public override void PickNewDirection()
	{
	}
}
