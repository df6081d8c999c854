/*
 * Keeps a projectile on a circle around a sun and pushes it outward in stages, one per data entry,
 * each eased over that entry's time. Initialize sets the sun and starts the first stage. Each
 * later stage starts only when NextStep is called again, because Update just finishes a stage and
 * advances the index. Ready turns on homing rotation and adds a random jitter to the position.
 * Once the stages run out, control passes to MovementHomingAngle. If the sun disappears, the
 * projectile keeps turning with its orbit angle while it accelerates away.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MovementHomingAngle))]
public class MovementProjectileSun : Movement
{
    /// <summary>
    /// One stage: the radius to reach, how long to take and the ease used on the way.
    /// </summary>
    [Serializable]
    private class MovementData
    {
        public EaseType ease;
        public float distance;
        public float time;
    }

    [SerializeField]
    private MovementData[] data = new MovementData[0];

    [SerializeField]
    private float sunDestroyedAcceleration = 10;

    [SerializeField]
    private float shakeRadius = 0.3f;

    [SerializeField]
    private float rotationSpeedRad = 0.2f;

    /// <summary>
    /// Current radius from the sun. LateUpdate uses it to place the projectile.
    /// </summary>
    private float distance;
    /// <summary>
    /// Orbit angle in degrees, advanced every frame.
    /// </summary>
    private float angle;
    private MovementHomingAngle movementHomingAngle;
    private SpecializedSun sun;
    private AbstractShape shape;
    private int dataIndex;
    private Countdown countdown;
    /// <summary>
    /// Radius when the current stage began, used as the start point of the interpolation.
    /// </summary>
    private float distanceFrom;
    private float distanceTo;
    private float sunDestroyedSpeed;
    private bool shaking;

    protected override void Awake()
    {
        base.Awake();
        movementHomingAngle = GetComponent<MovementHomingAngle>();

        shape = GetComponentInChildren<AbstractShape>();

        sunDestroyedSpeed = 0;
        dataIndex = 0;
        // A zero countdown keeps Update idle until NextStep resets it.
        countdown = new Countdown(0);
    }

    public void Initialize(SpecializedSun sun, float startAngle)
    {
        angle = startAngle;
        distance = 0;
        // Colours start at 0 and fade to 1 during the first stage only (see Update).
        shape.RefreshColors(0);
        ingameEntity.RotationDeg = angle;

        this.sun = sun;

        NextStep();
    }

    public void Update()
    {
        // Before Initialize, or once the sun has been destroyed (Unity null), stage progress
        // stops.
        if (sun == null)
        {
            return;
        }

        if (countdown.TimeLeft > 0)
        {
            var data = this.data[dataIndex];

            // On completion the radius snaps to the exact target and the index advances. Update
            // then idles until NextStep is called for the next stage.
            if (countdown.Update(DeltaTime))
            {
                distance = data.distance;
                shape.RefreshColors(1);
                dataIndex++;
            }
            else
            {
                distance = countdown.PercentLerp(distanceFrom, data.distance, data.ease);

                if (dataIndex == 0)
                {
                    shape.RefreshColors(countdown.Percent);
                }
            }
        }
    }

    public void LateUpdate()
    {
        // The speed is in radians per second; the angle is kept in degrees.
        angle += rotationSpeedRad * Mathf.Rad2Deg * Time.deltaTime;
        var direction = UnityHelper.CreateVector2AngleDeg(angle);

        // With the sun gone, the speed grows by sunDestroyedAcceleration each second. The
        // projectile moves along the still-rotating orbit direction, so its path curves.
        if (sun == null)
        {
            sunDestroyedSpeed += sunDestroyedAcceleration * Time.deltaTime;
            ingameEntity.Move(direction * sunDestroyedSpeed * Time.deltaTime);
        }
        else
        {
            // The position is rebuilt from the sun's current position every frame, so the orbit
            // follows a moving sun.
            var position = (Vector2)sun.transform.position + direction * distance;

            if (shaking)
            {
                position += shakeRadius * UnityEngine.Random.insideUnitCircle;
            }

            ingameEntity.MoveTo(position);
        }
    }

    public void NextStep()
    {
        // After the last stage, homing movement is enabled and only this component is destroyed;
        // the GameObject stays.
        if (dataIndex >= data.Length)
        {
            movementHomingAngle.Move = true;
            movementHomingAngle.ImmediateTurn = false;
            Destroy(this);
        }
        else
        {
            // Each stage interpolates from wherever the previous one left the radius.
            distanceFrom = distance;
            countdown.Reset(data[dataIndex].time);
        }
    }

    public void Ready()
    {
        // From here on, LateUpdate offsets the position by up to shakeRadius in a random direction
        // every frame.
        movementHomingAngle.Turn = true;
        shaking = true;
    }

    public override void PickNewDirection()
    {
    }
}
