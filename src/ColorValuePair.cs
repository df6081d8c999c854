/*
 * Serializable pairing of a numeric value with a colour, exposed read-only; a default-constructed
 * pair holds 0 and black.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorValuePair {
    [SerializeField]
    private float value;
    [SerializeField]
    private Color color = Color.black;

    public ColorValuePair() { }

    public ColorValuePair (float value, Color color) {
        this.value = value;
        this.color = color;
    }

    public float Value {
        get {
            return value;
        }
    }

    public Color Color {
        get {
            return color;
        }
    }
}
