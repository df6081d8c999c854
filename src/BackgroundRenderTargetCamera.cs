/*
 * Renders a disabled camera on demand into temporary screen-sized render textures, then exposes
 * the result or copies it to a Texture2D. Setup must run before Snapshot, GetRenderTexture or
 * WriteRenderTexture, and it can run again later. In Additive mode each Snapshot blits the camera
 * texture through the additive material into a second texture, which holds the accumulated result.
 * In Overwrite mode the camera texture itself is the result.
 */
using UnityEngine;

public class BackgroundRenderTargetCamera : MonoBehaviour {
    [SerializeField]
    private Material additiveMaterial;

    private Camera backgroundCamera;
    private RenderTexture targetRenderTexture;
    private BackgroundRenderTargetCameraMode mode;

    private void Awake () {
        backgroundCamera = gameObject.GetComponent<Camera>();
        // Kept disabled so the camera renders only when Snapshot calls Render, not every frame.
        backgroundCamera.enabled = false;
    }
    
    public void Setup (RenderTargetCameraConfiguration configuration) {
        // Returns the textures from any earlier Setup to the pool before new ones are taken.
        ReleaseTextures();
        mode = configuration.Mode;

        backgroundCamera = gameObject.GetComponent<Camera>();
        backgroundCamera.enabled = false;
        configuration.ApplyToCamera(backgroundCamera);

        var width = Screen.width;
        var height = Screen.height;

        // Overwrite clears only depth, so colour from earlier renders stays. Additive clears each
        // render and accumulates through a blit into a second texture.
        if (mode == BackgroundRenderTargetCameraMode.Overwrite) {
            backgroundCamera.clearFlags = CameraClearFlags.Depth;
        } else if (mode == BackgroundRenderTargetCameraMode.Additive) {
            backgroundCamera.clearFlags = CameraClearFlags.SolidColor;
        }

        // Screen size is read once here, so a later resolution change takes effect only after
        // Setup runs again; both textures get a 24-bit depth buffer and start transparent.
        backgroundCamera.targetTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.Default);
        Graphics.SetRenderTarget(backgroundCamera.targetTexture);
        GL.Clear(true, true, Color.clear);
        if (mode == BackgroundRenderTargetCameraMode.Additive) {
            targetRenderTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.Default);
            Graphics.SetRenderTarget(targetRenderTexture);
            GL.Clear(true, true, Color.clear);
        }
        Graphics.SetRenderTarget(null);
    }

    public void Snapshot () {
        backgroundCamera.Render();
        if (mode == BackgroundRenderTargetCameraMode.Additive) {
            Graphics.Blit(backgroundCamera.targetTexture, targetRenderTexture, additiveMaterial);
        }
    }

    public RenderTexture GetRenderTexture () {
        var renderTexture = backgroundCamera.targetTexture;
        if (mode == BackgroundRenderTargetCameraMode.Additive) {
            renderTexture = targetRenderTexture;
        }
        return renderTexture;
    }

    public Texture2D WriteRenderTexture (Texture2D texture) {
        var renderTexture = GetRenderTexture();
        var width = renderTexture.width;
        var height = renderTexture.height;

        // A null texture is created at the render texture's size as linear ARGB32 without mipmaps;
        // a texture passed in is reused and must be large enough for the ReadPixels region.
        if (texture == null) {
            texture = new Texture2D(width, height, TextureFormat.ARGB32, false, true);
        }

        // ReadPixels reads from RenderTexture.active, so the source is made active for the copy
        // and reset to null afterwards.
        RenderTexture.active = renderTexture;
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
        texture.Apply(false, false);
        RenderTexture.active = null;

        return texture;
    }

    public void ReleaseTextures () {
        if (backgroundCamera == null) {
            return;
        }
        if (backgroundCamera.targetTexture != null) {
            RenderTexture.ReleaseTemporary(backgroundCamera.targetTexture);
        }
        if (targetRenderTexture != null) {
            RenderTexture.ReleaseTemporary(targetRenderTexture);
        }
        backgroundCamera.targetTexture = null;
        targetRenderTexture = null;
    }

}
