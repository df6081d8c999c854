/*
 * Reads real gamepads through Unity's joystick key names and through input axes named
 * "axis{gamepad}_{index}", with the button and axis numbers set in the inspector. Awake builds
 * three lookups: button index, axis index and whether an axis is sign-flipped. GetAxis reads the
 * mapped axis, negates it if flagged and, for the trigger, can add a second axis. Button queries
 * without a gamepad index use Unity's "joystick button N" names, which match that button on any
 * joystick.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamepadInputUnityDefault : GamepadInput {

    [SerializeField]
    private int buttonA;

    [SerializeField]
    private int buttonB;

    [SerializeField]
    private int buttonX;

    [SerializeField]
    private int buttonY;

    [SerializeField]
    private int buttonLeftBack;

    [SerializeField]
    private int buttonRightBack;

    [SerializeField]
    private int buttonBack;

    [SerializeField]
    private int buttonStart;

    [SerializeField]
    private int axisPrimaryX;

    [SerializeField]
    private int axisPrimaryY;

    [SerializeField]
    private int axisSecondaryX;

    [SerializeField]
    private int axisSecondaryY;

    [SerializeField]
    private int axisTrigger;

    /// <summary>
    /// -1 means there is no secondary trigger axis; any value above -1 is read and added in
    /// GetAxis.
    /// </summary>
    [SerializeField]
    private int axisTriggerSecondary = -1;

    [SerializeField]
    private bool axisTriggerReversed;

    [SerializeField]
    private bool axisTriggerSecondaryReversed;

    [SerializeField]
    private bool axisPrimaryYReversed = true;

    /// <summary>
    /// Defaults to true, so the secondary vertical axis is negated unless this is turned off.
    /// </summary>
    [SerializeField]
    private bool axisSecordaryYReversed = true;

    private Dictionary<Button, int> buttonToIndex;
    private Dictionary<Axis, int> axisToIndex;
    /// <summary>
    /// Only PrimaryY, SecondaryY and Trigger can be reversed; both X axes are fixed to false.
    /// </summary>
    private Dictionary<Axis, bool> axisReversed;

    private void Awake()
    {
        buttonToIndex = new Dictionary<Button, int>();
        axisToIndex = new Dictionary<Axis, int>();
        axisReversed = new Dictionary<Axis, bool>();

        buttonToIndex[Button.A] = buttonA;
        buttonToIndex[Button.B] = buttonB;
        buttonToIndex[Button.X] = buttonX;
        buttonToIndex[Button.Y] = buttonY;
        buttonToIndex[Button.Start] = buttonStart;
        buttonToIndex[Button.Back] = buttonBack;
        buttonToIndex[Button.LeftBack] = buttonLeftBack;
        buttonToIndex[Button.RightBack] = buttonRightBack;

        axisToIndex[Axis.PrimaryX] = axisPrimaryX;
        axisToIndex[Axis.PrimaryY] = axisPrimaryY;
        axisToIndex[Axis.SecondaryX] = axisSecondaryX;
        axisToIndex[Axis.SecondaryY] = axisSecondaryY;
        axisToIndex[Axis.Trigger] = axisTrigger;

        axisReversed[Axis.PrimaryX] = false;
        axisReversed[Axis.PrimaryY] = axisPrimaryYReversed;
        axisReversed[Axis.SecondaryX] = false;
        axisReversed[Axis.SecondaryY] = axisSecordaryYReversed;
        axisReversed[Axis.Trigger] = axisTriggerReversed;
    }

    public override bool GetButton(int gamepadIndex, Button button) {
        // For gamepadIndex 2 and a button index of 3 this asks for the key named "joystick 2
        // button 3".
        return Input.GetKey("joystick " + gamepadIndex + " button " + buttonToIndex[button]);
    }

    public override bool GetButtonDown(int gamepadIndex, Button button) {
        return Input.GetKeyDown("joystick " + gamepadIndex + " button " + buttonToIndex[button]);
    }

    public override bool GetButtonUp(int gamepadIndex, Button button) {
        return Input.GetKeyUp("joystick " + gamepadIndex + " button " + buttonToIndex[button]);
    }

    public override bool GetButton(Button button) {
        // "joystick button 3" reports button 3 on whichever joystick presses it.
        return Input.GetKey("joystick button " + buttonToIndex[button]);
    }

    public override bool GetButtonDown(Button button) {
        return Input.GetKeyDown("joystick button " + buttonToIndex[button]);
    }

    public override bool GetButtonUp(Button button) {
		return Input.GetKeyUp("joystick button " + buttonToIndex[button]);
    }

    public override float GetAxis(int gamepadIndex, Axis axis) {
		// For gamepad 1 and axis index 4 the name is "axis1_4"; every such name must be defined in
		// Unity's input settings, or Input.GetAxis throws.
		float axisValue = Input.GetAxis("axis" + gamepadIndex + "_" + axisToIndex[axis]);
        if (axisReversed[axis]) {
            axisValue *= -1;
        }
        // The secondary axis is combined only with Trigger. Example: a primary of 0.6 with
        // axisTriggerReversed gives -0.6, and a secondary of 0.2 gives -0.4 in total; the result
        // is not clamped, so it can reach ±2.
        if (axis == Axis.Trigger && axisTriggerSecondary > -1) {
            float secondaryValue = Input.GetAxis("axis" + gamepadIndex + "_" + axisTriggerSecondary);
            if (axisTriggerSecondaryReversed) {
                secondaryValue *= -1;
            }
            axisValue += secondaryValue;
        }
        return axisValue;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public override void SetLowestVibrationThisFrame(int gamepadIndex, float left, float right)
    {
    }
}
