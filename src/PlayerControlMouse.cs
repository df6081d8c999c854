/*
 * Steers the player pair toward a pointer position in world space. Update converts the pointer, or
 * locked-cursor deltas, into mousePositionIngame, which becomes targetPosition only when it is at
 * least noSteerRadius from the centre. FixedUpdate then moves toward the target and changes ship
 * separation from buttons, keys or a pending scroll-wheel target. That scroll target stays set
 * across frames until it is reached, or until buttons or auto-closing cancel it. Update and
 * LateUpdate keep the helper circles, lines and target shadows in step with the ships.
 */
using UnityEngine;

public class PlayerControlMouse : PlayerControlBaseDirectional {
	/// <summary>
	/// A pointer closer than this does not replace the target. A ship within this distance of its
	/// target heads straight at it.
	/// </summary>
	[SerializeField] protected float noSteerRadius = 1.4f;
	[SerializeField] protected float noMovementRadius = 2;
	[SerializeField] protected float noMovementRadiusAddPerDistance;
	/// <summary>
	/// Speed ramps from zero at CurrentNoMovementRadius up to full at this much farther out.
	/// </summary>
	[SerializeField] protected float movementInterpolationExtraRadius = 2;
	[SerializeField] protected EaseType movementCloseEase;
	/// <summary>
	/// The distance to target at which the requested speed equals player.MaxSpeed, before clamping.
	/// </summary>
	[SerializeField] private float movementDeltaLengthMaxSpeed = 25;
	[SerializeField] private float minSpeed;

	[SerializeField] private ShapeCircle helpingTurnDistanceCirclePrefab;
	[SerializeField] private ShapePolygon helpingLinesPrefab;
	[SerializeField] private ShapeCircle helpingPlayerShipTargetShadowPrefab;
    [SerializeField] private bool helpingPlayerShipTargetShadowMatchShipSize;

    [SerializeField] private float screenLimitExtensions;

	protected PointInputManager pointInputManager;
	protected ScreenManager screenManager;

	private ShapeCircle noSteerRadiusCircle;
	private ShapeCircle noMovementRadiusCircle;
	private ShapePolygon helpingLines;
	private ShapeCircle[] helpingPlayerShipTargetShadows;

	private Vector3 targetPosition;
	/// <summary>
	/// Null means no wheel target. Update sets it and FixedUpdate moves toward it.
	/// </summary>
	private float? mouseWheelScrollTarget;

	protected Vector2 mousePositionIngame;



	protected override void Awake() {
		base.Awake();
		pointInputManager = SingletonMonoBehaviour<PointInputManager>.Instance;
		screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
	}

	protected virtual void Start() {
		if (player.IsBackdrop) {
			// With zero, movementDelta is never zero when used, so the ship always moves along its
			// heading and always turns at full rate.
			noSteerRadius = 0;
		}
		// Данные круги всегда находятся на экране.
		noSteerRadiusCircle = UnityHelper.InstantiateGameObject<ShapeCircle>(helpingTurnDistanceCirclePrefab, transform.position, Quaternion.identity);
		noSteerRadiusCircle.transform.parent = transform;
		UnityHelper.SetPosition(noSteerRadiusCircle.transform, z: helperCameraOffset);
		noSteerRadiusCircle.Scale = noSteerRadius;
		noSteerRadiusCircle.Refresh();

		noMovementRadiusCircle = UnityHelper.InstantiateGameObject<ShapeCircle>(helpingTurnDistanceCirclePrefab, transform.position, Quaternion.identity);
		noMovementRadiusCircle.transform.parent = transform;
		UnityHelper.SetPosition(noMovementRadiusCircle.transform, z: helperCameraOffset);
		noMovementRadiusCircle.Scale = noMovementRadius;
		noMovementRadiusCircle.Refresh();

        // Некоторые помощь в игре, скрываются при помощи renderer.enabled.
		helpingLines = UnityHelper.InstantiateGameObject<ShapePolygon>(helpingLinesPrefab, Vector3.forward * helperCameraOffset);
		helpingLines.transform.parent = transform;

		// One shadow per ship. Update positions indices 0 and 1.
		helpingPlayerShipTargetShadows = new ShapeCircle[player.PlayerShips.Length];

		for (int i = 0; i < helpingPlayerShipTargetShadows.Length; i++) {
			ShapeCircle circle = UnityHelper.InstantiateGameObject<ShapeCircle>(helpingPlayerShipTargetShadowPrefab, transform.position);
			circle.transform.parent = transform;
            circle.renderer.enabled = false;
			helpingPlayerShipTargetShadows[i] = circle;
        }
	}

