using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 2D geometry on world positions (polygons, segments, circles, rects) and random helpers.
/// </summary>
public static class MathUtil
{
	/// <summary>
	/// How far off a segment a point may lie and still touch it, in world units.
	/// </summary>
	private const float TouchDistance = 0.00001f;

	/// <summary>
	/// Angles closer than this, in degrees, count as the same.
	/// </summary>
	private const float SameAngleDeg = 0.01f;

	public static bool RandomBool
	{
		get { return UnityEngine.Random.value < 0.5f; }
	}

	public static float RandomSign
	{
		get { return RandomBool ? -1f : 1f; }
	}

	public static Vector2 RandomOnUnitCircle
	{
		get
		{
			float angle = UnityEngine.Random.value * 2f * Mathf.PI;
			return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		}
	}

	/// <summary>
	/// Inside by the even-odd rule, or on one of the edges (the last point joins the first).
	/// </summary>
	public static bool PolygonContainsOrTouches(Vector2[] polygon, Vector2 point)
	{
		bool inside = false;
		for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
		{
			Vector2 a = polygon[j];
			Vector2 b = polygon[i];
			if (SegmentTouches(a, b, point))
			{
				return true;
			}
			if ((a.y > point.y) != (b.y > point.y)
				&& point.x < a.x + (point.y - a.y) / (b.y - a.y) * (b.x - a.x))
			{
				inside = !inside;
			}
		}
		return inside;
	}

