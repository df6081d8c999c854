/*
 * Produces a point that orbits another target. The angle starts from this object's own bearing
 * from that target, set on first use, and advances on every fixed step. The radius is distance
 * plus a multiple of the target player's ActualShipDistance, never below minDistance. Locking
 * calls pass straight through to the inner target.
 */
using UnityEngine;

public class SupportTargetCircleAround : SupportTarget
{
    [SerializeField]
	private SupportTarget targetToCircleAround;

    [SerializeField]
    private bool randomDirection = true;

    [SerializeField]
    private float distance = 2f;

    [SerializeField]
    private float distanceCatcherShipMultiplicator;

    [SerializeField]
    private float minDistance;

    [SerializeField]
    private float revolutionsPerSeconds = 0.2f;

    private float angle;
    private bool startAngleSet;

    protected override void Awake()
    {
        base.Awake();
        startAngleSet = false;
        if (randomDirection)
        {
            // Flips the orbit direction at random for each instance.
            revolutionsPerSeconds *= MathUtil.RandomSign;
        }
    }

    void OnDisable()
    {
        // Clearing the flag makes the next use recompute the start angle from the current
        // position.
        startAngleSet = false;
    }

    void FixedUpdate()
    {
        Initialize();
        // At 0.2 revolutions per second the angle advances 72 degrees per second.
        angle += revolutionsPerSeconds * 360f * Time.deltaTime;
    }

    public override void LockTarget(bool refreshBeforeLocking)
    {
        targetToCircleAround.LockTarget(refreshBeforeLocking);
    }

    public override void DoneWithTarget()
    {
        targetToCircleAround.DoneWithTarget();
    }

    public override Vector2 Target
    {
        get
        {
            Vector2 target = targetToCircleAround.Target;
            Initialize();
            float usedDistance = distance;
            if (distanceCatcherShipMultiplicator != 0f)
            {
                Player playerToCircleAround = targetToCircleAround.TargetPlayer;
                if (playerToCircleAround != null)
                {
                    usedDistance += distanceCatcherShipMultiplicator * playerToCircleAround.ActualShipDistance;
                }
            }
            // With distance 2, a multiplier of 0.5 and a ship distance of 4, the radius is 4; a
            // minDistance of 5 would raise it to 5.
            return target + UnityHelper.CreateVector2AngleDeg(angle) * Mathf.Max(usedDistance, minDistance);
        }
    }

    public override Player TargetPlayer
    {
        get { return targetToCircleAround.TargetPlayer; }
    }

    public override Transform TargetTransform
    {
        get { return null; }
    }

    void Initialize()
    {
        if (startAngleSet)
        {
            return;
        }
        var directionVector = (Vector2)transform.position - targetToCircleAround.Target;
        angle = UnityHelper.GetAngleDeg(directionVector);
        startAngleSet = true;
    }
}
