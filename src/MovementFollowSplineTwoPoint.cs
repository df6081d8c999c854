/*
 * Reads the slots at index and index+1, places the entity at their midpoint and faces it from the
 * first point to the second. For example, points (0,0) and (2,0) give (1,0) at 0 degrees.
 */
using UnityEngine;

public class MovementFollowSplineTwoPoint : MovementFollowSpline
{
	protected override void Move()
	{
		Vector2 position = RegisteredSplineTraverser.GetPosition(index);
		Vector2 nextPosition = RegisteredSplineTraverser.GetPosition(index + 1);
		Vector2 center = (position + nextPosition) / 2f;
		float angle = UnityHelper.GetAngleDeg(nextPosition - position);
		if (ingameEntity == null)
		{
			base.transform.position = new Vector3(center.x, center.y, base.transform.position.z);
			base.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		}
		else
		{
			ingameEntity.MoveTo(center);
			ingameEntity.RotationDeg = angle;
		}
	}
}
