/*
 * Scales every shape under this object between zero and its authored scale with timed, eased
 * animations. Grow and Shrink set a from and a to percent and reset the countdown. While
 * SizeChanging, Update advances the countdown and passes the eased value to SetSize, which applies
 * scale, fading, ghostliness and optional destruction. LateUpdate then refreshes the shapes'
 * meshes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SupportShrinkingGrowing : BehaviourBase
{
    [SerializeField]
    float shrinkTime = 0.2f;

    [SerializeField]
    float growingTime = 0.2f;

    [SerializeField]
    EaseType shrinkEase;

    [SerializeField]
    EaseType growingEase;

    [SerializeField]
    bool fade = true;

    [SerializeField]
    float makeGhostlikeAtPercentSmallerThan = 0.1f;

    [SerializeField]
    bool destroyWhenShrinkingComplete;

    [SerializeField]
    float playParticleSystemDestroyedWhenSmallerThan = 0.2f;

    [SerializeField]
    ParticleSystem particleSystemDestroyed;

    AbstractShape[] shapes;
    Dictionary<AbstractShape, float> defaultScales;
    Countdown countdown;
    float fromSize, toSize;
    EaseType ease;
    bool meshDirty;
    bool destroyWhenZeroSize;
    float previousPercent = 1f;

    protected override void Awake()
    {
        base.Awake();
        shapes = GetComponentsInChildren<AbstractShape>();
        defaultScales = new Dictionary<AbstractShape, float>();
        foreach (var shape in shapes)
        {
            // Authored scales are kept so every size is a fraction of them rather than of the
            // current scale.
            defaultScales[shape] = shape.Scale;
        }
        countdown = new Countdown(0);
    }

    public void SetFullSize()
    {
        // A zero countdown makes SizeChanging false, so this also stops a running animation.
        countdown.Reset(0f);
        SetSize(1f);
    }

    public void SetZeroSize()
    {
        countdown.Reset(0f);
        SetSize(0f);
    }

    public void Grow()
    {
        // Starting from the last applied percent lets a grow that interrupts a shrink carry on
        // from the current size without a jump.
        fromSize = previousPercent;
        toSize = 1f;
        ease = growingEase;
        countdown.Reset(growingTime);
    }

    public void Shrink()
    {
        fromSize = previousPercent;
        toSize = 0f;
        ease = shrinkEase;
        countdown.Reset(shrinkTime);
        destroyWhenZeroSize = destroyWhenShrinkingComplete;
    }

    void Update()
    {
        if (SizeChanging)
        {
            countdown.Update(DeltaTime);
            float percent = Ease.ChangeFloat(ease, countdown.Percent);
            SetSize(Mathf.Lerp(fromSize, toSize, percent));
        }
    }

    void LateUpdate()
    {
        if (meshDirty)
        {
            meshDirty = false;
            foreach (var shape in shapes)
            {
                shape.Refresh();
            }
        }
    }

    void SetSize(float percent)
    {
        // previousPercent starts at 1, so SetFullSize on a fresh object changes nothing.
        if (previousPercent == percent)
        {
            return;
        }
        previousPercent = percent;

        ingameEntity.Ghostlike = percent < makeGhostlikeAtPercentSmallerThan;
        foreach (var shape in shapes)
        {
            shape.renderer.enabled = percent > 0;
            shape.Scale = defaultScales[shape] * percent;
            if (fade)
            {
                shape.RefreshColors(percent);
            }
        }
        meshDirty = true;

        if (destroyWhenZeroSize && percent <= playParticleSystemDestroyedWhenSmallerThan && particleSystemDestroyed != null)
        {
            // The particle system is unparented before it plays so destroying this object does not
            // take it along, and the field is cleared so it plays only once.
            particleSystemDestroyed.transform.parent = null;
            UnityHelper.PlayParticleSystem(particleSystemDestroyed);
            particleSystemDestroyed = null;
        }
        // Only Shrink arms destruction, and it fires at a size of exactly zero.
        if (destroyWhenZeroSize && percent == 0f)
        {
            Destroy(gameObject);
        }
    }

    public bool SizeChanging
    {
        get { return countdown.TimeLeft > 0f; }
    }
}
