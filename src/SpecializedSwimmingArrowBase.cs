/*
 * Drives an enemy whose two polygon wing points swing by a small angle while it prepares and
 * pushes, and gives subclasses shared movement, turning and timing. Each subclass runs a state
 * coroutine, started in Start, that resets the shared countdown and sets currentSpeed or
 * targetAngleDeg. FixedUpdate then advances the countdown, bends the wings according to the
 * subclass's state flags, and calls FixedUpdateBeforeMoving, Move and Rotate in that order.
 * LateUpdate rebuilds the polygon mesh at most once per frame.
 */
using System.Collections;
using UnityEngine;

public abstract class SpecializedSwimmingArrowBase : BehaviourBase
{
    [SerializeField]
    private int rightWingIndex = 1;

    [SerializeField]
    private int leftWingIndex = 3;

    [SerializeField]
    private ShapeRegularPolygon polygon;

    [SerializeField]
    private BetweenFloat extraStartWaitingTime;

    [SerializeField]
    private float wingAngleOffsetPreparing = 1.0f / 16.0f;

    [SerializeField]
    private float wingAngleOffsetPushing;

    [SerializeField]
    private float fullTurnTime = 4f;

    [SerializeField]
    private int sfxIndex = -1;

    private float rightWingAngle;
    private float leftWingAngle;
    protected Countdown countdown;
    protected float currentSpeed;

    private bool meshDirty;
    protected float? targetAngleDeg;
    protected float beginningWaitingTimeModifier;

    protected override void Awake()
    {
        base.Awake();
        // The unbent wing angles are cached so each fixed step offsets from them rather than from
        // the last bent value, which would let the offsets build up.
        rightWingAngle = polygon.Sequence[rightWingIndex].anglePercentFactor;
        leftWingAngle = polygon.Sequence[leftWingIndex].anglePercentFactor;
        countdown = new Countdown(0f);
    }

    protected virtual void Start()
    {
        // Subclasses add this once to their first preparing wait and then set it to zero.
        beginningWaitingTimeModifier = extraStartWaitingTime.Lerp(TimeShiftOffset);
        StartCoroutine(StateMachineUpdate());
    }

    protected virtual void OnPoolReactivate()
    {
        // Starts the state coroutine again, so a reused pooled object begins its cycle anew.
        Start();
    }

    protected virtual void OnDisable()
    {
        StopAllCoroutines();
    }

    private void FixedUpdate()
    {
        if (countdown.TimeLeft > 0f)
        {
            countdown.Update(DeltaTime);
        }

        float? offset = null;
        if (IsPreparingForPushing)
        {
            // While preparing, the bend grows with countdown.Percent up to
            // wingAngleOffsetPreparing; pushing then blends from there to wingAngleOffsetPushing,
            // so with 1/16 and 0 a PushingPercent of 0.5 gives 0.03125.
            offset = countdown.Percent * wingAngleOffsetPreparing;
        }
        else if (IsPushing)
        {
            offset = wingAngleOffsetPreparing + PushingPercent * (wingAngleOffsetPushing - wingAngleOffsetPreparing);
        }

        if (offset.HasValue)
        {
            var rightWingPointData = polygon.Sequence[rightWingIndex];
            var leftWingPointData = polygon.Sequence[leftWingIndex];
            // The right wing is reduced and the left increased so the two wings move as mirror
            // images.
            rightWingPointData.anglePercentFactor = rightWingAngle - offset.Value;
            leftWingPointData.anglePercentFactor = leftWingAngle + offset.Value;
            meshDirty = true;
        }

        FixedUpdateBeforeMoving();
        Move();
        Rotate();
    }

    protected virtual void Move()
    {
        if (currentSpeed > 0f)
        {
            ingameEntity.Move(transform.right * currentSpeed * DeltaTime);
        }
    }

    protected virtual void Rotate()
    {
        if (targetAngleDeg != null)
        {
            // Turns at 360 / fullTurnTime degrees per second, so 4 gives 90 degrees per second;
            // clearing targetAngleDeg on arrival is what lets a waiting subclass carry on.
            ingameEntity.RotateTowardsDeg(targetAngleDeg.Value, (360/fullTurnTime) * DeltaTime);
            if (ingameEntity.HasReachedAngleDeg(targetAngleDeg.Value))
            {
                targetAngleDeg = null;
            }
        }
    }

    protected virtual float PushingPercent
    {
        get { return countdown.Percent; }
    }

    private void LateUpdate()
    {
        if (meshDirty)
        {
            polygon.Refresh();
            meshDirty = false;
        }
    }

    protected abstract IEnumerator StateMachineUpdate();

    protected abstract bool IsPreparingForPushing { get; }
    protected abstract bool IsPushing { get; }

    protected virtual void FixedUpdateBeforeMoving()
    {
    }

    protected void PlayPushSound()
    {
        if (SoundsEnabled)
        {
            sfxManager.PlayEnemySwimmingArrowPush(sfxIndex, transform.position.x);
        }
    }
}
