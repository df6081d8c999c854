/*
 * Drives an open path built from random control points inside FullAssignedArea and keeps extending
 * it ahead of the head and its followers. Each follower lies pointDistance further along than the
 * previous one, and its index is cached until the base class clears the cache. When an index
 * clamps at the last sample, RemoveAndAddPoints trims segments far behind the head and shifts the
 * head by the removed amount. It then appends random points, recomputes tangents and resamples,
 * after which the caller retries.
 */
using UnityEngine;

public class SplineTraverserRandom : SplineTraverser, IAreaEntity
{
    private static int PointBuffer = 4;

    public Rect FullAssignedArea { get; set; }

    [SerializeField]
    private float tightness = 0.25f;
    [SerializeField]
    private float randomPointMinDistance = 6f;
    [SerializeField]
    private float randomPointMaxDistance = 9f;
    [SerializeField]
    private float randomPointMaxAngleDelta = 90f;

    protected override SplinePath CreateSplinePath()
    {
        // Reset spline to prevent pegasus initial destroy message. Keeps spline and splinePath in sync.
        spline.points = new RageSplinePoint[0];
        // PointBuffer as pointDistanceToEnd leaves that many trailing segments unsampled, and
        // tightness also sets the inset AddRandomPoint uses.
        return new SplinePath(spline, density, PointBuffer, tightness, false);
	}

    public void Initialize(Rect area)
    {
        FullAssignedArea = area;

        RemoveAndAddPoints();
    }

    void Start()
    {
        RemoveAndAddPoints(); // Add all Points from beginning
    }

    public void RandomizePoints() // Reset the path
    {
        spline.points = new RageSplinePoint[0];

        RemoveAndAddPoints();
    }

    public override Vector2 GetPosition(int followerIndex)
    {
        if (splinePath.PointCount == 0)
            RemoveAndAddPoints();

        float splineIndex = GetSplineIndex(followerIndex);

        return splinePath.GetSplinePositionBySplineIndex(splineIndex);
    }

    private float GetSplineIndex(int followerIndex)
    {
        float splineIndex;

        if (followerIndex <= 0)
        {
			// The head's own index grows the path too once it is clamped at the end.
			if (currentStartPosition == splinePath.PointCount - 1)
				RemoveAndAddPoints();
			return currentStartPosition;
        }

		if(followerSplineIndizes [followerIndex] != null)
		{
			return followerSplineIndizes[followerIndex].Value;
		}
        
        splineIndex = splinePath.MoveSplineIndex(GetSplineIndex(followerIndex - 1), pointDistance, 1);

        // MoveSplineIndex reports an open end as exactly PointCount - 1, so equality detects it.
        // The retry recomputes the previous index because trimming may have moved the head.
        if (splineIndex == splinePath.PointCount - 1)
        {
            RemoveAndAddPoints(); // Make more points if we arrive at the end of the path and retry
            splineIndex = splinePath.MoveSplineIndex(GetSplineIndex(followerIndex - 1), pointDistance, 1);
        }

        followerSplineIndizes[followerIndex] = splineIndex;

        return splineIndex;
    }
    
    /// <summary>
    /// count must be at least 1, since slot 0 always receives the head position.
    /// </summary>
    public Vector2[] GetUncachedPositions(int count)
    {
        var result = new Vector2[count];

        var splineIndex = currentStartPosition;
        result[0] = splinePath.GetSplinePositionBySplineIndex(splineIndex);

        for (int i = 1; i < count; i++)
        {
            var nextSplineIndex = splinePath.MoveSplineIndex(splineIndex, pointDistance, 1);
            if (nextSplineIndex == splinePath.PointCount - 1)
            {
                // Removed points shift the head, and this index with it.
                var startPosition = currentStartPosition;
                RemoveAndAddPoints(); // Make more points if we arrive at the end of the path and retry
                splineIndex += currentStartPosition - startPosition;
                nextSplineIndex = splinePath.MoveSplineIndex(splineIndex, pointDistance, 1);
            }
            splineIndex = nextSplineIndex;
            result[i] = splinePath.GetSplinePositionBySplineIndex(splineIndex);
        }

        return result;
    }

    private void RemoveAndAddPoints()
    {
        // Keeps density * PointBuffer samples behind the head. With density 9 and a head at 50,
        // RemoveUnusedPoints(14) deletes one segment and returns 5, so the head becomes 41; a head
        // at 30 passes -6 and stays at 30.
        float newPos = splinePath.RemoveUnusedPoints(currentStartPosition - density * PointBuffer) + density * PointBuffer;

        if (currentStartPosition != newPos)
        {
            currentStartPosition = newPos;
            ResetFollowerCache();
        }

        // Adds addPointCount points at least once and repeats until PointBuffer control points
        // exist, which covers FindCPoints' three-point minimum.
        do
        {
            for (int i = 0; i < addPointCount; i++)
            {
                splinePath.AddRandomPoint(
                    randomPointMinDistance, randomPointMaxDistance,
                    randomPointMaxAngleDelta, FullAssignedArea);
            }
        } while (spline.points.Length < PointBuffer);

        splinePath.RefreshControlPoints();

        splinePath.RefreshPoints();

        if (rageSpline != null)
        {
            rageSpline.VertexDensity = density;
            rageSpline.RefreshMesh(true, true, false);
        }
    }
}
