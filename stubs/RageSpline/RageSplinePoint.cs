// Stand-in for the RageSpline asset: one point of a spline with its Bézier handles, width multiplier and natural flag.
using System;
using UnityEngine;

/// <summary>
/// A spline point. The handles are in point space (relative to the point): inCtrl leads back toward
/// the previous point, outCtrl on toward the next. A natural point mirrors its in handle to make the
/// out handle.
/// </summary>
[Serializable]
public class RageSplinePoint
{
	public Vector3 point;

	public Vector3 inCtrl;

	public Vector3 outCtrl;

	public float widthMultiplier = 1f;

	public bool natural;

	public RageSplinePoint()
	{
	}

	public RageSplinePoint(Vector3 point, Vector3 inCtrl, Vector3 outCtrl, float widthMultiplier, bool natural)
	{
		this.point = point;
		this.inCtrl = inCtrl;
		this.outCtrl = outCtrl;
		this.widthMultiplier = widthMultiplier;
		this.natural = natural;
	}

	public Vector3 InCtrl
	{
		get
		{
			return this.inCtrl;
		}
	}

	public Vector3 OutCtrl
	{
		get
		{
			return this.natural ? -this.inCtrl : this.outCtrl;
		}
	}
}