	protected virtual void OnEnable() {
		// Starting from the current position keeps the pair from chasing a target left over from
		// before it was disabled.
		targetPosition = transform.position;
		// Данные круги всегда находятся на экране.
		if (noSteerRadiusCircle != null) {
			noSteerRadiusCircle.renderer.enabled = true;
			noMovementRadiusCircle.renderer.enabled = true;
			helpingLines.renderer.enabled = true;
		}
	}

	protected virtual void OnDisable() {
		// Данные круги всегда находятся на экране.
		if (noSteerRadiusCircle != null) {
			noSteerRadiusCircle.renderer.enabled = false;
		}
		if (noMovementRadiusCircle != null) {
			noMovementRadiusCircle.renderer.enabled = false;
		}
		if (helpingLines != null) {
			helpingLines.renderer.enabled = false;
		}
		if (helpingPlayerShipTargetShadows != null) {
			foreach (ShapeCircle circle in helpingPlayerShipTargetShadows) {
				if (circle != null) {
                    circle.renderer.enabled = false;
                }
			}
		}

		guiManager.MousePositionIngameWorld = null;
	}

	protected virtual void FixedUpdate() {
		player.UpdateShipDistance();

		MoveTowardsTargetPosition();
		
		float originalShipDistance = ClampShipDistance(player.TargetShipDistance);
		float newShipDistance = originalShipDistance;

		if (player.AutoClosing) {
			newShipDistance -= player.ShipDistanceChangeAutoCloseSpeed * Time.deltaTime;

			mouseWheelScrollTarget = null;
		} else {
			// The right button or X passes -1 to GetChangeSpeed, and the left button or C passes
			// 1. Right is checked first, so it wins when both are held. Either one cancels the
			// wheel target.
			if (pointInputManager.GetMouseButton(1) || Input.GetKey(KeyCode.X)) {
	            newShipDistance += player.GetChangeSpeed(-1) * Time.deltaTime;

				mouseWheelScrollTarget = null;
			} else if (pointInputManager.GetMouseButton(0) || Input.GetKey(KeyCode.C)) {
	            newShipDistance += player.GetChangeSpeed(1) * Time.deltaTime;

				mouseWheelScrollTarget = null;
			}

			if (mouseWheelScrollTarget != null) {
	            // Each step is the absolute change speed toward the target. MoveTowards stops
	            // exactly on the target, and the equality check then clears it.
	            newShipDistance = Mathf.MoveTowards(newShipDistance, mouseWheelScrollTarget.Value, Mathf.Abs(player.GetChangeSpeed(Mathf.Sign(mouseWheelScrollTarget.Value - newShipDistance)) * Time.deltaTime));

                if (newShipDistance == mouseWheelScrollTarget.Value) {
                    mouseWheelScrollTarget = null;
                }
            }
        }

        UpdateShipPositions(newShipDistance, originalShipDistance);
	}

	/// <summary>
	/// Apply new mouse position, clamped to the screen zone.
	/// </summary>
	protected void UpdateMousePositionIngame(Vector2 newMousePositionIngame, bool realMouse) {
		mousePositionIngame = GeneralHelper.Clamp(screenManager.Rect, newMousePositionIngame, screenLimitExtensions);

		player.SetTotalScoreWorldPosition(mousePositionIngame);
		guiManager.MousePositionIngameWorld = mousePositionIngame;

		// For example, with a radius of 1.4 a pointer 1 unit from the centre leaves the target as
		// it was, so small movements around the ship do not steer it.
		if (Vector3.Distance(mousePositionIngame, transform.position) >= noSteerRadius) {
			targetPosition = mousePositionIngame;
		}
	}

	protected void ResetMousePositionIngame() {
		mousePositionIngame = transform.position;
		player.SetTotalScoreWorldPosition(mousePositionIngame);
		guiManager.MousePositionIngameWorld = mousePositionIngame;

		targetPosition = mousePositionIngame;
	}

