/*
 * A pooled particle effect that pulls particles into one spline shape's outline. Initialize points
 * the first manipulator at the spline mesh, resets the transform and restarts the animation
 * coroutine. The coroutine waits two frames, then measures the spline's center, radius and length.
 * It tints the particle gradient with the outline color and emits particles scattered around the
 * center. It ramps the attraction strength over appearingTime and then, after a further wait of
 * repellingTime, follows the spline for repellingTime before returning to the pool. Update returns
 * the effect to the pool as soon as the spline is gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PlaygroundParticlesC = ParticlePlayground.PlaygroundParticlesC;

public class EntitySpawnerAppearingParticleSystem : MonoBehaviour
{
    [SerializeField]
    private float appearingTime = 2;
    [SerializeField]
    private float repellingTime = 1;
    [SerializeField]
    private float particlesOffsetZ = -4;
    /// <summary>
    /// Particles per unit of spline length; the value is chosen at random between the bounds.
    /// </summary>
    [SerializeField]
    private BetweenInt numberOfParticlesPerLength = new BetweenInt(10, 10);
    /// <summary>
    /// The scatter radius expressed as a fraction of the spline's radius.
    /// </summary>
    [SerializeField]
    private BetweenFloat sourceScatterPerRadiusMax = new BetweenFloat(1, 1);
    /// <summary>
    /// Sampled with the attraction countdown's percent to set the manipulator strength on each
    /// frame.
    /// </summary>
    [SerializeField]
    private AnimationCurve attractionStrength;

    private Transform manipulatorTransform;

    private RageSpline rageSpline;

    private PlaygroundParticlesC particles;
    private ParticlePlayground.ManipulatorObjectC meshTargetManipulator;
    /// <summary>
    /// The prefab's alpha keys are kept so that each reuse scales them from the originals rather
    /// than compounding earlier changes.
    /// </summary>
    private GradientAlphaKey[] originalAlphaKeys;
    private GradientAlphaKey[] alphaKeys;

    private void Awake()
    {
        particles = GetComponentInChildren<PlaygroundParticlesC>();
        meshTargetManipulator = particles.manipulators[0];
        manipulatorTransform = meshTargetManipulator.transform.transform;
        originalAlphaKeys = particles.lifetimeColor.alphaKeys;
        alphaKeys = new GradientAlphaKey[originalAlphaKeys.Length];
        // Particles appear only through the explicit Emit calls in the coroutine.
        particles.emit = false;
    }

    public void Initialize(AbstractShape shape, RageSpline rageSpline)
    {
        this.rageSpline = rageSpline;

        meshTargetManipulator.property.SetMeshTarget(rageSpline.gameObject);

        // initialize variables again after being removed from pool
        transform.parent = null; // ignore potential parent enemy which may have been destroyed
        // Position, rotation and scale are reset because a pooled instance can come back with a
        // transform left over from its last use.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        // Stops any animation left from a previous use, so a reused instance never runs two
        // animations.
        StopAllCoroutines();
        StartCoroutine(AnimateCoroutine());
    }

    private void Update()
    {
        // remove this if rageSpline was removed
        if(rageSpline == null)
        {
            Remove();
        }
    }

    private IEnumerator AnimateCoroutine()
    {
        yield return null;
        yield return null; // wait for spline initialization

        if (rageSpline == null)
        {
            Remove();
            yield break;
        }

        Color color = rageSpline.GetOutlineColor1();
        float transparentPercent = 1;

        // calculate spline properties
        float splineLength = rageSpline.GetLength();
        // The center is the average of the spline's world-space points, and its Z is replaced by
        // the particle offset.
        Vector3 center = new Vector3();
        int pointCount = rageSpline.GetPointCount();
        for (int i = 0; i < pointCount; i++)
        {
            center += rageSpline.GetPositionWorldSpace(i);
        }
        center /= pointCount;
        center.z = particlesOffsetZ;

        // The manipulator transform is parented to a spline below, so destroying that spline
        // destroys it too; in that case a new one is created.
        if (manipulatorTransform == null)
        {
            manipulatorTransform = new GameObject("Manipulator").transform;
            meshTargetManipulator.transform.SetFromTransform(manipulatorTransform);
        }

        manipulatorTransform.parent = rageSpline.transform;
        manipulatorTransform.position = center;

        // The radius is the largest 2D distance from the center. Points (0,0), (4,0) and (2,3)
        // give a center of (2,1), squared distances of 5, 5 and 4, and a radius of √5 ≈ 2.24.
        float biggestDistanceToCenterSq = 0;
        for (int i = 0; i < pointCount; i++)
        {
            float distanceToCenterSq = ((Vector2)(center - rageSpline.GetPositionWorldSpace(i))).sqrMagnitude;

            if (biggestDistanceToCenterSq < distanceToCenterSq)
            {
                biggestDistanceToCenterSq = distanceToCenterSq;
            }
        }
        
        float rageSplineRadius = Mathf.Sqrt(biggestDistanceToCenterSq);
        float scatterRadius = sourceScatterPerRadiusMax.Random * rageSplineRadius;

        // For example, 10 particles per length on a spline of length 2.45 gives 24.5, which rounds
        // up to 25.
        int totalParticleCount = Mathf.CeilToInt(numberOfParticlesPerLength.RandomInclusive * splineLength);
        
        GradientColorKey[] colorKeys = particles.lifetimeColor.colorKeys;
        // Every color key gets the outline color at its original time. The loop indexes alpha keys
        // by the color key count, so the gradient needs at least as many alpha keys as color keys.
        for (int i = 0; i < colorKeys.Length; i++)
        {
            colorKeys[i] = new GradientColorKey(color, colorKeys[i].time);
            GradientAlphaKey originalAlphaKey = originalAlphaKeys[i];
            alphaKeys[i] = new GradientAlphaKey(originalAlphaKey.alpha * transparentPercent, originalAlphaKey.time);
        }

        particles.lifetimeColor.SetKeys(colorKeys, alphaKeys);

        for (int i = 0; i < totalParticleCount; i++)
        {
            // Positions are spread uniformly inside a circle of scatterRadius around the center.
            Vector3 position = center + (Vector3)(UnityEngine.Random.insideUnitCircle * scatterRadius);
            particles.Emit(position);
        }

        meshTargetManipulator.enabled = true;

        Countdown countdown = new Countdown(appearingTime);
        while (!countdown.Update())
        {
            meshTargetManipulator.strength = attractionStrength.Evaluate(countdown.Percent);
            yield return null;
        }

        // repel particles at the end
        Transform targetTransform = rageSpline.transform;
        // The offset stores the spline's position now, so later the effect moves by however far
        // the spline has travelled since this point.
        Vector3 targetOffset = -targetTransform.position;
        yield return new WaitForSeconds(repellingTime);
        countdown.Reset(repellingTime);
        while (!countdown.Update())
        {
            if (targetTransform != null)
            {
                transform.position = targetTransform.position + targetOffset;
            }

            yield return null;
        }

        Remove();
    }

    /// <summary>
    /// Every call goes through here, so no coroutine keeps running on a pooled object.
    /// </summary>
    private void Remove()
    {
        StopAllCoroutines();

        PoolManager.Instance.AddToPool(this.gameObject);
    }
}