	/// <summary>
	/// True if the segment from lineStart to lineEnd crosses or touches an edge of the closed
	/// polygon.
	/// </summary>
	public static bool CheckPolygonLineIntersection(Vector2[] polygon, Vector2 lineStart, Vector2 lineEnd)
	{
		for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
		{
			if (CheckLineSegLineSegIntersection(polygon[j], polygon[i], lineStart, lineEnd))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A triangle squashed onto a line or point contains only what touches its edges.
	/// </summary>
	public static bool TriangleContainsOrTouches(Vector2 a, Vector2 b, Vector2 c, Vector2 point)
	{
		if (Cross(b - a, c - a) == 0)
		{
			return SegmentTouches(a, b, point) || SegmentTouches(b, c, point) || SegmentTouches(c, a, point);
		}

		float d1 = Cross(b - a, point - a);
		float d2 = Cross(c - b, point - b);
		float d3 = Cross(a - c, point - c);
		bool hasNegative = d1 < 0 || d2 < 0 || d3 < 0;
		bool hasPositive = d1 > 0 || d2 > 0 || d3 > 0;
		return !(hasNegative && hasPositive);
	}

	/// <summary>
	/// Always agrees with GetLineSegLineSegIntersection.
	/// </summary>
	public static bool CheckLineSegLineSegIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
	{
		return GetLineSegLineSegIntersection(a1, a2, b1, b2) != null;
	}

	/// <summary>
	/// The point where segment a1-a2 meets segment b1-b2, ends included; null when they do not
	/// meet, and for parallel segments (overlapping collinear ones too) or a zero-length one.
	/// </summary>
	public static Vector2? GetLineSegLineSegIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
	{
		Vector2 r = a2 - a1;
		Vector2 s = b2 - b1;
		float denominator = Cross(r, s);
		if (denominator == 0)
		{
			return null;
		}

		Vector2 startOffset = b1 - a1;
		float t = Cross(startOffset, s) / denominator;
		float u = Cross(startOffset, r) / denominator;
		if (t < 0 || t > 1 || u < 0 || u > 1)
		{
			return null;
		}
		return a1 + r * t;
	}

	/// <summary>
	/// Where the circle crosses the line through a and b (only between a and b if segment is set):
	/// null when nowhere, one point for a tangent, else two points in the direction a to b.
	/// </summary>
	public static List<Vector2> CircleIntersections(Vector2 center, float radius, Vector2 a, Vector2 b, bool segment)
	{
		Vector2 direction = b - a;
		Vector2 fromCenter = a - center;
		float qa = Vector2.Dot(direction, direction);
		float qb = 2 * Vector2.Dot(fromCenter, direction);
		float qc = Vector2.Dot(fromCenter, fromCenter) - radius * radius;
		float discriminant = qb * qb - 4 * qa * qc;
		if (qa == 0 || discriminant < 0)
		{
			return null;
		}

		float root = Mathf.Sqrt(discriminant);
		var factors = discriminant == 0
			? new[] { -qb / (2 * qa) }
			: new[] { (-qb - root) / (2 * qa), (-qb + root) / (2 * qa) };

		var result = factors
			.Where(t => !segment || (t >= 0 && t <= 1))
			.Select(t => a + direction * t)
			.ToList();
		return result.Count > 0 ? result : null;
	}

	/// <summary>
	/// The point of the segment from a to b that is nearest to point.
	/// </summary>
	public static Vector3 ClosestPointOnLine(Vector3 a, Vector3 b, Vector3 point)
	{
		Vector3 direction = b - a;
		float lengthSq = direction.sqrMagnitude;
		if (lengthSq == 0)
		{
			return a;
		}
		float t = Mathf.Clamp01(Vector3.Dot(point - a, direction) / lengthSq);
		return a + direction * t;
	}

	/// <summary>
	/// The corners in order around the rect, starting at (xMin, yMin).
	/// </summary>
	public static Vector2[] GetCornerPoints(Rect rect)
	{
		return new Vector2[] {
			new Vector2(rect.xMin, rect.yMin),
			new Vector2(rect.xMax, rect.yMin),
			new Vector2(rect.xMax, rect.yMax),
			new Vector2(rect.xMin, rect.yMax)
		};
	}

	/// <summary>
	/// Where the segment from a to b crosses the rect's border, nearest to a first; null when it
	/// does not.
	/// </summary>
	public static Vector2[] GetIntersections(Rect rect, Vector2 a, Vector2 b)
	{
		Vector2[] corners = GetCornerPoints(rect);
		var intersections = new List<Vector2>();
		for (int i = 0; i < corners.Length; i++)
		{
			Vector2? intersection = GetLineSegLineSegIntersection(a, b, corners[i], corners[(i + 1) % corners.Length]);
			if (intersection != null)
			{
				intersections.Add(intersection.Value);
			}
		}
		if (intersections.Count == 0)
		{
			return null;
		}
		return intersections.OrderBy(point => (point - a).sqrMagnitude).ToArray();
	}

	/// <summary>
	/// The point inside or on the rect nearest to point.
	/// </summary>
	public static Vector2 GetClosestPoint(Rect rect, Vector2 point)
	{
		return new Vector2(Mathf.Clamp(point.x, rect.xMin, rect.xMax), Mathf.Clamp(point.y, rect.yMin, rect.yMax));
	}

	/// <summary>
	/// Compares in degrees across the wrap, so 359.999 and 0 are the same.
	/// </summary>
	public static bool IsSameAngle(float angleDegA, float angleDegB)
	{
		return Mathf.Abs(Mathf.DeltaAngle(angleDegA, angleDegB)) < SameAngleDeg;
	}

	/// <summary>
	/// Maps value linearly from the one range onto the other, without clamping.
	/// </summary>
	public static float Map(float value, float fromMin, float fromMax, float toMin, float toMax)
	{
		return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
	}

	private static float Cross(Vector2 a, Vector2 b)
	{
		return a.x * b.y - a.y * b.x;
	}

	private static bool SegmentTouches(Vector2 a, Vector2 b, Vector2 point)
	{
		Vector2 direction = b - a;
		float lengthSq = direction.sqrMagnitude;
		if (lengthSq == 0)
		{
			return (point - a).sqrMagnitude <= TouchDistance * TouchDistance;
		}
		float t = Mathf.Clamp01(Vector2.Dot(point - a, direction) / lengthSq);
		return (a + direction * t - point).sqrMagnitude <= TouchDistance * TouchDistance;
	}
}
