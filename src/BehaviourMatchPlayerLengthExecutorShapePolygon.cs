/*
 * Stretches a polygon outline to a requested length. Awake keeps a copy of the original points,
 * and SetLength rebuilds two runs of changePointsCount points from that copy, moving one run up
 * and the other down, then refreshes the shape.
 */
using UnityEngine;

public class BehaviourMatchPlayerLengthExecutorShapePolygon : BehaviourMatchPlayerLengthExecutor
{
	[SerializeField]
	private ShapePolygon shape;

	[SerializeField]
	private int startIndexPositive = 2;

	[SerializeField]
	private int startIndexNegative = 13;

	[SerializeField]
	private int changePointsCount = 7;

	private Vector3[] basePoints;

	protected override void Awake()
	{
		base.Awake();
		basePoints = new System.Collections.Generic.List<Vector3>(shape.Point).ToArray();
	}

	public override void SetLength(float length)
	{
		// Each run moves by half the length, so the outline grows by the full amount: length 4
		// lifts the upper run by 2 and lowers the lower run by 2 from the base points.
		float halfLength = length / 2f;
		for (int i = 0; i < changePointsCount; i++)
		{
			shape.Point[startIndexPositive + i] = new Vector3(basePoints[startIndexPositive + i].x, basePoints[startIndexPositive + i].y + halfLength);
			shape.Point[startIndexNegative + i] = new Vector3(basePoints[startIndexNegative + i].x, basePoints[startIndexNegative + i].y - halfLength);
		}
		shape.Refresh();
	}
}
