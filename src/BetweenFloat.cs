/*
 * Serializable float range with helpers for random draws, interpolation and inverse interpolation
 * between its two ends.
 */
using System;
using UnityEngine;

[Serializable]
public class BetweenFloat {
    [SerializeField]
    private float from;
    [SerializeField]
    private float to;

    public BetweenFloat() { }

    public BetweenFloat(float from, float to) {
        this.from = from;
        this.to = to;
    }

    public float From {
        get {
            return from;
        }
    }

    public float To {
        get {
            return to;
        }
    }

    public float Range { 
        get {
            return to - from;
        }
    }

    public float Random {
        get {
            // Unity's float Random.Range includes both ends, so the draw can equal to.
            return UnityEngine.Random.Range(from, to);
        }
    }

    public float Lerp (float t) {
        return Mathf.Lerp(from, to, t);
    }

    public float Percent (float value) {
        // Inverts Lerp and clamps the result to 0 through 1; for a range from 2 to 6, a value of 3
        // gives 0.25.
        return Mathf.InverseLerp(from, to, value);
    }

    public bool IsInRange (float value) {
        // Assumes from is not above to; with reversed ends no value passes.
        return from <= value && value <= to;
    }

    public bool Same {
        get {
            return from == to;
        }
    }

}
