/*
 * Turns the entity each physics step to lie across the line between the first player's two ships
 * while they are apart, at a capped rate, choosing whichever of the two crossing headings is
 * nearer.
 */
using UnityEngine;

public class BehaviourMatchPlayerOrientation : BehaviourBase
{
	[SerializeField]
	private float rotationSpeedDeg;

	private Player player;

	private void Start()
	{
		player = entityManager.Players[0];
	}

	private void FixedUpdate()
	{
		if (player != null && !player.ShipsClosed)
		{
			float targetAngle = UnityHelper.GetAngleDeg(player.PlayerShips[0].transform.position - player.PlayerShips[1].transform.position);
			targetAngle += 90f;
			// Both headings 180 degrees apart suit the line, so flipping keeps the needed turn
			// within 90 degrees.
			if (Mathf.Abs(Mathf.DeltaAngle(ingameEntity.RotationDeg, targetAngle)) > 90f)
			{
				targetAngle += 180f;
			}
			ingameEntity.RotateTowardsDeg(targetAngle, rotationSpeedDeg * Time.deltaTime);
		}
	}
}
