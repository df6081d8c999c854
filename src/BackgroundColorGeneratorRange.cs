/*
 * Draws random base colours from a gradient, which is either the serialized override or the shared
 * default range from BackgroundSupport. It keeps a current colour and a queued next colour, so a
 * caller can step forward to a colour that was drawn one call earlier.
 */
using System;
using UnityEngine;

[Serializable]
public class BackgroundColorGeneratorRange {
    [SerializeField]
    private bool overrideDefaultColorRange = false;
    [SerializeField]
    private Gradient colorRangeOverride;

    public Color BaseColor { get; private set; }
    public Color NextBaseColor { get; private set; }

    public Color Randomize (bool useNextColor = false) {
        var colorRange = overrideDefaultColorRange ? colorRangeOverride : BackgroundSupport.Instance.DefaultColorRange;
        if (useNextColor) {
            // The queued colour is promoted before a new one is drawn, so the colour returned is
            // the one chosen on the previous such call.
            BaseColor = NextBaseColor;
            NextBaseColor = colorRange.Evaluate(UnityEngine.Random.value);
        } else {
            BaseColor = colorRange.Evaluate(UnityEngine.Random.value);
        }
        return BaseColor;
    }

    public Color GetBaseColor (float blackness) {
        return Color.Lerp(BaseColor, Color.black, blackness);
    }
}
