/*
 * Names one point of an entity's shape by entity, shape index and point index, and reads its world
 * position live from the entity on every access. PartOfNets records, for each PlayerNet running
 * through this point, its neighbouring points in that net, so each net can be walked as a doubly
 * linked chain of points. LastProcessedWorldPosition starts at the position at construction and is
 * left to callers to update.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameEntityPoint {
	private IIngameEntity targetEntity;
	private int shapeIndex;
	private int pointIndex;

	public System.Collections.Generic.Dictionary<PlayerNet, NetData> PartOfNets;

	public IngameEntityPoint(IIngameEntity targetEntity, int shapeIndex, int pointIndex) {
		this.targetEntity = targetEntity;
		this.shapeIndex = shapeIndex;
		this.pointIndex = pointIndex;
		PartOfNets = new Dictionary<PlayerNet, NetData>();
		LastProcessedWorldPosition = WorldPosition;
		PointType = targetEntity.GetPointType(shapeIndex, pointIndex);
	}

	public IIngameEntity TargetEntity { get { return targetEntity; } }
	public Vector2 LastProcessedWorldPosition { get; set; }
	public Vector2 WorldPosition { get { return targetEntity.GetPointWorldPosition(shapeIndex, pointIndex); } }
	public PointType PointType { get; private set; }
	public int ShapeIndex { get { return shapeIndex; } }

	/// <summary>
	/// Matches by entity reference plus both indices, so two distinct objects built from the same
	/// triple compare equal here.
	/// </summary>
	public bool Compare(IIngameEntity targetEntity, int shapeIndex, int pointIndex) {
		return this.targetEntity == targetEntity && this.shapeIndex == shapeIndex && this.pointIndex == pointIndex;
	}

	public class NetData {
		public NetData(IngameEntityPoint previousNetPoint, IngameEntityPoint nextNetPoint) {
			PreviousNetPoint = previousNetPoint;
			NextNetPoint = nextNetPoint;
		}

		public IngameEntityPoint PreviousNetPoint { get; set; }
		public IngameEntityPoint NextNetPoint { get; set; }
		/// <summary>
		/// A point missing either neighbour in this net is an end of the chain; one missing both
		/// counts as well.
		/// </summary>
		public bool IsEndpoint { get { return PreviousNetPoint == null || NextNetPoint == null; } }
		public bool IsConnectedTo(IngameEntityPoint point) { return PreviousNetPoint == point || NextNetPoint == point; }
		public bool IsNotConnectedTo(IngameEntityPoint point) { return !IsConnectedTo(point); }
	}
}
