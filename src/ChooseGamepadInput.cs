using UnityEngine;

/// <summary>
/// Hands out the gamepad input the scene chose: the referenced one, or else one on the same
/// GameObject.
/// </summary>
public class ChooseGamepadInput : SingletonMonoBehaviour<ChooseGamepadInput>
{
	[SerializeField]
	private GamepadInput gamepadInput;

	public GamepadInput GamepadInput
	{
		get
		{
			if (gamepadInput == null)
			{
				gamepadInput = GetComponent<GamepadInput>();
			}
			return gamepadInput;
		}
	}
}
