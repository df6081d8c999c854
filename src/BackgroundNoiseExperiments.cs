/*
 * Fills a full-screen texture with a colour pattern from a configurable chain of LibNoise modules.
 * Refresh creates or resizes the texture and reuses the colour buffer when the size is unchanged.
 * RefreshColors then builds a fresh module chain with new random seeds from the inspector settings
 * and samples it once per pixel. Each sample is mapped from noise range into 0..1, looked up in
 * the gradient and darkened by the blackness amount. The result is uploaded and shown through the
 * background support.
 */
using UnityEngine;
using LibNoise;
using System;
using LibNoise.Modifiers;

public class BackgroundNoiseExperiments : Background
{
    #region Fields
    
    [SerializeField]
    private int resolutionDivisorPower = 1;
    [SerializeField]
    private double frequency = 1d;
    [SerializeField]
    private double lacunarity = 2d;
    [SerializeField]
    private double persistence = 0.5d;
    [SerializeField]
    [Range(1, 10)]
    private int octaves = 1;
    [SerializeField]
    private double displacement = 1;
    [SerializeField]
    private Gradient gradient;
    [SerializeField]
    private bool distanceEnabled;
    [SerializeField]
    private bool useCurve = false;
    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private bool useNoise2 = true;
    [SerializeField]
    private double frequency2 = 1d;
    [SerializeField]
    private double lacunarity2 = 2d;
    [SerializeField]
    private double persistence2 = 0.5d;
    [SerializeField]
    [Range(1, 10)]
    private int octaves2 = 1;
    [SerializeField]
    private double displacement2 = 1;
    [SerializeField]
    private bool useOnlyNoise2;
    [SerializeField]
    private bool distanceEnabled2;
    [SerializeField]
    private bool useCurve2 = false;
    [SerializeField]
    private AnimationCurve curve2;
    [SerializeField]
    private bool useBlendNoise3 = true;
    [SerializeField]
    private double frequency3 = 1d;
    [SerializeField]
    private double lacunarity3 = 2d;
    [SerializeField]
    private double persistence3 = 0.5d;
    [SerializeField]
    [Range(1, 10)]
    private int octaves3 = 1;
    [SerializeField]
    private double displacement3 = 1;
    [SerializeField]
    private bool useOnlyNoise3;
    [SerializeField]
    private bool distanceEnabled3;
    [SerializeField]
    private bool useCurve3 = false;
    [SerializeField]
    private AnimationCurve curve3;
    [SerializeField]
    private bool useTurbulence = true;
    [SerializeField]
    private double turbulenceFrequency = 1d;
    [SerializeField]
    private double turbulencePower = 1d;
    [SerializeField]
    private int turbulenceRoughness = 3;
    /// <summary>
    /// Share of black mixed into every pixel: 0 keeps the gradient colour and 1 gives pure black.
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    private float blackness;

    private Texture2D texture;
    /// <summary>
    /// Pixel buffer kept between refreshes and reallocated only when the texture size changes.
    /// </summary>
    private Color[] colors;

    #endregion

    #region Refresh
    
    /// <summary>
    /// The order matters: the texture must exist before the buffer is sized, and pixels are applied
    /// before the texture is shown.
    /// </summary>
    protected override void RefreshInternal()
    {
        BackgroundSupport.CreateOrRefreshTexture(ref texture, resolutionDivisorPower);

        if (colors == null || colors.Length != texture.width * texture.height)
        {
            colors = new Color[texture.width * texture.height];
        }

        RefreshColors();

        texture.SetPixels(colors);
        texture.Apply();

        support.ShowDefaultDisplay(texture, null);
    }

