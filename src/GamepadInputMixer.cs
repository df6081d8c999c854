/// <summary>
/// Presents two GamepadInput sources as one: a button counts if either source reports it, axis
/// values are the sum of both sources, and vibration requests go to both. Initialize must be called
/// before any query, because both source fields are null until then.
/// </summary>
public class GamepadInputMixer : GamepadInput
{

	private GamepadInput gamepadInputA;
	private GamepadInput gamepadInputB;

	public void Initialize(GamepadInput gamepadInputA, GamepadInput gamepadInputB)
	{
		this.gamepadInputA = gamepadInputA;
		this.gamepadInputB = gamepadInputB;
	}

	public override bool GetButton(int gamepadIndex, Button button)
	{
		// Because || short-circuits, source B is not queried when A already reports true.
		return gamepadInputA.GetButton(gamepadIndex, button) || gamepadInputB.GetButton(gamepadIndex, button);
	}

	public override bool GetButtonDown(int gamepadIndex, Button button)
	{
		return gamepadInputA.GetButtonDown(gamepadIndex, button) || gamepadInputB.GetButtonDown(gamepadIndex, button);
	}

	public override bool GetButtonUp(int gamepadIndex, Button button)
	{
		return gamepadInputA.GetButtonUp(gamepadIndex, button) || gamepadInputB.GetButtonUp(gamepadIndex, button);
	}

	public override bool GetButton(Button button)
	{
		return gamepadInputA.GetButton(button) || gamepadInputB.GetButton(button);
	}

	public override bool GetButtonDown(Button button)
	{
		return gamepadInputA.GetButtonDown(button) || gamepadInputB.GetButtonDown(button);
	}

	public override bool GetButtonUp(Button button)
	{
		return gamepadInputA.GetButtonUp(button) || gamepadInputB.GetButtonUp(button);
	}

	public override float GetAxis(int gamepadIndex, Axis axis)
	{
		// Unclamped sum: 0.8 from A plus 0.5 from B returns 1.3, and opposite inputs of 0.6 and
		// -0.6 cancel to 0.
		return gamepadInputA.GetAxis(gamepadIndex, axis) + gamepadInputB.GetAxis(gamepadIndex, axis);
	}

	/// <summary>
	/// Both sources get the same values.
	/// </summary>
	public override void SetLowestVibrationThisFrame(int gamepadIndex, float left, float right)
	{
		gamepadInputA.SetLowestVibrationThisFrame(gamepadIndex, left, right);
		gamepadInputB.SetLowestVibrationThisFrame(gamepadIndex, left, right);
	}
}
