/*
 * Drives one noise layer of the background: it builds a gradient, possibly recoloured from the
 * base colour, sets up the display material and fills a noise texture. Outside play mode, or with
 * swapping off, the texture is computed in one go. In play mode with swapping on, the next texture
 * is built a few rows per frame in a coroutine. Each refresh shows the prepared texture if it is
 * ready and starts building another. The status field links the two paths and decides when a
 * texture is swapped in.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LibNoise;
using LibNoise.Modifiers;
using LibNoiseUnity;
using System;

public class BackgroundPartNoise : MonoBehaviour
{
    /// <summary>
    /// How the base colour reaches the layer: not at all, baked into the gradient keys, or applied
    /// as a material tint.
    /// </summary>
    private enum ColorMode
    {
        LeaveColors, OverwriteColorValues, OverwriteMaterialColor
    }

    /// <summary>
    /// Background build state: Standby means no build is running or kept, Preparing means the
    /// coroutine is writing rows, and Ready means the swap texture is complete.
    /// </summary>
    private enum SwapTextureStatus
    {
        Standby, Preparing, Ready
    }

    [SerializeField]
    private MeshRenderer noiseDisplay;
    [SerializeField]
    private Shader noiseDisplayShader;
    [SerializeField]
    private int resolutionDivisorPower = 3;
    [SerializeField]
    private float noiseMultiplicator = 1;
    [SerializeField]
    private ColorMode noiseGradientColorMode;
    [SerializeField]
    private float overwriteBlackness;
    [SerializeField]
    private Gradient noiseGradient;
    [SerializeField]
    private LNModule noiseModule;
    /// <summary>
    /// Rows computed and uploaded per frame by the background build; this also sets the row buffer
    /// size.
    /// </summary>
    [SerializeField]
    private int createPixelRowsPerSwapColorsStep = 5;
    [SerializeField]
    private bool useSwap = true;
    [SerializeField]
    private bool fixedOffset;
    [SerializeField]
    private Vector2 fixedOffsetValue;
    [SerializeField]
    private bool debugOutput = false;

    private Material material;
    private Texture2D texture;
    private Color[] colors;
    private IModule noise;

    /// <summary>
    /// Holds only one group of rows, width * rows-per-step colours, not a whole texture.
    /// </summary>
    private Color[] swapColors;
    private SwapTextureStatus swapTextureStatus;
    private Texture2D swapTexture;
    private Gradient currentNoiseGradient;

    /// <summary>
    /// Swapping relies on coroutines, so it is turned off in the editor even when the setting is
    /// on.
    /// </summary>
    public bool UseSwapTexture
    {
        get { return Application.isPlaying && useSwap; }
    }
    
    public bool NeedsNextBaseColor
    {
        get { return UseSwapTexture && noiseGradientColorMode == ColorMode.OverwriteColorValues; }
    }

    /// <summary>
    /// True when a refresh will show a finished texture at once, either because it builds
    /// synchronously or because a swap is ready.
    /// </summary>
    public bool TextureReadyOrWillBeCreatedInstantly
    {
        get { return !UseSwapTexture || swapTextureStatus == SwapTextureStatus.Ready;}
    }

    public bool BaseColorIsBaked
    {
        get { return noiseGradientColorMode == ColorMode.OverwriteColorValues;}
    }

    /// <summary>
    /// Rebuilds the gradient and material for this refresh, then either shows a ready swap texture
    /// or builds one synchronously. A refresh that finds no ready swap only mirrors the display at
    /// random and leaves the last texture shown.
    /// </summary>
    public void CreateNoiseTexture(Color baseColor, Color nextBaseColor)
    {
        //Gradient
        if(currentNoiseGradient == null)
        {
            currentNoiseGradient = new Gradient();
        }
        GradientAlphaKey[] noiseAlphaKeys = noiseGradient.alphaKeys;
        GradientColorKey[] noiseColorKeys = noiseGradient.colorKeys;

        if (noiseGradientColorMode == ColorMode.OverwriteColorValues)
        {
            // With swapping the gradient is baked with the next base colour, to match the swapped
            // texture that will be shown later.
            Color currentBaseColor = NeedsNextBaseColor ? nextBaseColor : baseColor;
            currentBaseColor = Color.Lerp(currentBaseColor, Color.black, overwriteBlackness);

            for (int i = 0; i < noiseColorKeys.Length; ++i)
            {
                GradientColorKey colorKey = noiseColorKeys[i];
                // The key's blue channel serves as brightness. For example, a key with blue 0.5
                // becomes the colour halfway between black and the base colour, at the same time
                // position.
                noiseColorKeys[i] = new GradientColorKey(Color.Lerp(Color.black, currentBaseColor, colorKey.color.b), colorKey.time);
            }
        }

        currentNoiseGradient.SetKeys(noiseColorKeys, noiseAlphaKeys);

        //Material
        material = noiseDisplay.sharedMaterial;
        // A new material is made when none is set or its shader differs.
        if(material == null || material.shader != noiseDisplayShader)
        {
            material = new Material(noiseDisplayShader);
            noiseDisplay.sharedMaterial = material;
        }
        if(noiseGradientColorMode == ColorMode.OverwriteMaterialColor)
        {
            // The tint is always at least halfway to black: blackness 0 gives the midpoint and 1
            // gives full black, with alpha fixed at 0.5.
            Color tintColor = Color.Lerp(baseColor, Color.black, 0.5f + overwriteBlackness / 2);
            tintColor.a = 0.5f;
            material.SetColor("_TintColor", tintColor);
        }
        else
        {
            // Mid grey at half alpha is the neutral tint for the modes that do not tint.
            material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
        }

        //Texture
        BackgroundSupport.CreateOrRefreshTexture(ref texture, resolutionDivisorPower);
        if(UseSwapTexture)
        {
            BackgroundSupport.CreateOrRefreshTexture(ref swapTexture, resolutionDivisorPower);
        }

        //Colors
        int colorsCount = texture.width * texture.height;
        if (colors == null || colors.Length != colorsCount)
        {
            colors = new Color[colorsCount];
        }
        // A size change drops any build in progress, since a running coroutine would keep writing
        // rows into buffers sized for the old width.
        int swapColorsCount = texture.width * createPixelRowsPerSwapColorsStep;
        if(swapColors == null || swapColors.Length != swapColorsCount)
        {
            swapColors = new Color[swapColorsCount];
            swapTextureStatus = SwapTextureStatus.Standby;
            StopAllCoroutines();
        }

        //Refresh
        bool setMainTexture = false;
        if(UseSwapTexture)
        {
            // A finished build is swapped in as the main texture; the old texture becomes the
            // target for the next build, and the status returns to Standby.
            if (swapTextureStatus == SwapTextureStatus.Ready)
            {
                if(debugOutput)
                {
                    Debug.Log("Used swap colors");
                }

                swapTextureStatus = SwapTextureStatus.Standby;
                setMainTexture = true;
                GeneralHelper.Swap(ref texture, ref swapTexture);
            }
            else
            {
                //Animate background scale while waiting for render data to get ready
                Vector3 scale = noiseDisplay.transform.localScale;
                // Random signs mirror the quad on each axis, giving visible change while the next
                // texture is still being built.
                scale.x *= MathUtil.RandomSign;
                scale.y *= MathUtil.RandomSign;
                noiseDisplay.transform.localScale = scale;
            }
            
            // With Standby, the next build starts at once, including right after a swap. While one
            // is still preparing, no second build is started.
            if (swapTextureStatus == SwapTextureStatus.Standby)
            {
                if (debugOutput)
                {
                    Debug.Log("Creating swap colors...");
                }

                noise = noiseModule.CreateModule();
                StartCoroutine(CreateSwapColors());
            }

        }
        else
        {
            // Synchronous path: a new module, all pixels computed and uploaded in this call.
            noise = noiseModule.CreateModule();
            RefreshColors();
            texture.SetPixels(colors);
            texture.Apply();
            setMainTexture = true;
        }

        if(setMainTexture)
        {
            material.mainTexture = texture;

            //Resize
            BackgroundSupport backgroundSupport = SingletonMonoBehaviour<BackgroundSupport>.Instance;
            // Restores the proper quad scale, which also undoes any random mirroring applied while
            // waiting.
            noiseDisplay.transform.localScale = backgroundSupport.GetQuadScale();
        }
    }

    /// <summary>
    /// Fills the whole buffer from the current noise module and gradient, at a fixed offset or a
    /// random one within 1000 units.
    /// </summary>
    void RefreshColors()
    {
        Vector2 offset = fixedOffset ? fixedOffsetValue : UnityEngine.Random.insideUnitCircle * 1000;

        //Noise
        int width = texture.width;
        int height = texture.height;
        int maxSize = Mathf.Max(width, height);

        for (int x = 0; x < width; x++)
        {
            float xt = (float)x / maxSize;
            for (int y = 0; y < height; y++)
            {
                float yt = (float)y / maxSize;

                int index = x + (height - y - 1) * width;
                float noiseValue = (float)noise.GetValue(xt + offset.x, yt + offset.y, 0) * noiseMultiplicator / 2f + 0.5f;
                colors[index] = currentNoiseGradient.Evaluate(noiseValue);
            }
        }
    }

    /// <summary>
    /// Computes a full texture into the swap texture over several frames, one group of rows per
    /// frame. It reads the dimensions of the main texture, which is created with the same divisor.
    /// </summary>
    IEnumerator<YieldInstruction> CreateSwapColors()
    {
        swapTextureStatus = SwapTextureStatus.Preparing;
        // The build keeps the gradient of its start, as a refresh meanwhile rewrites the shared one.
        Gradient gradient = new Gradient();
        gradient.SetKeys(currentNoiseGradient.colorKeys, currentNoiseGradient.alphaKeys);
        // The first frame only marks the build as started and copies the gradient.
        yield return null;

        int frameCount = 1;

        Vector2 offset = fixedOffset ? fixedOffsetValue : UnityEngine.Random.insideUnitCircle * 1000;
        int width = texture.width;
        int height = texture.height;
        int maxSize = Mathf.Max(width, height);
        int createdRows = 0;
        int index = 0;
        // Rows run from the bottom, and y is used as the texture row directly in the upload.
        for(int y = 0; y < height; ++y)
        {
            float yt = (float)y / maxSize;
            for(int x = 0; x < width; ++x)
            {
                float xt = (float)x / maxSize;
                float noiseValue = (float)noise.GetValue(xt + offset.x, yt + offset.y, 0) * noiseMultiplicator / 2f + 0.5f;
                swapColors[index] = gradient.Evaluate(noiseValue);
                index++;
            }

            createdRows++;
            // A group of rows is uploaded once it is full, and the final rows when the height is not
            // a multiple of the step.
            if(createdRows >= createPixelRowsPerSwapColorsStep || y == height - 1)
            {
                // With 5 rows per step and height 12, the uploads cover rows 0-4 at y=4, rows 5-9
                // at y=9, and rows 10-11 at y=11.
                swapTexture.SetPixels(0, y - createdRows + 1, width, createdRows, swapColors);
                swapTexture.Apply();

                createdRows = 0;
                index = 0;

                // Counts the yields, including the first one, for the debug message.
                frameCount++;
                yield return null;
            }
        }

        // Ready is picked up by the next CreateNoiseTexture call, which swaps the texture in.
        swapTextureStatus = SwapTextureStatus.Ready;
        if(debugOutput)
        {
            Debug.Log("Swap colors ready (" + frameCount + " frames)");
        }
    }

    void Start ()
    {
	}
}
