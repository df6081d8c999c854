/*
 * Lets a gamepad stick stand in for the mouse. Each fixed step moves the in-game cursor by the
 * stick instead of reading the real pointer. It then reuses PlayerControlMouse's steering toward
 * that point and changes ship distance by trigger or auto-closing.
 */
using UnityEngine;

public class PlayerControlControllerMouse : PlayerControlMouse {
    [SerializeField] private int gamepadIndex = 1;
	[SerializeField] private float deadZone = .1f;
	[SerializeField] private float gamepadSpeed = 1;

	private ChooseGamepadInput chooseGamepadInput;



	protected override void Awake() {
		base.Awake();
		chooseGamepadInput = SingletonMonoBehaviour<ChooseGamepadInput>.Instance;
	}

	protected override void FixedUpdate() {
        player.UpdateShipDistance();

		GamepadInput gamepadInput = chooseGamepadInput.GamepadInput;

		Vector2 mouseStick = new Vector2(gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.PrimaryX), gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.PrimaryY));
		float trigger = gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.Trigger);

		if (mouseStick.sqrMagnitude >= deadZone * deadZone) {
			// The cursor moves by gamepadSpeed units per second at full tilt and is clamped to the
			// screen. Inside the dead zone the cursor stays put while the ships keep heading to
			// the last target.
			UpdateMousePositionIngame(mousePositionIngame + mouseStick * gamepadSpeed * Time.deltaTime, false);
		}

		MoveTowardsTargetPosition();

		float originalShipDistance = ClampShipDistance(player.TargetShipDistance);
		float newShipDistance = originalShipDistance;

		if (player.AutoClosing) {
			newShipDistance -= player.ShipDistanceChangeAutoCloseSpeed * Time.deltaTime;
		} else {
			newShipDistance += player.GetChangeSpeed(trigger) * Time.deltaTime;
		}
        
        UpdateShipPositions(newShipDistance, originalShipDistance);
	}

	/// <summary>
	/// Left empty so the base Update cannot overwrite mousePositionIngame from the real mouse or
	/// read the scroll wheel.
	/// </summary>
	protected override void Update() {

	}

	public override bool CheckActivation() {
		if (pointInputManager.UseTouch) {
			return false;
		}

		GamepadInput gamepadInput = chooseGamepadInput.GamepadInput;

		Vector2 turningStick = new Vector2(gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.PrimaryX), gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.PrimaryY));
		float trigger = gamepadInput.GetAxis(gamepadIndex, GamepadInput.Axis.Trigger);

		return turningStick.sqrMagnitude > deadZone * deadZone || trigger != 0;
	}
}
