using System;
using UnityEngine;

[Serializable]
public class ColorValuePairList {
    [SerializeField]
    private ColorValuePair[] colors = new ColorValuePair[] { new ColorValuePair(0, Color.white) };

    public ColorValuePairList() { }

    /// <summary>
    /// Stops are read in array order as ascending values. An exact match returns that stop, a
    /// value below the first stop returns the first colour and one above the last stop the last.
    /// </summary>
    public Color GetColor(float value) {
        var resultColor = colors[0].Color;
        for (int i = 0; i < colors.Length; i++) {
            var item = colors[i];
            if (item.Value == value) {
                resultColor = item.Color;
                break;
            } else if (value < item.Value) {
                if (i == 0) {
                    break;
                }
                var previousItem = colors[i - 1];
                var nextItem = item;
                // For example, stops 0 = white and 1 = black at value 0.25 give a colour a quarter
                // of the way to black.
                var percent = MathUtil.Map(value, previousItem.Value, nextItem.Value, 0, 1);
                resultColor = Color.Lerp(previousItem.Color, nextItem.Color, percent);
                break;
            } else {
                resultColor = item.Color;
            }
        }
        return resultColor;
    }
}
