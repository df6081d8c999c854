/*
 * Refreshes a background built from several noise layers: it collects the active
 * BackgroundPartNoise children, randomises the shared colour generator once, then has every layer
 * rebuild its texture from the current and next base colours.
 */
using UnityEngine;

public class BackgroundNoise : Background
{
    private BackgroundPartNoise[] backgroundPartNoises;

    protected override void RefreshInternal ()
    {
        backgroundPartNoises = GetComponentsInChildren<BackgroundPartNoise>(false);
        // The first layer decides whether a next base colour is required, so at least one active
        // child must exist.
        colorGenerator.Randomize(backgroundPartNoises[0].NeedsNextBaseColor);
        foreach (BackgroundPartNoise bpn in backgroundPartNoises)
        {
            bpn.CreateNoiseTexture(colorGenerator.BaseColor, colorGenerator.NextBaseColor);
        }
    }
}
