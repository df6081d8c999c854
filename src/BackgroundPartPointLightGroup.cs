using System;
using System.Collections;
using UnityEngine;

/**
 * A group of up to four point lights, and their distribution behaviors.
 */
public class BackgroundPartPointLightGroup : BackgroundPartRefreshable
{
    /**
	 * Whether to override the light color on refresh.
	 */
    [SerializeField]
    private bool overrideColor;

    /**
	 * The color to override the light colors with. Defaults to white.
	 */
    [SerializeField]
    private Color colorOverride = Color.white;

    /**
	 * Whether to use any pont light at all.
	 */
    [SerializeField]
    private bool usePointLights = true;

    /**
	 * Whether to fade and regenerate the lights when a level is finished.
	 */
    [SerializeField]
    private bool refreshOnLevelChange = true;
    /**
	 * The Level Manager props.
	 */
    private LevelManager levelManager;

    /**
	 * Delays in seconds on each level change event step.
	 */
    [SerializeField]
    private float levelChangeDelay = 0.5f;
    [SerializeField]
    private float levelChangeFadeOutTime = 1.0f;
    [SerializeField]
    private float levelChangeFadeWaitTime = 1.0f;
    [SerializeField]
    private float levelChangeFadeInTime = 1.0f;

    /**
	 * How many point lights to use, from 1 to 4.
	 */
    [SerializeField, Range(1, 4)]
    private int pointLightCount = 1;

    /**
	 * The summed intensity of all active point lights.
	 */
    [SerializeField, Range(0f, 10f)]
    private float fullPointLightIntensity = 1f;

    /**
	 * The point lights.
	 * Not fed by default, but through Unity's prefab and hierarchy system by marking them as fields in a scene instead.
	 */
    [SerializeField]
    private Light[] pointLights;

    /**
	 * The pointlights' height in comparison to the center of the image.
	 */
    [SerializeField]
    private float pointLightHeight = -3f;

    /**
	 * The pointlights' falloff at maximum distance.
	 */
    [SerializeField]
    private float pointLightRange = 100f;

    /**
	 * The pointlights' distance from the center of the camera.
	 * 0 to 1 is within the camera's screen space, more than 1 is outside.
	 */
    [SerializeField]
    private AnimationCurve pointLightDistribution;

    /**
	 * The decay of the pointlights' falloff during animated light transitions.
	 * Starts at 1 mostly.
	 */
    private float pointLightRangePercent = 1;

    /**
	 * The start and end of the pointlights' falloff during animated light transitions.
	 * Starts at 1 to 0 for fade out, 0 to 1 for fade in.
	 */
    [SerializeField]
    private AnimationCurve pointLightFadeOutCurve, pointLightFadeInCurve;

    /**
	 * Cache scene dependent references.
	 */
    private void Awake()
    {
        // Taken in Awake so OnEnable, which runs after it, can subscribe; this part needs a
        // LevelManager in the scene.
        levelManager = LevelManager.Instance;
    }

    /**
	 * Subscribe to level changes.
	 */
    private void OnEnable()
    {
        levelManager.EventLevelFinished += OnNewLevel;
    }

    /**
	 * Unsubscribe from level changes.
	 */
    private void OnDisable()
    {
        // Unsubscribing here keeps the level manager from calling back into a disabled or
        // destroyed light group.
        levelManager.EventLevelFinished -= OnNewLevel;
    }

    /**
	 * Register level changes besides this one to regenerate the effect.
	 */
    private void OnNewLevel(int levelIndex, int score)
    {
        if (!refreshOnLevelChange)
            return;

        // Each finished level starts another coroutine; when levels finish faster than the whole
        // fade, two coroutines write the range together.
        StartCoroutine(InterpolateToNewSettingsCoroutine());
    }

    /**
	 * This coroutine fades out the pointlight sources for as long as specified, then recalculates every value and fades them in again.
	 */
    private IEnumerator InterpolateToNewSettingsCoroutine()
    {
        if (levelChangeDelay > 0)
            yield return new WaitForSeconds(levelChangeDelay);

        // The fade-out curve maps countdown progress to a range multiplier, so the lights shrink
        // to nothing rather than dimming by intensity.
        Countdown countdown = new Countdown(levelChangeFadeOutTime);

        //Fade out the pointlights by their range property curve.
        while (countdown.TimeLeft > 0)
        {
            countdown.Update();
            pointLightRangePercent = pointLightFadeOutCurve.Evaluate(countdown.Percent);
            RefreshPointLightRange();
            yield return null;
        }

        //Refresh the background between the screens.
        Background background = GetComponent<Background>();
        // The background regenerates while the lights are faded out, which hides the change of
        // positions and colors.
        background.Refresh();

        yield return new WaitForSeconds(levelChangeFadeWaitTime);

        // The same Countdown object is reused for the fade in; Reset gives it the new duration.
        countdown.Reset(levelChangeFadeInTime);

        //Fade in the pointlights by their range property curve.
        while (countdown.TimeLeft > 0)
        {
            countdown.Update();
            pointLightRangePercent = pointLightFadeInCurve.Evaluate(countdown.Percent);
            RefreshPointLightRange();
            yield return null;
        }
    }

