/*
 * Moves the entity forward along its facing at a constant speed and turns it, at a capped rate,
 * toward a random target angle. New angles are tested with TestMove probes so the path ahead is
 * clear. A new angle is chosen when the probe ahead fails or when a random delay runs out. The
 * delay only counts down while the entity already faces the target angle.
 */
using UnityEngine;

public class MovementRandomInDirection : Movement
{
    [SerializeField]
    private float speed;

    [SerializeField]
    private float maxTurningAnglePerSecond;

    [SerializeField]
    private BetweenFloat changeDelay;

    [SerializeField]
    private float changeCheckDistanceTimeMultiplier = 2;

    [SerializeField]
    private float changeCheckDistanceDecay = 0.95f;

    [SerializeField]
    private int changeCheckDistanceMaxTries = 50;

    [SerializeField]
    private float checkCollisionTime = 0.5f;

    private float targetAngle;
    private Countdown changeCountdown;
    private bool started;

    protected override void Awake()
    {
        base.Awake();
        changeCountdown = new Countdown(() => changeDelay.Random);
        // This placeholder angle is replaced when Start picks the first direction.
        targetAngle = 180;
    }

    private void Start()
    {
        PickNewDirection();
        started = true;
    }

    private void OnEnable()
    {
        if (started)
        {
            PickNewDirection();
        }
    }

    private void FixedUpdate()
    {
        var update = true;

        // Once the entity is aligned, three things can happen: a blocked path forces a new angle
        // with a fresh delay, an expired delay picks a new angle, and otherwise no rotation is
        // needed.
        if (ingameEntity.HasReachedAngleDeg(targetAngle))
        {
            // The probe length is speed × checkCollisionTime. For example, 4 × 0.5 gives 2 units.
            if (!CheckDirection(targetAngle, speed * checkCollisionTime))
            {
                changeCountdown.Reset();
                PickNewDirection();
            }
            else if (changeCountdown.Update(DeltaTime))
            {
                PickNewDirection();
            }
            else
            {
                update = false;
            }
        }

        if (update)
        {
            ingameEntity.RotateTowardsDeg(targetAngle, maxTurningAnglePerSecond * DeltaTime);
        }

        var velocity = transform.right * speed;
        ingameEntity.Move(velocity * DeltaTime);
    }

    public override void PickNewDirection()
    {
        var tries = changeCheckDistanceMaxTries;
        // The probe distance scales with the remaining delay. For example, speed 4 with 3 seconds
        // left and a multiplier of 2 gives 24 units.
        var distance = speed * changeCountdown.TimeLeft * changeCheckDistanceTimeMultiplier;

        do
        {
            targetAngle = UnityEngine.Random.value * 360;

            // The first attempt uses the full distance and each retry shrinks it. With a decay of
            // 0.95: 24, 22.8, 21.66 and so on.
            if (tries < changeCheckDistanceMaxTries)
            {
                distance *= changeCheckDistanceDecay;
            }

            // With the default of 50 tries, the 51st angle drawn is kept without being checked.
            if (--tries < 0)
            {
                break;
            }
        } while (!CheckDirection(targetAngle, distance));
    }

    private bool CheckDirection(float angle, float distance)
    {
        // A candidate is accepted when TestMove returns true for this displacement, which ends the
        // loop in PickNewDirection.
        var relativeVelocity = UnityHelper.CreateVector2AngleDeg(angle) * distance;
        return ingameEntity.TestMove(relativeVelocity);
    }
}
