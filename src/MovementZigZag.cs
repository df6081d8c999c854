/*
 * Alternates between waiting and dashing. When a wait ends, it builds a zigzag spline from the
 * current position in a random direction whose end point stays inside the usable area. The entity
 * then moves along that spline over timeZoom seconds with easing, playing a sound each time it
 * passes a point. Disabling the component drops it back into a fresh wait.
 */
using UnityEngine;

public class MovementZigZag : BehaviourBase
{
    [SerializeField]
    private float timeZoom = 1;

    [SerializeField]
    private BetweenFloat extraStartWaitingTime;

    [SerializeField]
    private EaseType zoomEase;

    [SerializeField]
    private int targetPointCount = 6;

    [SerializeField]
    private float directDistanceToTravel = 4;

    [SerializeField]
    private float orthogonalDistance = 1;

    [SerializeField]
    private float curveControlHandleDistancePercent;

    [SerializeField]
    private float delayBetweenJumps = 1;

    [SerializeField]
    private int newTargetTriesUntilAborting = 50;

    [SerializeField]
    private int sfxIndex = -1;

    /// <summary>
    /// Arrays sized for targetPointCount points, with two handle slots per point.
    /// </summary>
    private RageCurve targetCurve;
    private float endPointT;
    private Countdown zoomCountdown;
    private Countdown waitCountdown;
    private bool zooming;

    protected override void Awake()
    {
        base.Awake();
        zoomCountdown = new Countdown(timeZoom);
        waitCountdown = new Countdown(delayBetweenJumps);
        targetCurve = new RageCurve(
            new Vector3[targetPointCount],
            new Vector3[targetPointCount * 2],
            new bool[targetPointCount],
            new float[targetPointCount]);

        // Full progress is scaled to the last point's parameter. For example, with 6 points the
        // dash stops at t = 5/6.
        endPointT = (float)(targetPointCount - 1) / targetPointCount;
        zooming = false;
    }

    private void Start()
    {
        // Only the first wait is lengthened, by an amount picked from extraStartWaitingTime by
        // TimeShiftOffset.
        waitCountdown.TimeLeft = delayBetweenJumps + extraStartWaitingTime.Lerp(TimeShiftOffset);
    }

    protected virtual void OnDisable()
    {
        zooming = false;
        waitCountdown.Reset();
    }

    private void FixedUpdate()
    {
        if (zooming)
        {
            // Eased progress is read before the countdown advances, so the position for this step
            // uses the earlier value.
            var zoomPercent = Ease.ChangeFloat(zoomEase, zoomCountdown.Percent, 0, 1, 1);

            if (zoomCountdown.Update(DeltaTime))
            {
                waitCountdown.Reset();
                zooming = false;
                // Forcing 1 on the final step lands the entity exactly on the last point.
                zoomPercent = 1;
            }

            ingameEntity.MoveTo(targetCurve.GetPoint(zoomPercent * endPointT));

            // This index comes from progress before the update and the next from progress after
            // it. When they differ, a point was passed. For example, with 6 points, going from
            // 0.38 to 0.42 gives ceil(1.9)=2 and ceil(2.1)=3, so a sound plays.
            var prevPointIndex = Mathf.CeilToInt(zoomPercent * (targetPointCount - 1));
            var nextPointIndex = Mathf.CeilToInt((Ease.ChangeFloat(zoomEase, zoomCountdown.Percent, 0, 1, 1)) * (targetPointCount - 1));

            if (prevPointIndex != nextPointIndex && SoundsEnabled)
            {
                sfxManager.PlayEnemyMovementZigZagMove(sfxIndex, transform.position.x);
            }
        }
        else if (waitCountdown.Update(DeltaTime))
        {
            ChooseTargets();
            zoomCountdown.Reset();
            zooming = true;
        }
    }

    private float ChooseTargets()
    {
        var tries = 0;
        var area = ingameEntity.UseableArea;
        // The area shrinks by orthogonalDistance on every side so the sideways offsets still fit
        // inside it.
        area.x += orthogonalDistance;
        area.y += orthogonalDistance;
        area.width -= orthogonalDistance * 2;
        area.height -= orthogonalDistance * 2;

        Vector2 direction;

        do
        {
            direction = MathUtil.RandomOnUnitCircle;
            tries++;

            // After newTargetTriesUntilAborting failures, the last direction drawn is used even if
            // its end point falls outside the area.
            if (tries > newTargetTriesUntilAborting)
            {
                break;
            }
        }
        while (!area.Contains(transform.position + (Vector3)direction * directDistanceToTravel));

        var orthogonalDirection = new Vector2(-direction.y, direction.x);

        if (UnityEngine.Random.value < 0.5f)
        {
            orthogonalDirection *= -1;
        }

        // The spacing along the main direction, for example 4 / (6 − 1) = 0.8 units per point.
        var totalDistanceBetweenPoints = directDistanceToTravel / (targetPointCount - 1);
        var handle = direction * (curveControlHandleDistancePercent * totalDistanceBetweenPoints);
        // Point 0 is the current position. Every point shares the same handle, laid along the main
        // direction.
        SetTargetCurvePoint(0, Vector2.zero, handle);

        for (var i = 1; i < targetPointCount; i++)
        {
            // Each point steps forward from the previous one and shifts sideways, with the sign
            // flipping each time. The sideways position therefore alternates between one offset
            // and the centre line (+1, 0, +1, 0, +1 with orthogonalDistance 1).
            SetTargetCurvePoint(i, direction * totalDistanceBetweenPoints + orthogonalDirection * orthogonalDistance, handle);
            orthogonalDirection *= -1;
        }

        return UnityHelper.GetAngleDeg(direction);
    }

    private void SetTargetCurvePoint(int pointIndex, Vector2 deltaFromPreviousPoint, Vector2 controlHandle)
    {
        // Later points build on the point before them, so points must be set in ascending order.
        var fromPoint = (pointIndex == 0) ? transform.position : targetCurve.points[pointIndex - 1].point;
        var splinePoint = targetCurve.points[pointIndex];
        splinePoint.point = fromPoint + (Vector3)deltaFromPreviousPoint;
        splinePoint.inCtrl = -controlHandle;
        splinePoint.outCtrl = controlHandle;
    }
}
