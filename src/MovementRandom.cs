/*
 * Moves the entity at a constant speed in a random unit direction. It picks a new direction after
 * a random delay, and at once when it hits a solid. When interpolationTime is positive, the
 * movement blends from the old direction to the new one instead of switching abruptly.
 */
using UnityEngine;

public class MovementRandom : Movement
{
    [SerializeField]
    private float speed = 4;

    [SerializeField]
    private BetweenFloat changeDelay = new BetweenFloat(2, 5);

    private float interpolationTime;
    private EaseType interpolationEase = EaseType.EaseOutCubic;

    private Vector2 direction;
    private Countdown changeCountdown;
    private float distanceFromBorder;
    private Countdown interpolationCountdown;
    private Vector2 interpolationFrom;
    private Vector2 interpolationTo;
    private bool started;

    protected override void Awake()
    {
        base.Awake();
        // The countdown takes a factory, so each reset draws a fresh delay from changeDelay (for
        // example, between 2 and 5 seconds).
        changeCountdown = new Countdown(() => changeDelay.Random);
        interpolationCountdown = new Countdown(interpolationTime);
        // Starting at zero means no blending happens until a direction change resets the
        // countdown.
        interpolationCountdown.TimeLeft = 0;
    }

    private void Start()
    {
        PickNewDirection();
        started = true;
    }

    private void OnEnable()
    {
        // On the first enable, Start has not run yet and picks the direction itself, so this
        // avoids picking twice.
        if (started)
        {
            PickNewDirection();
        }

        // The handler is only attached while the component is enabled, so a disabled component
        // ignores collisions.
        ingameEntity.EventCollidedWithSolid += EventCollidedWithSolid;
        changeCountdown.Reset();
    }

    private void OnDisable()
    {
        ingameEntity.EventCollidedWithSolid -= EventCollidedWithSolid;
    }

    private void FixedUpdate()
    {
        var moveDirection = direction;

        if (IsInterpolating)
        {
            interpolationCountdown.Update();
            // The movement direction goes from the previous direction to the current one as the
            // countdown percent advances.
            moveDirection = interpolationCountdown.PercentLerp(interpolationFrom, direction, interpolationEase);
        }

        if (changeCountdown.Update(DeltaTime))
        {
            PickNewDirection();
        }

        ingameEntity.Move(moveDirection * speed * DeltaTime);
    }

    public override void PickNewDirection()
    {
        // Blending starts only after Start and only when interpolationTime is positive. Otherwise
        // the direction switches instantly.
        if (interpolationTime > 0 && started)
        {
            interpolationFrom = direction;
            interpolationCountdown.Reset();
        }

        direction = MathUtil.RandomOnUnitCircle;
    }

    private void EventCollidedWithSolid()
    {
        // Zeroing the direction first means any blend starts from standstill rather than from the
        // direction that led into the solid.
        direction.Set(0, 0);
        PickNewDirection();
        // The new direction gets a full random delay before the next change.
        changeCountdown.Reset();
    }

    private bool IsInterpolating
    {
        get
        {
            return interpolationCountdown.TimeLeft > 0;
        }
    }
}
