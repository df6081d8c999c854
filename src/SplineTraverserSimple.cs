/*
 * Moves along a closed loop through the RageSpline's existing control points, sampled once and
 * never extended or trimmed. Follower indices are found and cached as in the base scheme. Every
 * position is converted from the spline's local space to world space through rageSpline's
 * transform, so a RageSpline must be assigned.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SplineTraverserSimple : SplineTraverser
{
    [SerializeField] private BetweenFloat randomSplineStartPosition = new BetweenFloat();

    protected override void Awake()
    {
        base.Awake();
        // Starts at the fractional part of the random value times the sample count: 1.25 with 40
        // samples starts at 10. A negative value gives a negative index, which later lookups wrap.
        currentStartPosition = splinePath.PointCount * (randomSplineStartPosition.Random % 1);
    }

    protected override SplinePath CreateSplinePath()
    {
        return new SplinePath(spline, density, 0, 0, true);
    }

    public override Vector2 GetPosition(int followerIndex)
    {
        float splineIndex = GetSplineIndex(followerIndex);

        return GetSplinePositionBySplineIndex(splineIndex);
    }

    private float GetSplineIndex(int followerIndex)
    {
        float index;

        if (followerIndex <= 0)
        {
			return currentStartPosition;
        }

		if(followerSplineIndizes [followerIndex] != null)
		{
			return followerSplineIndizes[followerIndex].Value;
		}        

        index = splinePath.MoveSplineIndex(GetSplineIndex(followerIndex - 1), pointDistance, 1);

        followerSplineIndizes[followerIndex] = index;

        return index;

    }

    public Vector2[] GetUncachedPositions(int count)
    {
        var result = new Vector2[count];

        var splineIndex = currentStartPosition;
        result[0] = GetSplinePositionBySplineIndex(splineIndex);

        for (int i = 1; i < count; i++)
        {
            var nextSplineIndex = splinePath.MoveSplineIndex(splineIndex, pointDistance, 1);
            splineIndex = nextSplineIndex;
            result[i] = GetSplinePositionBySplineIndex(splineIndex);
        }

        return result;
    }

    private Vector2 GetSplinePositionBySplineIndex(float splineIndex)
    {
        return rageSpline.transform.TransformPoint(splinePath.GetSplinePositionBySplineIndex(splineIndex));
    }
}
