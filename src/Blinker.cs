/*
 * Toggles an on/off state on a timer. Each Update subtracts elapsed time from a countdown, and
 * when it reaches zero the state flips and the countdown is topped up with the new state's
 * duration. Initialization is lazy: reading On or calling Update first runs Reset with the start
 * value.
 */
using System;
using UnityEngine;

[Serializable()]
public class Blinker {
    [SerializeField]
    private float durationOn = 1f;
    [SerializeField]
    private float durationOff = 1f;
    [SerializeField]
    private bool onStartValue = false;
    /// <summary>
    /// Number of flips before blinking stops; the default -1 moves away from zero when decremented,
    /// so the blinker never stops.
    /// </summary>
    [SerializeField]
    private int switchTimes = -1;

    private float countdown = 0f;
    private int switchTimesLeft;
    private bool initialized = false;
    private bool on = false;

    public Blinker() { }
    public Blinker(float durationOn, float durationOff, bool onStartValue) {
        this.durationOn = durationOn;
        this.durationOff = durationOff;
        this.onStartValue = onStartValue;
    }

    public bool On {
        get {
            Initialize();
            return on;
        }
        private set {
            on = value;
        }
    }

    public void Initialize () {
        if (initialized) {
            return;
        }
        Reset();
    }

    public void Update (float? deltaTime = null) {
        Initialize();

        if (switchTimesLeft == 0) {
            return;
        }

        if (deltaTime == null) {
            deltaTime = Time.deltaTime;
        }
        countdown -= deltaTime.Value;

        if (countdown <= 0f) {
            On = !On;
            switchTimesLeft--;
            // The duration is added rather than assigned, so time that overshot zero in a long
            // frame is carried into the next period.
            AddCountdown();
        }
    }

    private void AddCountdown () {
        countdown += On ? durationOn : durationOff;
    }

    public void Reset () {
        initialized = true;
        On = onStartValue;
        switchTimesLeft = switchTimes;
        countdown = 0f;
        AddCountdown();
    }
}
