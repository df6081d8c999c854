/*
 * Serializable camera settings applied in one call: projection mode, field of view and local z
 * position; the field of view does not affect orthographic rendering.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraConfiguration {
    [SerializeField]
    private bool orthographic = true;
    [SerializeField]
    private float perspectiveFieldOfView = 60f;
    [SerializeField]
    private float positionZ = -34.4f;
    
    public void ApplyToCamera (Camera camera) {
        camera.orthographic = orthographic;
        camera.fieldOfView = perspectiveFieldOfView;
        UnityHelper.SetLocalPosition(camera.transform, null, null, positionZ);
    }
}
