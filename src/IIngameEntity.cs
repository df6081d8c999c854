/*
 * Contract for entities whose points are addressed by shape and point index, with net
 * notifications.
 */
using UnityEngine;

public interface IIngameEntity
{
	Vector2 GetPointWorldPosition(int shapeIndex, int pointIndex);
	PointType GetPointType(int shapeIndex, int pointIndex);

	void PointAddedToNet(PlayerNet net);
	void PointRemovedFromNet(PlayerNet net);
	Transform transform { get; }
}
