/*
 * While entities are moving, places the entity on the target. For the first timeUntilLock seconds
 * it blends from the starting position toward the target by the eased countdown Percent; after
 * that the entity is locked on, and the target can be re-enabled.
 */
using UnityEngine;

public class MovementHomingLock : Movement
{
	[SerializeField]
	private SupportTarget target;

	[SerializeField]
	private EaseType easeToLock;

	[SerializeField]
	private float timeUntilLock = 1f;

	[SerializeField]
	private bool deactivateTargetUntilLock;

	private Countdown lockCountdown;

	private Vector2 fromPosition;

	private void Start()
	{
		fromPosition = (Vector2)base.transform.position;
		lockCountdown = new Countdown(timeUntilLock);
		if (deactivateTargetUntilLock)
		{
			target.enabled = false;
		}
	}

	private void FixedUpdate()
	{
		if (entityManager.EntitiesMoving)
		{
			Vector2 position = target.Target;
			if (lockCountdown != null)
			{
				if (lockCountdown.Update(DeltaTime))
				{
					// A null countdown marks the locked state, so the blend is skipped from then
					// on.
					lockCountdown = null;
					if (deactivateTargetUntilLock)
					{
						target.enabled = true;
					}
				}
				else
				{
					float t = Ease.ChangeFloat(easeToLock, lockCountdown.Percent);
					position = Vector2.Lerp(fromPosition, position, t);
				}
			}
			ingameEntity.MoveTo(position);
		}
	}

	public override void PickNewDirection()
	{
	}
}
