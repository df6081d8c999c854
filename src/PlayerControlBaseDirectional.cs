using UnityEngine;

/// <summary>
/// Steers the pair by one heading angle, with the two ships placed on either side of this object,
/// perpendicular to that heading.
/// </summary>
public abstract class PlayerControlBaseDirectional : PlayerControlBase {
	[SerializeField] private float maxTurningSpeed = 2000;
	/// <summary>
	/// The default is pi / 2.5 radians, about 72 degrees, so it compares directly with the degree
	/// deltas below.
	/// </summary>
	[SerializeField] private float stopMovementAngleDeltaLimit = 3.141593f / 2.5f * Mathf.Rad2Deg;
	[SerializeField] private bool movementSpeedInterpolation;
	[SerializeField] private BetweenFloat movementSpeedInterpolationBetweenAngles = new BetweenFloat(-1, -1);

	protected float angle;
	private int firstIndex, secondIndex;



	protected override void Awake() {
		base.Awake();
		firstIndex = 0;
		secondIndex = 1;
		angle = 0;
	}

	protected void TurnAndMoveTowards(Vector2 turnDirection, float turnSpeedPercent, Vector2 movementDelta) {
		float targetAngle = Mathf.Atan2(turnDirection.y, turnDirection.x) * Mathf.Rad2Deg;
		float angleDelta = Mathf.DeltaAngle(angle, targetAngle);

		// Turn rate falls as the ships spread apart. For example, 2000 / distance 4 = 500 degrees
		// per second at full percent. A percent of 0 freezes turning.
		float maxTurnSpeed = maxTurningSpeed / player.TargetShipDistance * turnSpeedPercent;

		if (player.RotationAllowed) {
			// The pair is symmetric, so a target more than 90 degrees off is reached by flipping
			// the heading and swapping which ship goes on which side, not by turning the long way
			// round.
			if (Mathf.Abs(angleDelta) > 90) {
				angle += 180;
				angleDelta = Mathf.DeltaAngle(angle, targetAngle);

				// swap ships
				GeneralHelper.Swap(ref firstIndex, ref secondIndex);

				player.DirectionSwapped = !player.DirectionSwapped;
			}

			// Limits turning to maxTurnSpeed degrees per second of frame time.
			float maxTurningAngleDelta = maxTurnSpeed * Time.deltaTime;

			angle += Mathf.Clamp(angleDelta, -maxTurningAngleDelta, maxTurningAngleDelta);

			// чтобы метод поворота не сводил к 0 остаток немедленного разворота (180), который может быть выше 90 градусов.
			angleDelta = Mathf.DeltaAngle(angle, targetAngle);
		}

		if (movementSpeedInterpolation) {
			movementDelta *= 1 - movementSpeedInterpolationBetweenAngles.Percent(Mathf.Abs(angleDelta));
		}

		// Translation stops while the heading is still far from the target. Turning continues, so
		// movement resumes once the heading is within the limit.
		bool moveForward = Mathf.Abs(angleDelta) < stopMovementAngleDeltaLimit;

		if (player.MovementAllowed && moveForward) {
			transform.Translate(movementDelta, Space.World);
		}

		// Везде использовать угол, не разворачивать (angle + 180), чтобы угол оставался правильным для любого метода.
		transform.eulerAngles = new Vector3(0, 0, angle + (player.DirectionSwapped ? 180 : 0));
	}

	protected void UpdateShipPositions(float newShipDistance, float originalShipDistance) {
		newShipDistance = ClampShipDistance(newShipDistance);

		// Rotating the heading by -90 degrees puts the ships on the line across it, each half the
		// distance from the centre. For example, a distance of 6 puts each ship 3 units out.
		Vector3 shipMoveDelta = UnityHelper.CreateVector2AngleDeg(angle - 90) * newShipDistance / 2;

		player.PlayerShips[firstIndex].MoveTo(GetValidPosition(transform.position, shipMoveDelta));
		player.PlayerShips[secondIndex].MoveTo(GetValidPosition(transform.position, -shipMoveDelta));

		DistanceChanged(newShipDistance, originalShipDistance);
	}



	/// <summary>
	/// Возвращает позицию, но при которой она ограничевается, чтобы не выходила за рамки экрана.
	/// </summary>
	private Vector2 GetValidPosition(Vector2 center, Vector2 delta) {
		Vector2 position = center + delta;
		
		ScreenManager screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
		Rect screenRect = screenManager.Rect;

		// An out-of-screen ship is pulled back to the screen edge along the centre-to-ship
		// segment. If the centre is outside too, the ship goes to the closest rect point.
		if (!screenRect.Contains(position)) {
			//if (center is inside) move to the intersection
			//else move to the nearest point in rect (line, not infinite point)
			if (screenRect.Contains(center)) {
				var intersections = MathUtil.GetIntersections(screenRect, center, position);
				// With no intersection found, the ship falls back onto the centre.
				position = (intersections != null ? intersections[0] : center);
			}
			else {
				position = MathUtil.GetClosestPoint(screenRect, center);
			}
		}

		return position;
	}
}
