/*
 * Renders a full-screen noise texture like the first experiment, except that the whole noise chain
 * comes from one serialised LNModule. Each refresh sizes the texture and buffer, samples a new
 * module at a random offset and shows the result.
 */
using UnityEngine;
using LibNoise;
using System;
using LibNoise.Modifiers;
using LibNoiseUnity;

public class BackgroundNoiseExperimentsV2 : Background
{
    #region Fields

    [SerializeField]
    private float noiseMultiplicator = 1;
    [SerializeField]
    private int resolutionDivisorPower = 1;
    [SerializeField]
    private LNModule noiseModule;
    [SerializeField]
    private Gradient gradient;
    [SerializeField]
    [Range(0, 1)]
    private float blackness;

    private Texture2D texture;
    private Color[] colors;

    #endregion

    #region Refresh
    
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

    void RefreshColors()
    {
        //Center
        Vector2 center = UnityEngine.Random.insideUnitCircle * 1000;

        //Noise
        int width = texture.width;
        int height = texture.height;
        int maxSize = Mathf.Max(width, height);
        // A new module is built on every refresh from the serialised description.
        IModule module = this.noiseModule.CreateModule();

        for (int x = 0; x < width; x++)
        {
            float xt = (float)x / maxSize;
            for (int y = 0; y < height; y++)
            {
                float yt = (float)y / maxSize;

                int index = x + (height - y - 1) * width;
                // The multiplier scales the raw noise before it is shifted into 0..1. For example,
                // a multiplier of 2 turns a sample of 0.25 into 0.25 * 2 / 2 + 0.5 = 0.75.
                float noiseValue = (float)module.GetValue(xt + center.x, yt + center.y, 0) * noiseMultiplicator / 2f + 0.5f;
                colors[index] = Color.Lerp(gradient.Evaluate(noiseValue), Color.black, blackness);
            }
        }
    }

    #endregion    
}
