/*
 * Animates one part of a ring built by a CreatorCircle. The part loops through waiting, extending
 * shiftingPart along local y, holding with a sound and particles, then retracting. Start-up delays
 * are staggered by part index, so the parts fire one after another around the ring. A coroutine
 * sets each phase on a shared countdown and polls it, while FixedUpdate advances the countdown and
 * eases the position. The creator must be a CreatorCircle, or the cast in Initialize throws.
 */
using System.Collections;
using UnityEngine;

public class SpecializedClockworkPart : CreatedPart
{
    [SerializeField]
    private Transform shiftingPart;

    [SerializeField]
    private float extendedLength = 2;

    [SerializeField]
    private float extendTime = 1;

    [SerializeField]
    private float waitingTimeAfterPreviousPart;

    [SerializeField]
    private float retractTime = 1;

    [SerializeField]
    private EaseType extendEase;

    [SerializeField]
    private float extendedWaitTime;

    [SerializeField]
    private EaseType retractEase;

    [SerializeField]
    private ParticleSystem particleSystemExtended;

    private Countdown countdown;
    private float normalWaitTime;
    private float waitTime;
    private float shiftFrom;
    private float shiftTo;
    private EaseType shiftEase;

    protected override void Awake()
    {
        base.Awake();
        countdown = new Countdown(0);
    }

    public override void Initialize(Creator creator, int partIndex)
    {
        base.Initialize(creator, partIndex);
        var circularCreator = (CreatorCircle)creator;

        // One part's full slot. For example, extend 1 + hold 0.5 + retract 1 + gap 0.5 = 3
        // seconds.
        var totalWaitBeforeTheFirstPart = extendTime + extendedWaitTime + retractTime + waitingTimeAfterPreviousPart;

        // Between its own cycles, a part waits through the other parts' slots plus a gap. For
        // example, 4 parts give 3 × 3 + 0.5 = 9.5, so each full cycle lasts 12 = 4 × 3.
        normalWaitTime = (circularCreator.Count - 1) * totalWaitBeforeTheFirstPart + waitingTimeAfterPreviousPart;
        // The first wait is offset by index. For example, part 2 waits 2 × 3 + 0.5 = 6.5 seconds.
        waitTime = partIndex * totalWaitBeforeTheFirstPart + Mathf.Max(0, waitingTimeAfterPreviousPart);
    }

    private void Start()
    {
        StartCoroutine(StateMachineUpdate());
    }

    protected virtual void OnPoolReactivate()
    {
        Start();
    }

    protected virtual void OnDisable()
    {
        StopAllCoroutines();
    }

    private void FixedUpdate()
    {
        if (countdown.TimeLeft > 0)
        {
            countdown.Update(DeltaTime);

            // During a Stay, from and to are both 0, so the position is left untouched.
            if (shiftFrom != shiftTo)
            {
                var position = shiftingPart.localPosition;
                position.y = countdown.PercentLerp(shiftFrom, shiftTo, shiftEase);
                shiftingPart.localPosition = position;
            }
        }
    }

    private IEnumerator StateMachineUpdate()
    {
        // Cycling waits until entityManager reports that entities are moving.
        while (!entityManager.EntitiesMoving)
        {
            yield return null;
        }

        while (true)
        {
            Stay(waitTime);
            // Only the first wait uses the staggered offset.
            waitTime = normalWaitTime;
            // Each phase polls once per frame, while FixedUpdate is what runs the countdown down.
            while (!countdown.ReachedZero) { yield return null; }

            MoveTowards(extendTime, extendedLength, extendEase);
            while (!countdown.ReachedZero) { yield return null; }

            if (SoundsEnabled)
            {
                sfxManager.PlayEnemyClockworkStab(transform.position.x);
            }

            UnityHelper.PlayParticleSystem(particleSystemExtended);

            Stay(extendedWaitTime);
            while (!countdown.ReachedZero) { yield return null; }

            MoveTowards(retractTime, 0, retractEase);
            while (!countdown.ReachedZero) { yield return null; }
        }
    }

    private void MoveTowards(float time, float to, EaseType ease)
    {
        countdown.Reset(time);
        // Starting from the current y lets retraction begin wherever the extension ended.
        shiftFrom = shiftingPart.localPosition.y;
        shiftTo = to;
        shiftEase = ease;
    }

    private void Stay(float time)
    {
        countdown.Reset(time);
        shiftFrom = 0;
        shiftTo = 0;
    }
}
