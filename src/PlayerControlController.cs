/*
 * Drives the player pair from a gamepad. Each fixed step reads the configured pad's primary stick
 * and trigger, then turns and moves toward the stick direction through TurnAndMoveTowards. It then
 * changes the ship separation, either by auto-closing or by the trigger, and places both ships
 * with UpdateShipPositions. The last stick direction and speed are kept in fields so that
 * LateUpdate can draw the decorative triangle and line helpers after movement. CheckActivation
 * reports pad input only while touch input is not in use.
 */
using UnityEngine;

public class PlayerControlController : PlayerControlBaseDirectional {
	[SerializeField] private int gamepadIndex = 1;
	/// <summary>
	/// Infinity by default, so the Mathf.Min in FixedUpdate leaves player.CurrentMaxSpeed as the
	/// only cap unless a lower value is set.
	/// </summary>
	[SerializeField] private float maxSpeed = Mathf.Infinity;
	/// <summary>
	/// Compared with the stick length, squared on both sides to avoid a square root. With .3, a
	/// stick at (0.2, 0.2) has length about 0.28 and is ignored.
	/// </summary>
	[SerializeField] private float deadZone = .3f;

	[SerializeField] private ShapePolygon helpingLinesPrefab;
	[SerializeField] private float helpingLineDirectionDistancePerSpeed = .3f;
	[SerializeField] private ShapePolygon helpingDirectionTrianglePrefab;
	[SerializeField] private float helpingDirectionTriangleDistance;
	[SerializeField] private float helpingDirectionTriangleSizeMin = .3f;
	[SerializeField] private float helpingDirectionTriangleSizePerSpeed = .1f;

	private ChooseGamepadInput chooseGamepadInput;
	private PointInputManager pointInputManager;

	private ShapePolygon helpingLines;
	private ShapePolygon helpingDirectionTriangle;

	private Vector2 helpingLineDirection;
	private float helpingLineSpeed;



	protected override void Awake() {
		base.Awake();
		chooseGamepadInput = SingletonMonoBehaviour<ChooseGamepadInput>.Instance;
		pointInputManager = SingletonMonoBehaviour<PointInputManager>.Instance;
		helpingLineDirection = new Vector2();
	}

	protected void Start() {
		// Некоторые помощь в игре, скрываются при помощи renderer.enabled.
		if (helpingLinesPrefab != null) {
			helpingLines = UnityHelper.InstantiateGameObject<ShapePolygon>(helpingLinesPrefab, Vector3.forward * helperCameraOffset);
			helpingLines.transform.parent = transform;
		}
		if (helpingDirectionTrianglePrefab != null) {
			helpingDirectionTriangle = UnityHelper.InstantiateGameObject<ShapePolygon>(helpingDirectionTrianglePrefab, transform.position + Vector3.forward * helperCameraOffset);
			helpingDirectionTriangle.transform.parent = transform;
		}
	}

	protected void OnEnable() {
		if (helpingLines != null) {
			helpingLines.renderer.enabled = true;
		}
	}

	protected void OnDisable() {
		if (helpingLines != null) {
			helpingLines.renderer.enabled = false;
		}
		if (helpingDirectionTriangle != null) {
			helpingDirectionTriangle.renderer.enabled = false;
		}
	}

	private void FixedUpdate() {
		player.UpdateShipDistance();

		GamepadInput gamepadInput = chooseGamepadInput.GamepadInput;

		Vector2 turningStick = new Vector2(gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.PrimaryX), gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.PrimaryY));
		float trigger = gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.Trigger);

		if (turningStick.sqrMagnitude >= deadZone * deadZone) {
			// The raw stick length scales the capped speed, so a half-tilted stick moves at half
			// speed. Turning is still requested at full rate (turnSpeedPercent 1).
			float speedPercent = turningStick.magnitude;
			float speed = speedPercent * Mathf.Min(player.CurrentMaxSpeed, maxSpeed);
			Vector2 direction = turningStick.normalized;

			Vector2 movementDelta = direction * speed * Time.deltaTime;

			TurnAndMoveTowards(direction, 1, movementDelta);

			helpingLineDirection = direction;
			helpingLineSpeed = speed;
		}
		else {
			// A zero direction makes LateUpdate hide the triangle and pulls the middle helper
			// point back onto this transform.
			helpingLineDirection.Set(0, 0);
			helpingLineSpeed = 0;
		}

		// The current distance is clamped before the change is added, and UpdateShipPositions
		// clamps the result again.
		float originalShipDistance = ClampShipDistance(player.TargetShipDistance);
		float newShipDistance = originalShipDistance;

		// While auto-closing, the trigger is ignored entirely.
		if (player.AutoClosing) {
			newShipDistance -= player.ShipDistanceChangeAutoCloseSpeed * Time.deltaTime;
		} else {
			newShipDistance += player.GetChangeSpeed(trigger) * Time.deltaTime;
		}

		UpdateShipPositions(newShipDistance, originalShipDistance);

		player.SetTotalScoreWorldPosition(transform.position);
	}

	void Update() {

	}

	void LateUpdate() {
		// В конечном счете все лишь декоративные помощники.
		if (helpingDirectionTriangle != null) {
			if (helpingLineDirection.sqrMagnitude > 0) {
				helpingDirectionTriangle.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(helpingLineDirection.y, helpingLineDirection.x) * Mathf.Rad2Deg);
				helpingDirectionTriangle.transform.localPosition = helpingLineDirection * helpingDirectionTriangleDistance;
				// The third polygon point sits on local x at a length that grows with speed: a
				// minimum of .3 plus .1 per unit gives 1.3 at speed 10.
				helpingDirectionTriangle.Point[2] = Vector3.right * (helpingDirectionTriangleSizeMin + helpingDirectionTriangleSizePerSpeed * helpingLineSpeed);
				helpingDirectionTriangle.Refresh();
				helpingDirectionTriangle.renderer.enabled = true;
			}
			else {
				helpingDirectionTriangle.renderer.enabled = false;
			}
		}

		if (helpingLines != null) {
			helpingLines.Point[0] = player.PlayerShips[0].transform.position;
			// The middle point leads the pair centre by the stick direction times speed times
			// helpingLineDirectionDistancePerSpeed, so it collapses onto the centre when the stick
			// is idle.
			helpingLines.Point[1] = transform.position + (Vector3)helpingLineDirection * helpingLineSpeed * helpingLineDirectionDistancePerSpeed ;
			helpingLines.Point[2] = player.PlayerShips[1].transform.position;
			helpingLines.Refresh();
		}
	}

	public override bool CheckActivation() {
		if (pointInputManager.UseTouch) {
			return false;
		}

		GamepadInput gamepadInput = chooseGamepadInput.GamepadInput;

		Vector2 turningStick = new Vector2(gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.PrimaryX), gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.PrimaryY));
		float trigger = gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.Trigger);

		// This uses a strict comparison while FixedUpdate uses >=, so a stick exactly on the
		// dead-zone edge moves the pair but does not activate it. Any nonzero trigger value
		// activates.
		return turningStick.sqrMagnitude > deadZone * deadZone || trigger != 0;
	}
}