    /**
	 * Create new pointlights, layout them in the world, assign them their properties, and generate their total intensity
	 */
    public override void Refresh()
    {
        Background background = GetComponent<Background>();
        BackgroundSupport backgroundSupport = BackgroundSupport.Instance;

        // The background color is read here before the lights are laid out, so every active light
        // shares one color per refresh.
        Color pointLightColor = overrideColor ? colorOverride : background.Color;

        float width;
        float height;
        backgroundSupport.GetScreenWorldSize(out width, out height, 0f);

        //Turn off pointlights.
        if (!usePointLights)
        {
            // The light objects are only disabled, not destroyed, so later refreshes with point
            // lights turned back on can reuse them.
            foreach (Light pointLight in pointLights)
            {
                pointLight.enabled = false;
            }
            return;
        }

        //Enough light objects?
        if (pointLights.Length < pointLightCount)
        {
            int from = pointLights.Length;
            // Extra lights are cloned from the first one, so the array needs at least one light
            // assigned in the scene before it can grow.
            Array.Resize(ref pointLights, pointLightCount);
            for (int i = from; i < pointLightCount; ++i)
            {
                pointLights[i] = UnityHelper.InstantiateGameObject(pointLights[0], pointLights[0].transform.position, new Quaternion());
                // The clones share the first light's parent, so the local height set below uses
                // the same reference frame for all of them.
                pointLights[i].transform.parent = pointLights[0].transform.parent;
            }
        }

        //Layout and create pointlights each ranging from 0 to 1, stored in their intensity property.
        float totalIntensity = 0;
        // The loop covers the whole array, so lights beyond pointLightCount, left from an earlier,
        // larger count, get switched off.
        for (int x = 0; x < pointLights.Length; ++x)
        {
            Light pointLight = pointLights[x];
            if (x < pointLightCount)
            {
                pointLight.enabled = true;
                pointLight.color = pointLightColor;

                //Random position for each pointlight within half the screen area around the center.
                pointLight.transform.position = new Vector3(UnityEngine.Random.Range(-width, width) / 2, UnityEngine.Random.Range(-height, height) / 2);

                //Adjust distance to determine spread. The curve is evaluated by the light's index from 0 to 1 and scales its distance to the center.
                float index = pointLightCount > 1 ? (float)x / (pointLightCount - 1) : 0;
                // With one light the curve is sampled at 0; with four lights at 0, 1/3, 2/3 and 1.
                pointLight.transform.position *= pointLightDistribution.Evaluate(index);

                //Distance/height of the pointlight source.
                UnityHelper.SetLocalPosition(pointLight.transform, z: pointLightHeight);

                //Random intensity per pointlight.
                float iIntensity = UnityEngine.Random.value;
                // The raw random intensity stays in the light only until the normalization loop
                // below rescales it.
                pointLight.intensity = iIntensity;
                totalIntensity += iIntensity;
            }
            else
            {
                pointLight.enabled = false;
            }
        }

        //Normalize point light intensity sum to the specified maximum, and allow individual falloff.
        for (int x = 0; x < pointLightCount; ++x)
        {
            Light pointLight = pointLights[x];
            // For example raw values 0.2 and 0.6 with a full intensity of 1 become 0.25 and 0.75,
            // so the sum always matches fullPointLightIntensity.
            pointLight.intensity = pointLight.intensity / totalIntensity * fullPointLightIntensity;
        }

        // Applies the current fade multiplier, so lights regenerated in the middle of a fade take
        // its present range at once.
        RefreshPointLightRange();
    }

    /**
	 * Multiply all the light sources' falloff levels.
	 */
    private void RefreshPointLightRange()
    {
        // This goes over every light in the array, including disabled ones, so their range is
        // already right when they are enabled again.
        if (!usePointLights)
            return;

        for (int x = 0; x < pointLights.Length; ++x)
        {
            Light pointLight = pointLights[x];
            pointLight.range = pointLightRange * pointLightRangePercent;
        }
    }
}
