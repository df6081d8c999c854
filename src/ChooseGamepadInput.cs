using UnityEngine;

/// <summary>
/// Hands out the gamepad input the scene chose.
/// </summary>
public class ChooseGamepadInput : SingletonMonoBehaviour<ChooseGamepadInput>
{
	[SerializeField]
	private GamepadInput gamepadInput;

	public GamepadInput GamepadInput
	{
		get { return gamepadInput; }
	}
}
