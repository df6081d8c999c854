/*
 * Moves the entity along its facing at a fixed speed each physics step; PickNewDirection does
 * nothing.
 */
using UnityEngine;

public class MovementProjectileBullet : Movement
{
	[SerializeField]
	private float speed;

	private void FixedUpdate()
	{
		ingameEntity.Move(base.transform.right * speed * DeltaTime);
	}

	public override void PickNewDirection()
	{
	}
}
