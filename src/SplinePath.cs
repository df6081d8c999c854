/*
 * Samples a RageCurve into a list of points, density samples per segment, and addresses them with
 * fractional spline indices. The integer part of an index picks a sample and the fraction
 * interpolates toward the next one. MoveSplineIndex moves an index by a straight-line distance,
 * inside the current segment when it fits and otherwise by cutting later segments with a circle
 * around the start. Growing paths use AddRandomPoint to append control points,
 * RefreshControlPoints to derive tangents through FindCPoints and resample, and RemoveUnusedPoints
 * to drop leading control points together with their samples so indices stay aligned. After the
 * curve changes, RefreshPoints has to run before indices match it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Random = UnityEngine.Random;

public class SplinePath
{
    /// <summary>
    /// Retry limits for AddRandomPoint: candidate draws, placement attempts per candidate, how many
    /// follow-up points a candidate must admit, and tries per follow-up point.
    /// </summary>
    private const int RandomPointTriesOuterLoop = 50;
    private const int RandomPointTriesInnerLoop = 30;
    private const int RandomPointNumberOfFollowUpPoints = 5;
    private const int RandomPointNumberOfFollowUpPointsTriesPerPoint = 10;

    private RageCurve spline;
    private int density;
    /// <summary>
    /// Trailing segments left unsampled, so the sampled range stops that many segments before the
    /// curve's end.
    /// </summary>
    private int pointDistanceToEnd;
    private float tightness;
    private bool loop;
    private List<Vector2> splinePoints;

    public SplinePath(RageCurve spline, int density, int pointDistanceToEnd, float tightness, bool loop)
    {
        this.spline = spline;
        this.density = density;
        this.pointDistanceToEnd = pointDistanceToEnd;
        this.tightness = tightness;
        this.loop = loop;

        splinePoints = new List<Vector2>();
        UpdateSplinePoints();
    }

    private void UpdateSplinePoints()
    {
        splinePoints = new List<Vector2>();
        RefreshPoints();
    }

    /// <summary>
    /// Samples at parameters i / (segments * density). An open curve with 6 points, density 9 and
    /// pointDistanceToEnd 4 gets (6 - 1 - 4) * 9 = 9 samples at 0 .. 8/54, and a loop samples one
    /// more segment. A zero or negative count leaves the list empty.
    /// </summary>
    public void RefreshPoints()
    {
        splinePoints.Clear();

        int segments = spline.points.Length;
        float deltaTime = 1.0f / (segments * density);
        int count;
        if (loop)
            count = (segments - pointDistanceToEnd) * density;
        else
            count = (segments - 1 - pointDistanceToEnd) * density;

        for (int i = 0; i < count; i++)
        {
            Vector3 point = spline.GetPoint(deltaTime * i);
            splinePoints.Add(point);
        }
    }

    /// <summary>
    /// Negative indices wrap by whole list lengths. A fraction lerps toward the next sample, which
    /// wraps to 0 after the last one, so 3.25 lies a quarter of the way from sample 3 to sample 4.
    /// </summary>
    public Vector2 GetSplinePositionBySplineIndex(float splineIndex)
    {
        while (splineIndex < 0)
            splineIndex += splinePoints.Count;

        int index = (int)splineIndex;

        Vector2 objectPosition = GetSplinePoint(index);
        if (index == splineIndex)
            return objectPosition;

        Vector2 next = GetSplinePoint(index + 1);

        float t = splineIndex - index;
        return Vector2.Lerp(objectPosition, next, t);
    }

    public Vector2 GetSplinePoint(int index)
    {
        return splinePoints[index % splinePoints.Count];
    }

    /// <summary>
    /// Measures distance as a chord from the start position rather than along the curve, in the
    /// direction of moveDirection's sign. Open paths clamp and return exactly 0 or Count - 1, and
    /// SplineTraverserRandom compares against that value to detect the end.
    /// </summary>
    public float MoveSplineIndex(float splineIndex, float distance, int moveDirection)
    {
        if (distance <= 0)
            return splineIndex; // prevent calculation

        if (loop)
        {
            splineIndex = Loop(splineIndex);
        }
        else
        {
            if (splineIndex >= splinePoints.Count - 1 && moveDirection > 0)
                return splinePoints.Count - 1;
            if (splineIndex <= 0 && moveDirection < 0)
                return 0;
        }

        var startPosition = GetSplinePositionBySplineIndex(splineIndex);

        int lastIndex = (int)splineIndex;

        Vector2 last = splinePoints[lastIndex];
        Vector2 next = splinePoints[Loop(lastIndex + 1)];

        // The fast path scales by this full segment length: a start of 3.25 on a segment of length
        // 2, moved 0.5 forward, gives 3.25 + 0.25 = 3.5.
        float distanceBetween = Vector2.Distance(last, next);

        // If the point we want is in the same line, skip to the exact point *calculation edit
        if ((moveDirection > 0 && distance <= Vector2.Distance(startPosition, next))
            || (moveDirection < 0 && distance <= Vector2.Distance(startPosition, last)))
            return splineIndex + (distance / distanceBetween) * moveDirection;

        // Walks segment by segment until the circle cuts one; an open path stops at its ends,
        // while a loop whose segments the circle never cuts leaves the index unchanged once it is
        // back at the start segment.
        int startIndex = lastIndex;
        while (true)
        {
            lastIndex += moveDirection;

            if (loop)
                lastIndex = Loop(lastIndex);
            else
            {
                if (lastIndex >= splinePoints.Count - 1 && moveDirection > 0)
                    return splinePoints.Count - 1;
                if (lastIndex < 0 && moveDirection < 0)
                    return 0;
            }

            last = splinePoints[lastIndex];
            next = splinePoints[Loop(lastIndex + 1)];

            // The circle stays centred on the original start, so any cut on a later segment lies
            // exactly distance away in a straight line.
            List<Vector2> found = MathUtil.CircleIntersections(startPosition, distance, last, next, true);

            if (found != null)
            {
                Vector2 exactPosition;

                // After the swap, last is the end the walk enters from and next is the end it
                // heads toward, in both directions.
                if (moveDirection < 0)
                    GeneralHelper.Swap<Vector2>(ref last, ref next);

                if (found.Count == 1) //Either one accurate point, or an perfect circle wrap
                    exactPosition = found[0];
                else
                {
                    //Find out which of those points is the correct one (behind us)
                    float d1 = Vector2.Distance(next, found[0]);
                    float d2 = Vector2.Distance(next, found[1]);
                    // With two cuts, the one nearer next lies farther along the walk.
                    exactPosition = d1 <= d2 ? found[0] : found[1];
                }

                float distLineTotal = Vector2.Distance(last, next);
                float distLineCut = Vector2.Distance(last, exactPosition);

                // Fraction measured from the entry end: going forward, lastIndex 5 with a cut 0.5
                // into a segment of length 2 returns 5.25; going backward, the same cut measured
                // from sample 6 returns 5.75.
                float relationCut = distLineCut / distLineTotal;

                if (moveDirection > 0)
                    return lastIndex + relationCut; 
                else
                    return Loop(lastIndex + 1 - relationCut);
            }

            if (lastIndex == startIndex)
                return splineIndex;
        }
    }

    /// <summary>
    /// Wraps into [0, Count) by whole lengths: with 50 samples, -1 gives 49, and the float overload
    /// keeps fractions, so -1.5 gives 48.5.
    /// </summary>
    private int Loop(int splineIndex)
    {
        while (splineIndex >= splinePoints.Count)
            splineIndex -= splinePoints.Count;

        while (splineIndex < 0)
            splineIndex += splinePoints.Count;
        return splineIndex;
    }

    private float Loop(float splineIndex)
    {
        while (splineIndex >= splinePoints.Count)
            splineIndex -= splinePoints.Count;

        while (splineIndex < 0)
            splineIndex += splinePoints.Count;
        return splineIndex;
    }

    /// <summary>
    /// Each pass deletes control point 0 and its density samples and subtracts density, so the
    /// returned value still addresses the same place. With density 9, 30 becomes 21, then 12, then
    /// 3 after three deletions, while 9 or less comes back unchanged. Each removal needs at least
    /// density samples left in the list.
    /// </summary>
    public float RemoveUnusedPoints(float minimalNeededPosition)
    {
        if (minimalNeededPosition <= density)
            return minimalNeededPosition;/*We have no points to delete*/

        while (minimalNeededPosition > density)
        {
            minimalNeededPosition -= density;
            //From here we are always using the point at index 0
            spline.DelPoint(0);
            splinePoints.RemoveRange(0, density);
        }

        return minimalNeededPosition;
    }

    public int PointCount { get { return splinePoints.Count; } }
    
    /// <summary>
    /// Mirrored tangents, inCtrl = -c and outCtrl = c, keep each point's in and out directions
    /// opposite. The first and last points get zero vectors because FindCPoints never sets them.
    /// </summary>
    public void RefreshControlPoints()
    {
        var cPoints = FindCPoints(spline.points.Select(rageSplinePoint => (Vector2)rageSplinePoint.point).ToArray());

        for (int i = 0; i < spline.points.Length; i++)
        {
            var end = spline.points[i];
            end.inCtrl = -cPoints[i];
            end.outCtrl = cPoints[i];
        }

        RefreshPoints();
    }

    /// <summary>
    /// Solves c[i-1] + 4c[i] + c[i+1] = p[i+1] - p[i-1] for the interior points, with c fixed at
    /// zero at both ends, by a forward sweep and then back substitution. Needs at least three
    /// points.
    /// </summary>
    public Vector2[] FindCPoints(Vector2[] p)
    {
        int controlPointsLength = p.Length;
        Vector2[] controlPoints = new Vector2[controlPointsLength];  //Bezier control points (Start and end)
        for (int pointIndex = 0; pointIndex < controlPoints.Length; pointIndex++)
            controlPoints[pointIndex] = new Vector2();

        float[] valueA = new float[controlPointsLength];  //Equation parameter
        float[] valueB = new float[controlPointsLength];  //Equation parameter
        float[] valueC = new float[controlPointsLength];  //Equation parameter

        // A plain system would seed -1/4 here, so tightness 0.25 matches it. With the three points
        // (0,0), (4,0), (8,4) the forward loop is skipped and back substitution gives c[1] = (8/4,
        // 4/4) = (2,1).
        valueA[1] = -tightness;
        valueB[1] = (p[2].x - p[0].x - controlPoints[0].x) / 4;
        valueC[1] = (p[2].y - p[0].y - controlPoints[0].y) / 4;

        for (var pointIndex = 2; pointIndex < controlPointsLength - 1; pointIndex++)
        {
            // Eliminates c[i-1]: A holds the factor on c[i+1], and B and C hold the reduced x and
            // y right-hand sides.
            valueA[pointIndex] = -1f / (4f + valueA[pointIndex - 1]);
            valueB[pointIndex] = -(p[pointIndex + 1].x - p[pointIndex - 1].x - valueB[pointIndex - 1]) * valueA[pointIndex];
            valueC[pointIndex] = -(p[pointIndex + 1].y - p[pointIndex - 1].y - valueC[pointIndex - 1]) * valueA[pointIndex];
        }

        for (var pointIndex = controlPointsLength - 2; pointIndex > 0; pointIndex--)
        {
            controlPoints[pointIndex].x = valueB[pointIndex] + controlPoints[pointIndex + 1].x * valueA[pointIndex];
            controlPoints[pointIndex].y = valueC[pointIndex] + controlPoints[pointIndex + 1].y * valueA[pointIndex];
        }

        return controlPoints;
    }

    /// <summary>
    /// Adds a random point to the back of the list
    /// </summary>
    public void AddRandomPoint(float minimalDistance, float maximalDistance, float maxAngleDelta, Rect area)
    {
        // New points must fit the area shrunk on every side by maximalDistance * tightness, e.g. 9
        // * 0.25 = 2.25.
        float biggestAreaModification = maximalDistance * tightness;

        var innerLeft = area.xMin + biggestAreaModification;
        var innerTop = area.yMin + biggestAreaModification;
        var innerRight = area.xMax - biggestAreaModification;
        var innerBottom = area.yMax - biggestAreaModification;

        Vector2 next;

        var points = spline.points.Select(rageSplinePoint => (Vector2)rageSplinePoint.point).ToArray();
        
        if (points.Length == 0) // Placed in the start point
            next = GeneralHelper.RandomPosition(area, biggestAreaModification);
        else
		{
			var lastPoint = points[points.Length - 1];
			
			float newPointAngle;
			
			// Up to 51 candidates are drawn and 50 are checked for room for five follow-up points;
			// the last one drawn is used even if it failed. The inner loops likewise draw up to 31
			// and check 30 against the inner rectangle.
			int triesOuterLoop = RandomPointTriesOuterLoop;
			
			do
			{
				if (points.Length == 1) // Do not have a second point to get the angle
				{
					int triesInner = RandomPointTriesInnerLoop;
					
					do
					{
						newPointAngle = Random.value * 360;
						
						float distance = Random.Range(minimalDistance, maximalDistance);

						next = lastPoint + UnityHelper.CreateVector2AngleDeg(newPointAngle) * distance;

						triesInner--;

                        if (triesInner < 0)
                        {
                            Debug.Log("triesInner exhausted; aborting");
                            break;
                        }
					} while (next.x < innerLeft || next.x > innerRight || next.y < innerTop || next.y > innerBottom);
				}
				else
				{
					Vector2 secondLast = points[points.Length - 2];
	                        
	                // The new heading stays within maxAngleDelta degrees on either side of the
	                // last segment's heading.
	                double newAngle = UnityHelper.GetAngleDeg(lastPoint - secondLast);
					
					int triesInner = RandomPointTriesInnerLoop;
					
					do
					{
						newPointAngle = (float)newAngle;
						newPointAngle += Random.Range(-maxAngleDelta, maxAngleDelta);
						
						float distance = Random.Range(minimalDistance, maximalDistance);

						next = lastPoint + UnityHelper.CreateVector2AngleDeg(newPointAngle) * distance;

						triesInner--;

						if (triesInner < 0)
							break;
					} while (next.x < innerLeft || next.x > innerRight || next.y < innerTop || next.y > innerBottom);
				}
				
				triesOuterLoop--;
				
				if (triesOuterLoop < 0)
					break;
				
			} while (!FindFollowupRandomPoints(RandomPointNumberOfFollowUpPoints,
			                                   RandomPointNumberOfFollowUpPointsTriesPerPoint,
			                                   newPointAngle, next,
			                                   maxAngleDelta, minimalDistance, maximalDistance,
			                                   innerLeft, innerTop, innerRight, innerBottom));
		}

        // Appended with zero control vectors; its tangents stay zero until RefreshControlPoints
        // runs.
        spline.AddRageSplinePoint(spline.points.Length, next, Vector3.zero, Vector3.zero, 1f, true);
    }

    /// <summary>
    /// Finds recursivly several random points that fit to the already existing path
    /// </summary>
    /// <returns></returns>
    private bool FindFollowupRandomPoints(int numberOfFollowupPoints, int numberOfTriesEachPoint, float newPointAngle,
                                          Vector2 lastPoint, float angleRangeToEachSide,
                                          float minimalDistance, float maximalDistance,
                                          float innerLeft, float innerTop, float innerRight, float innerBottom)
    {
        if (numberOfFollowupPoints == 0)
            return true; // Found all follow up Points

        // Commits to the first in-range candidate and returns its deeper result without trying
        // others at this depth. Found points are discarded and only the answer is kept. Headings
        // accumulate, so each step can turn up to angleRangeToEachSide from the one before.
        for (int tries = numberOfTriesEachPoint; tries > 0; tries--)
        {
            float newPointAngleRX = newPointAngle + Random.Range(-angleRangeToEachSide, angleRangeToEachSide);
            float distance = Random.Range(minimalDistance, maximalDistance);
            var newPoint = lastPoint + UnityHelper.CreateVector2AngleDeg(newPointAngleRX) * distance;

            if (newPoint.x >= innerLeft && newPoint.x <= innerRight && newPoint.y >= innerTop && newPoint.y <= innerBottom)
            {
                return FindFollowupRandomPoints(numberOfFollowupPoints - 1, numberOfTriesEachPoint, newPointAngleRX, newPoint,
                                                angleRangeToEachSide,
                                                minimalDistance, maximalDistance,
                                                innerLeft, innerTop, innerRight, innerBottom);
            }
        }

        return false; // No point found, Failed!
    }
}
