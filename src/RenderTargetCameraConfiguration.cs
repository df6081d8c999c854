/*
 * Camera configuration extended with the mode that BackgroundRenderTargetCamera reads to choose
 * clearing and accumulation.
 */
using System;
using UnityEngine;

[Serializable]
public class RenderTargetCameraConfiguration : CameraConfiguration {
    [SerializeField]
    private BackgroundRenderTargetCameraMode mode;

    public BackgroundRenderTargetCameraMode Mode {
        get {
            return mode;
        }
    }
}