    /// <summary>
    /// Assembles the noise chain and samples it over the whole texture. A random offset of up to
    /// 1000 units in each axis moves the sample window, so each refresh shows a different part of
    /// the noise.
    /// </summary>
    void RefreshColors()
    {
        //Center
        Vector2 center = UnityEngine.Random.insideUnitCircle * 1000;

        //Noise
        int width = texture.width;
        int height = texture.height;
        // Both axes are divided by the longer side so the noise keeps square cells. For example,
        // at 800x400 x runs over 0 to about 1 and y over 0 to about 0.5.
        int maxSize = Mathf.Max(width, height);

        // Billow noise is the base layer; the optional second and third layers are combined with
        // it below.
        FastBillow fastBillow = new FastBillow();
        fastBillow.Seed = UnityEngine.Random.Range(0, int.MaxValue);
        fastBillow.Frequency = frequency;
        fastBillow.Persistence = persistence;
        fastBillow.Lacunarity = lacunarity;
        fastBillow.OctaveCount = octaves;

        IModule module = fastBillow;

        // A curve reshapes the base output, wrapping the billow module rather than replacing it.
        if (useCurve)
        {
            module = GeneralHelper.CreateCurveOutputFromAnimationCurve(fastBillow, curve);
        }

        // Fixed scale of one in the value mapping below.
        float offset = 1f;

        if (useNoise2)
        {
            FastNoise fastNoise = new FastNoise();
            fastNoise.Seed = UnityEngine.Random.Range(0, int.MaxValue);
            fastNoise.Frequency = frequency2;
            fastNoise.Persistence = persistence2;
            fastNoise.Lacunarity = lacunarity2;
            fastNoise.OctaveCount = octaves2;

            IModule module2 = fastNoise;

            if(useCurve2)
            {
                module2 = GeneralHelper.CreateCurveOutputFromAnimationCurve(fastNoise, curve2);
            }

            // Chain choice: the second layer alone, or with a third layer either the third alone
            // or a blend of the first two weighted by the third, and without a third layer the
            // product of the first two.
            if (useOnlyNoise2)
            {
                module = module2;
            }
            else
            {
                if(useBlendNoise3)
                {
                    Perlin perlin2 = new Perlin();
                    perlin2.Seed = UnityEngine.Random.Range(0, int.MaxValue);
                    perlin2.Frequency = frequency3;
                    perlin2.Persistence = persistence3;
                    perlin2.Lacunarity = lacunarity3;
                    perlin2.OctaveCount = octaves3;

                    IModule module3 = perlin2;

                    if(useCurve3)
                    {
                        module3 = GeneralHelper.CreateCurveOutputFromAnimationCurve(perlin2, curve3);
                    }

                    if (useOnlyNoise3)
                    {
                        module = module3;
                    }
                    else
                    {
                        // The third module acts as the weight that mixes the base and second
                        // layers.
                        module = new Blend(module, module2, module3);
                    }
                }
                else
                {
                    module = new Multiply(module, module2);
                }
            }
        }

        if(useTurbulence)
        {
            // Turbulence wraps whatever chain was chosen, distorting its input coordinates with
            // its own seed.
            module = new LibNoise.Turbulence(module) { Seed = UnityEngine.Random.Range(0, int.MaxValue), Frequency = turbulenceFrequency, Power = turbulencePower, Roughness = turbulenceRoughness };
        }

        for (int x = 0; x < width; x++)
        {
            float xt = (float)x / maxSize;
            for (int y = 0; y < height; y++)
            {
                float yt = (float)y / maxSize;

                // Rows are written from the top of the buffer down, so noise row 0 lands in the
                // last row. For example, with height 4 and width 10, x=2 and y=0 map to index 2 +
                // 3 * 10 = 32.
                int index = x + (height - y - 1) * width;
                // Maps the usual noise range of -1..1 into 0..1 for the gradient: -1 becomes 0, 0
                // becomes 0.5 and 1 becomes 1.
                float noiseValue = (float)module.GetValue(xt + center.x, yt + center.y, 0) * offset / 2f + 0.5f;
                colors[index] = Color.Lerp(gradient.Evaluate(noiseValue), Color.black, blackness);
            }
        }
    }

    #endregion    
}
