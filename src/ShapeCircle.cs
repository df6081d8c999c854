/*
 * Rebuilds a circle of radius scale as a closed spline of 2^(1+pointResolution) points. Each point
 * has tangent control handles sized to approximate a circular arc.
 */
using System.Linq;

using UnityEngine;

public class ShapeCircle : AbstractShape {
	[SerializeField]
	private int pointResolution = 1;
	[SerializeField]
	private float controlPointHandleDistance = 0.55f;
	[SerializeField]
	private PointType pointType = PointType.Catchable;

	public override void Refresh() {
		base.Refresh();

		pointResolution = Mathf.Max(pointResolution, 1);
		// Resolution is clamped to at least 1. For example, 1 gives 4 points and 2 gives 8.
		int pointCount = (int)Mathf.Pow(2.0f, 1.0f + pointResolution);
		// Handle length halves as the point count doubles; the default 0.55 suits the 4-point circle,
		// where about 0.552 gives a near-exact arc.
		float controlPointsDistance = (controlPointHandleDistance * 4 / pointCount) * scale;
		RefreshPointCount(pointCount);
		
		float startAngleRad = 0;
		float deltaAngleRad = 2 * Mathf.PI / pointCount;
		for (int i = 0; i < pointCount; i++) {
			Vector3 position = new Vector3(Mathf.Cos(startAngleRad), Mathf.Sin(startAngleRad)) * scale;
			float controlAngleRad = startAngleRad + Mathf.PI / 2.0f;
			// The handle is perpendicular to the radius, so it follows the circle's tangent.
			Vector3 controlPosition = new Vector3(Mathf.Cos(controlAngleRad), Mathf.Sin(controlAngleRad)) * controlPointsDistance;
			SetNaturalPoint(i, position, controlPosition, pointType);
					
			// The angle decreases, so the points run clockwise from angle 0.
			startAngleRad -= deltaAngleRad;
		}

		RefreshMesh();
	}
}
