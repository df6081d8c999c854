using UnityEngine;

public class MovementFollowSplineTwoPoint : MovementFollowSpline
{
	protected override void Move()
	{
		Vector2 position = RegisteredSplineTraverser.GetPosition(index);
		// Uses this follower's slot and the next one: placed at their midpoint, facing from the
		// first to the second.
		Vector2 position2 = RegisteredSplineTraverser.GetPosition(index + 1);
		Vector2 vector = (position + position2) / 2f;
		float num = UnityHelper.GetAngleDeg(position2 - position);
		if (ingameEntity == null)
		{
			base.transform.position = new Vector3(vector.x, vector.y, base.transform.position.z);
			base.transform.rotation = Quaternion.Euler(0f, 0f, num);
		}
		else
		{
			ingameEntity.MoveTo(vector);
			ingameEntity.RotationDeg = num;
		}
	}
}
