/*
 * Emulates gamepads on the keyboard, mapping each abstract button to a KeyCode and each axis to a
 * Unity input axis name set in the inspector. There is one assignment per emulated gamepad, plus
 * one used by the overloads that take no gamepad index. Awake turns every assignment's fields into
 * lookup dictionaries, and each query looks up the key or axis and asks Unity's Input. Indexed
 * queries treat gamepadIndex as 1-based.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamepadInputKeyboard : GamepadInput
{

	/// <summary>
	/// Serializable so each assignment can be edited in the inspector; Initialize copies its fields
	/// into the two dictionaries.
	/// </summary>
	[System.Serializable]
	private class KeyboardAssignment
	{
		[SerializeField]
		private KeyCode buttonA;

		[SerializeField]
		private KeyCode buttonB;

		[SerializeField]
		private KeyCode buttonX;

		[SerializeField]
		private KeyCode buttonY;

		[SerializeField]
		private KeyCode buttonLeftBack;

		[SerializeField]
		private KeyCode buttonRightBack;

		[SerializeField]
		private KeyCode buttonBack;

		[SerializeField]
		private KeyCode buttonStart;

		[SerializeField]
		private string axisPrimaryX;

		[SerializeField]
		private string axisPrimaryY;

		[SerializeField]
		private string axisSecondaryX;

		[SerializeField]
		private string axisSecondaryY;

		[SerializeField]
		private string axisTrigger;

		/// <summary>
		/// Must run before any lookup, otherwise buttonToKey and axisToName are null.
		/// </summary>
		public void Initialize()
		{
			buttonToKey = new Dictionary<Button, KeyCode>();
			axisToName = new Dictionary<Axis, string>();

			buttonToKey[Button.A] = buttonA;
			buttonToKey[Button.B] = buttonB;
			buttonToKey[Button.X] = buttonX;
			buttonToKey[Button.Y] = buttonY;
			buttonToKey[Button.Start] = buttonStart;
			buttonToKey[Button.Back] = buttonBack;
			buttonToKey[Button.LeftBack] = buttonLeftBack;
			buttonToKey[Button.RightBack] = buttonRightBack;

			axisToName[Axis.PrimaryX] = axisPrimaryX;
			axisToName[Axis.PrimaryY] = axisPrimaryY;
			axisToName[Axis.SecondaryX] = axisSecondaryX;
			axisToName[Axis.SecondaryY] = axisSecondaryY;
			axisToName[Axis.Trigger] = axisTrigger;
		}

		/// <summary>
		/// A Button that Initialize did not add makes the lookup throw KeyNotFoundException.
		/// </summary>
		public Dictionary<Button, KeyCode> buttonToKey { get; private set; }
		public Dictionary<Axis, string> axisToName { get; private set; }
	}

	[SerializeField]
	private KeyboardAssignment keyboardAssignmentNoSpecificGamepad;
	[SerializeField]
	private KeyboardAssignment[] keyboardAssignmentGamepads = new KeyboardAssignment[2];

	private void Awake()
	{
		// A lookup before this Awake runs finds null dictionaries.
		foreach (KeyboardAssignment keyboardAssignment in keyboardAssignmentGamepads) {
			keyboardAssignment.Initialize();
		}
		keyboardAssignmentNoSpecificGamepad.Initialize();
	}

	public override bool GetButton(int gamepadIndex, Button button)
	{
		// gamepadIndex 1 reads element 0; an index of 0, or one past the array length, throws
		// IndexOutOfRangeException.
		return Input.GetKey(keyboardAssignmentGamepads[gamepadIndex - 1].buttonToKey[button]);
	}

	public override bool GetButtonDown(int gamepadIndex, Button button)
	{
		return Input.GetKeyDown(keyboardAssignmentGamepads[gamepadIndex - 1].buttonToKey[button]);
	}

	public override bool GetButtonUp(int gamepadIndex, Button button)
	{
		return Input.GetKeyUp(keyboardAssignmentGamepads[gamepadIndex - 1].buttonToKey[button]);
	}

	public override bool GetButton(Button button)
	{
		// Overloads without an index read the separate no-specific-gamepad assignment.
		return Input.GetKey(keyboardAssignmentNoSpecificGamepad.buttonToKey[button]);
	}

	public override bool GetButtonDown(Button button)
	{
		return Input.GetKeyDown(keyboardAssignmentNoSpecificGamepad.buttonToKey[button]);
	}

	public override bool GetButtonUp(Button button)
	{
		return Input.GetKeyUp(keyboardAssignmentNoSpecificGamepad.buttonToKey[button]);
	}

	public override float GetAxis(int gamepadIndex, Axis axis)
	{
		string axisName = keyboardAssignmentGamepads[gamepadIndex - 1].axisToName[axis];
		// An empty axis name means the axis is not mapped, so 0 is returned instead of asking
		// Input.GetAxis for a name that is not a defined axis.
		if (axisName.Length == 0) {
			return 0.0f;
		}
		return Input.GetAxis(axisName);
	}

	/// <summary>
	/// Does nothing.
	/// </summary>
	public override void SetLowestVibrationThisFrame(int gamepadIndex, float left, float right)
	{
	}
}
