/*
 * Makes an enemy that keeps turning toward a locked target and swims at it in bursts. On every
 * fixed step FixedUpdateBeforeMoving sets targetAngleDeg to the target's bearing, so the base
 * Rotate does the steering. The coroutine cycles through preparing, a short full-speed push and a
 * swim whose speed fades to zero, then relocks the target.
 */
using System.Collections;
using UnityEngine;

public class SpecializedSwimmingArrowHoming : SpecializedSwimmingArrowBase
{
    private enum State
    {
        PreparingForPushing,
        Pushing,
        Swimming
    }

    [SerializeField]
    protected float speed = 5f;

    [SerializeField]
    protected float preparingTime = 2f;

    [SerializeField]
    protected float pushingTime = 0.1f;

    [SerializeField]
    protected float swimmingTime = 4f;

    [SerializeField]
    private BetweenFloat timeSeparationOffset;

    [SerializeField]
    private float maxPushingAngleDifference = float.PositiveInfinity;

    private State currentState;

    [SerializeField]
	private SupportTarget target;

    protected override void FixedUpdateBeforeMoving()
    {
        base.FixedUpdateBeforeMoving();
        targetAngleDeg = AngleToTarget;
    }

    protected override IEnumerator StateMachineUpdate()
    {
        target.SwitchAndLockTarget();
        ingameEntity.RotationDeg = AngleToTarget;
        while (true)
        {
            // The random offset is taken from preparing and added to swimming, so the cycle length
            // is unchanged: with 2, 4 and 0.3, waits of 1.7 and 4.3 still total 6.
            float currentTimeSeparationOffset = timeSeparationOffset.Random;
            currentState = State.PreparingForPushing;
            countdown.Reset(preparingTime + beginningWaitingTimeModifier - currentTimeSeparationOffset);
            beginningWaitingTimeModifier = 0f;
            while (!entityManager.EntitiesMoving)
            {
                yield return null;
            }
            // The push also waits until the heading is within maxPushingAngleDifference of the
            // target, when that limit is finite.
            while (!countdown.ReachedZero || AngleDifferenceToTargetTooBig)
            {
                yield return null;
            }

            currentState = State.Pushing;
            countdown.Reset(pushingTime);
            currentSpeed = speed;

            PlayPushSound();

            while (!countdown.ReachedZero)
            {
                yield return null;
            }

            currentState = State.Swimming;
            countdown.Reset(swimmingTime + currentTimeSeparationOffset);
            yield return null;
            while (!countdown.ReachedZero)
            {
                // Speed falls linearly with countdown.Percent, giving half speed at a Percent of
                // 0.5, and is set to zero afterward so Move stops.
                currentSpeed = speed * (1f - countdown.Percent);
                yield return null;
            }
            currentSpeed = 0f;

            target.SwitchAndLockTarget();
        }
    }

    protected bool AngleDifferenceToTargetTooBig
    {
        get
        {
            // An infinite limit turns the check off and skips computing the angle.
            if (float.IsInfinity(maxPushingAngleDifference))
            {
                return false;
            }
            return AngleDifferenceToTarget > maxPushingAngleDifference;
        }
    }

    protected float AngleDifferenceToTarget
    {
        get
        {
            return Mathf.Abs(Mathf.DeltaAngle(AngleToTarget, transform.eulerAngles.z));
        }
    }

    protected float AngleToTarget
    {
        get
        {
            Vector2 directionVector = target.Target - (Vector2)transform.position;
            return UnityHelper.GetAngleDeg(directionVector);
        }
    }

    protected override bool IsPreparingForPushing
    {
        get { return currentState == State.PreparingForPushing; }
    }

    protected override bool IsPushing
    {
        get { return currentState == State.Pushing; }
    }
}