	protected void MoveTowardsTargetPosition() {
		Vector2 movementDelta = new Vector2(targetPosition.x - transform.position.x, targetPosition.y - transform.position.y);

		if (movementDelta.sqrMagnitude > 0) {
			float distanceFromTarget = movementDelta.magnitude;
			// Speed grows with distance. With 25 and a MaxSpeed of 10, a target 5 away gives 2,
			// which is then raised to minSpeed and capped at CurrentMaxSpeed.
			float speed = Mathf.Clamp(distanceFromTarget / movementDeltaLengthMaxSpeed * player.MaxSpeed, minSpeed, player.CurrentMaxSpeed);
			Vector2 direction;
			// Farther out the ship moves along its current heading while TurnAndMoveTowards
			// rotates it toward the target.
			if (distanceFromTarget <= noSteerRadius) {
				direction = movementDelta.normalized;
			}
			else {
				direction = UnityHelper.CreateVector2AngleDeg(angle);
			}
			// Zero turn speed within noSteerRadius leaves the heading unchanged, apart from the
			// base class's 180-degree flip when the gap exceeds 90 degrees.
			float noSteerPercent = (distanceFromTarget > noSteerRadius ? 1 : 0);
			// InverseLerp clamps to 0..1 before easing. With a radius of 2 and an extra of 2, a
			// distance of 3 gives 0.5, and anything at or inside 2 gives 0, so the ship stops.
			float speedPercent = Ease.ChangeFloat(movementCloseEase, Mathf.InverseLerp(CurrentNoMovementRadius, CurrentNoMovementRadius + movementInterpolationExtraRadius, distanceFromTarget), 0, 1, 1);
			// Clamping to the remaining distance keeps a single step from passing the target.
			Vector2 movementDeltaWithSpeed = Vector2.ClampMagnitude(direction * speed * Time.deltaTime, distanceFromTarget) * speedPercent;

			TurnAndMoveTowards(movementDelta, noSteerPercent, movementDeltaWithSpeed);
		}
	}

	protected virtual void Update() {
		if (Screen.lockCursor) {
			// A locked cursor accumulates scaled deltas. An unlocked one is re-projected from the
			// screen every frame.
			mousePositionIngame += pointInputManager.LockedMouseDelta * settings.MouseSensitivityWhenLocked;
		} else {
			mousePositionIngame = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		}

		UpdateMousePositionIngame(mousePositionIngame, true);

		if (player.MaxShipDistance > 0) {
            float scroll = pointInputManager.ScrollWheelDelta;
				
			if (scroll != 0) {
				float mouseWheelScrollTargetValue = mouseWheelScrollTarget ?? player.TargetShipDistance;

				// For example, a max of 10 and a sensitivity of 5 give steps of 2. A distance of
				// 4.6 rounds to step 2, one scroll notch makes it 3, and the target becomes 6.
				// Building on a pending target lets notches accumulate.
				float stepSize = player.MaxShipDistance / settings.MouseWheelSensitivity;
				float step = Mathf.Round(mouseWheelScrollTargetValue / stepSize);
				step += scroll;

				mouseWheelScrollTarget = Mathf.Clamp(step * stepSize, 0, player.MaxShipDistance);
			}
		}

		bool scrolling = mouseWheelScrollTarget != null;
		foreach (ShapeCircle circle in helpingPlayerShipTargetShadows) {
            circle.renderer.enabled = scrolling;
        }
        if (scrolling) {
            // Mirrors UpdateShipPositions' placement with the pending wheel distance, showing
            // where the ships will end up.
            Vector3 shipMoveDelta = UnityHelper.CreateVector2AngleDeg(angle - 90) * mouseWheelScrollTarget.Value / 2;
            helpingPlayerShipTargetShadows[0].transform.position = transform.position + shipMoveDelta;
            helpingPlayerShipTargetShadows[1].transform.position = transform.position - shipMoveDelta;
            if (helpingPlayerShipTargetShadowMatchShipSize) {
	            foreach (ShapeCircle circle in helpingPlayerShipTargetShadows) {
                    if (circle.Scale != player.ShipRadius) {
                        circle.Scale = player.ShipRadius;
                        circle.Refresh();
                    }
                }
            }
        }
	}

	void LateUpdate() {
		helpingLines.Point[0] = player.PlayerShips[0].transform.position;
		helpingLines.Point[1] = mousePositionIngame;
		helpingLines.Point[2] = player.PlayerShips[1].transform.position;
		helpingLines.Refresh();

		// The circle needs resizing only when its radius depends on ship distance.
		if (noMovementRadiusAddPerDistance != 0) {
			float radiusValue = CurrentNoMovementRadius;

			if (noMovementRadiusCircle.Scale != radiusValue) {
				noMovementRadiusCircle.Scale = radiusValue;
				noMovementRadiusCircle.Refresh();
			}
		}

	}

	public override bool CheckActivation() {
		if (pointInputManager.UseTouch) {
			return false;
		}

		// Only button presses or the wheel activate this control; pointer movement alone does not.
		return pointInputManager.GetMouseButtonDown(0) || pointInputManager.GetMouseButtonDown(1) || pointInputManager.ScrollWheelDelta != 0;
	}

	public float CurrentNoMovementRadius {
		// It is never smaller than noSteerRadius. With 1.4, 2, 0.1 per unit and a distance of 10,
		// it is max(1.4, 3) = 3.
		get { return Mathf.Max(noSteerRadius, noMovementRadius + noMovementRadiusAddPerDistance * player.TargetShipDistance); }
	}
}
