using UnityEngine;

/**
 * A singleton to manage and support all of the background things.
 */
public class BackgroundSupport : SingletonMonoBehaviour<BackgroundSupport>
{
    [SerializeField]
    protected Camera backgroundCamera;
    public Camera BackgroundCamera
    {
        get
        {
            return backgroundCamera;
        }
    }

    [SerializeField]
    private Material resultDisplayMaterialDefault;
    public Material ResultDisplayMaterialDefault
    {
        get
        {
            return resultDisplayMaterialDefault;
        }
    }
    private Material currentMaterial;
    private Material currentSourceMaterial;

    [SerializeField]
    private MeshRenderer resultDisplay;

	[SerializeField]
	private float defaultHeight = 10f;

    public float Scale
    {
        get
        {
            // The ratio of the current orthographic size to defaultHeight; with the default height
            // of 10, a size of 5 gives 0.5.
            return backgroundCamera.orthographicSize / defaultHeight;
        }
    }

    /**
	 * A black overlay rendered on top of the background, for the effect of a faded screen.
	 */
    [SerializeField]
    private MeshRenderer blackOverlay;
    private float blackOverlayValue;
    public float BlackOverlayValue
    {
        get
        {
            return blackOverlayValue;
        }
        set
        {
            // Values are clamped to 0..1, and setting the same value again skips touching the
            // material.
            value = Mathf.Clamp01(value);
            if (blackOverlayValue == value)
                return;

            blackOverlayValue = value;
            // Reading renderer.material makes a per-renderer copy of the material the first time,
            // so only this overlay changes.
            blackOverlay.material.color = Color.black.ChangeAlpha(blackOverlayValue);
        }
    }

    /**
	 * Randomized color range for generated textures to use.
	 */
    [SerializeField]
    private Gradient defaultColorRange;
    public Gradient DefaultColorRange
    {
        get
        {
            return defaultColorRange;
        }
    }
    /**
	 * Adjust the result display quad to the camera view.
	 */
    public Vector3 GetQuadScale()
    {
        // The screen's bottom-left corner in world space is at minus half the width, so doubling
        // its negated x gives the full width.
        return new Vector3(-backgroundCamera.ScreenToWorldPoint(Vector3.zero).x * 2, backgroundCamera.orthographicSize * 2, 1);
    }

    /**
	 * Writes a new texture to whatever has been specified in the parameter given by ref.
	 */
    public static void CreateOrRefreshTexture(ref Texture2D texture, int resolutionDivisorPower)
    {
        int width = Screen.width;
        int height = Screen.height;

        // A power of 0 or 1 keeps full resolution; 3 divides each side by 4, for example 1920x1080
        // becomes 480x270.
        int resolutionDivisor = (int)Mathf.Pow(2, Mathf.Max(0, resolutionDivisorPower - 1));
        width /= resolutionDivisor;
        height /= resolutionDivisor;

        if (texture == null)
        {
            // The last argument creates the texture with linear color data instead of sRGB.
            texture = new Texture2D(width, height, TextureFormat.ARGB32, false, true);
        }
        else if (texture.width != width || texture.height != height)
        {
            texture.Resize(width, height);
        }
    }
    /**
	 * Determine screen size at the center position (0,0) of a given orthographic camera.
	 */
    public void GetScreenWorldSize(out float width, out float height, float overflow = 0.0f)
    {
        bool wasOrthographic = backgroundCamera.orthographic;
        // The camera is switched to orthographic only for this measurement, then put back, so a
        // perspective camera is measured as if it were orthographic.
        backgroundCamera.orthographic = true;
        Vector3 bottomLeftBound = backgroundCamera.ScreenToWorldPoint(Vector3.zero);
        backgroundCamera.orthographic = wasOrthographic;

        // Overflow is added once to the full size, so half of it reaches past each edge.
        width = -bottomLeftBound.x * 2 + overflow;
        height = backgroundCamera.orthographicSize * 2 + overflow;
    }
    /**
	 * Hide the result display.
	 */
    public void HideDefaultDisplay()
    {
        resultDisplay.enabled = false;
    }

    /**
	 * Supply a new texture and possibly a new source material to render the result texture to the main camera.
	 */
    public void ShowDefaultDisplay(Texture texture, Material sourceMaterial = null)
    {
        // A new material copy is made only when the source material changes, so a repeat call with
        // the same one reuses the copy; the copy it replaces is destroyed.
        if (currentSourceMaterial != sourceMaterial)
        {
            currentSourceMaterial = sourceMaterial;
            if (currentMaterial != null)
                Destroy(currentMaterial);

            //Drop the material in favor of the default.
            if (sourceMaterial == null)
            {
                currentMaterial = null;
            }
            else
            {
                //Take the specific material of the background parts for blits.
                currentMaterial = new Material(sourceMaterial);
            }
        }
        if (currentMaterial == null)
        {
            // With no source material given, a copy of the default material is made on first use
            // and then kept.
            currentMaterial = new Material(ResultDisplayMaterialDefault);
        }

        //Make sure to display results.
        currentMaterial.mainTexture = texture;

        resultDisplay.sharedMaterial = currentMaterial;
        resultDisplay.transform.localScale = GetQuadScale();
        resultDisplay.enabled = true;
    }
}
