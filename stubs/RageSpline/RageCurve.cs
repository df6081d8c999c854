// Stand-in for the RageSpline asset: the closed cubic Bézier curve through a list of spline points.
using System;
using UnityEngine;

/// <summary>
/// A closed chain of cubic Bézier segments: segment i runs from point i (leaving along its out
/// handle) to point i+1 (arriving along its in handle); the last segment runs back to point 0.
/// A curve parameter t in [0,1] is spread evenly over all segments, the closing one included.
/// </summary>
[Serializable]
public class RageCurve
{
	/// <summary>
	/// Samples per segment when measuring the length.
	/// </summary>
	private const int LengthSamplesPerSegment = 16;

	public RageSplinePoint[] points = new RageSplinePoint[0];

	public RageCurve()
	{
	}

	/// <summary>
	/// ctrls holds two handles per point: in, then out.
	/// </summary>
	public RageCurve(Vector3[] points, Vector3[] ctrls, bool[] naturals, float[] widths)
	{
		this.points = new RageSplinePoint[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			this.points[i] = new RageSplinePoint(points[i], ctrls[i * 2], ctrls[i * 2 + 1], widths[i], naturals[i]);
		}
	}

	public void AddRageSplinePoint(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		RageSplinePoint[] newPoints = new RageSplinePoint[this.points.Length + 1];
		Array.Copy(this.points, 0, newPoints, 0, index);
		newPoints[index] = new RageSplinePoint(position, inCtrl, outCtrl, width, natural);
		Array.Copy(this.points, index, newPoints, index + 1, this.points.Length - index);
		this.points = newPoints;
	}

	public void DelPoint(int index)
	{
		RageSplinePoint[] newPoints = new RageSplinePoint[this.points.Length - 1];
		Array.Copy(this.points, 0, newPoints, 0, index);
		Array.Copy(this.points, index + 1, newPoints, index, this.points.Length - index - 1);
		this.points = newPoints;
	}

	/// <summary>
	/// The position at t (clamped to [0,1]); t = 1 is back at point 0.
	/// </summary>
	public Vector3 GetPoint(float t)
	{
		int count = this.points.Length;
		if (count == 0)
		{
			return Vector3.zero;
		}
		float position = Mathf.Clamp01(t) * count;
		int segment = Mathf.Min((int)position, count - 1);
		return this.GetSegmentPoint(segment, position - segment);
	}

	/// <summary>
	/// The width multiplier at t, linear between the two points of the segment.
	/// </summary>
	public float GetWidthMultiplier(float t)
	{
		int count = this.points.Length;
		if (count == 0)
		{
			return 1f;
		}
		float position = Mathf.Clamp01(t) * count;
		int segment = Mathf.Min((int)position, count - 1);
		return Mathf.Lerp(this.points[segment].widthMultiplier, this.points[(segment + 1) % count].widthMultiplier, position - segment);
	}

	/// <summary>
	/// The position on segment i (from point i to the next) at u in [0,1].
	/// </summary>
	public Vector3 GetSegmentPoint(int segment, float u)
	{
		RageSplinePoint from = this.points[segment];
		RageSplinePoint to = this.points[(segment + 1) % this.points.Length];
		Vector3 p0 = from.point;
		Vector3 p1 = from.point + from.OutCtrl;
		Vector3 p2 = to.point + to.InCtrl;
		Vector3 p3 = to.point;
		float v = 1f - u;
		return p0 * (v * v * v) + p1 * (3f * v * v * u) + p2 * (3f * v * u * u) + p3 * (u * u * u);
	}

	/// <summary>
	/// The length of the whole closed curve, measured along sampled chords.
	/// </summary>
	public float GetLength()
	{
		float length = 0f;
		for (int segment = 0; segment < this.points.Length; segment++)
		{
			Vector3 previous = this.points[segment].point;
			for (int i = 1; i <= LengthSamplesPerSegment; i++)
			{
				Vector3 current = this.GetSegmentPoint(segment, (float)i / LengthSamplesPerSegment);
				length += (current - previous).magnitude;
				previous = current;
			}
		}
		return length;
	}
}
