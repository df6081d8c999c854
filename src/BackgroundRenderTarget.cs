/*
 * Two option sets: six colour blend styles, and overwrite or additive camera modes.
 */
using UnityEngine;

public enum BlendStyle
{
    Multiply,
    Screen,
    Overlay,
    Difference,
    Average,
    Negation
}

public enum BackgroundRenderTargetCameraMode
{
    Overwrite,
    Additive
}
