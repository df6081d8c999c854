/*
 * Each LateUpdate, redraws a two-point polygon from this object to the target's current point,
 * fading its colors in over appearingTime. When extraDistanceEnemy is set, the line stops short of
 * this object by that amount and is hidden whenever the target is within that distance.
 */
using System.Linq;
using UnityEngine;

public class VisualDrawLineToTarget : BehaviourBase
{
    [SerializeField]
    private ShapePolygon line;
    [SerializeField]
    private SupportTarget target;

    [SerializeField]
    private float extraDistanceEnemy;

    [SerializeField]
    private float appearingTime = 1;
    private Countdown appearingCountdown;

    public VisualDrawLineToTarget()
    {

    }

    private void Start()
    {
        appearingCountdown = new Countdown(appearingTime);

        // With no appearing time, the line starts at its normal colors instead of 0.
        if (appearingTime > 0)
        {
            line.RefreshColors(0);
        }
    }

    private void LateUpdate()
    {
        if(appearingCountdown.TimeLeft > 0)
        {
            appearingCountdown.Update(DeltaTime);
            line.RefreshColors(appearingCountdown.Percent);
        }

        Vector2 point1 = transform.position;
        Vector2 point2 = target.Target;

        if(extraDistanceEnemy != 0)
        {
            Vector2 distance = point2 - point1;
            if(distance.magnitude <= extraDistanceEnemy)
            {
                line.gameObject.SetActive(false);
                return;
            }
            else
            {
                line.gameObject.SetActive(true);
                // For a distance of 5 and an extra distance of 2, point1 ends 3 units from the
                // target, which leaves a gap of 2 at this end.
                point1 = point2 - distance.normalized * Mathf.Max(0, distance.magnitude - extraDistanceEnemy);
            }
        }

        line.Point[0] = point1;
        line.Point[1] = point2;
        line.Refresh();
    }
}
