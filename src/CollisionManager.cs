using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Controls collision detection for nets and registered ICollidableIngameEntities.
/// </summary>
public class CollisionManager : SingletonMonoBehaviour<CollisionManager>
{
	[SerializeField]
	private float maxStepSize;

	/// <summary>
	/// Squared, so Process can compare squared movement lengths without a square root for every
	/// point.
	/// </summary>
	private float maxStepSizeSq;

	// All points subject to collision.
	private List<IngameEntityPoint> points;

	// Points with more movement to be processed left if they move to fast.
	private List<IngameEntityPoint> pointsWithMovementLeft;

	// Another list to store the unused points in.
	private List<IngameEntityPoint> pointsWithMovementLeftSwap;

	// ICollidableIngameEntities.
	private List<ICollidableIngameEntity> collidableIngameEntities;

	/// <summary>
	/// Any destroyed entry triggers a fresh search at the start of FixedUpdate.
	/// </summary>
	private PlayerNet[] nets;

	// Cached for performance.
	private List<IngameEntityPoint> newPoints;

	// Points added this frame, per net.
	// Gets reset at the end of each FixedUpdate.
	private Dictionary<PlayerNet, List<IngameEntityPoint>> pointsAddedThisFramePerNet;

	public event Action EventAfterPositionsUpdate;

	void Awake ()
	{
		// A maxStepSize of zero or less disables step splitting, and every point moves the whole
		// way in one pass.
		maxStepSizeSq = maxStepSize * maxStepSize;

		points = new List<IngameEntityPoint>();

		pointsWithMovementLeft = new List<IngameEntityPoint>();

		pointsWithMovementLeftSwap = new List<IngameEntityPoint>();

		collidableIngameEntities = new List<ICollidableIngameEntity>();

		newPoints = new List<IngameEntityPoint>();

		pointsAddedThisFramePerNet = new Dictionary<PlayerNet, List<IngameEntityPoint>>();
	}

	void Start ()
	{
		RefreshPlayerNets();
	}

	private void RefreshPlayerNets()
	{
		nets = UnityHelper.FindObjectsOfType<PlayerNet>();
	}

	/// <summary>
	/// The order matters. Added-point lists are cleared first, so the duplicate check only sees
	/// this step's additions. Nets are updated before points move. Self-intersection is checked
	/// last, on the final positions.
	/// </summary>
	void FixedUpdate ()
	{
		// Clear list of newly added points from the previous FixedUpdate.
		foreach (KeyValuePair<PlayerNet,List<IngameEntityPoint>> pair in pointsAddedThisFramePerNet)
		{
			pair.Value.Clear ();
		}

		// A destroyed Unity object compares equal to null.
		if (nets.Any (net => net == null))
		{
			RefreshPlayerNets();
		}

		foreach (PlayerNet net in nets)
		{
			net.UpdateNetBeforeCollisionUpdate ();
		}

		// Each pass moves a point by at most maxStepSize. A point that moved 2.5 steps takes one
		// pass here and two in the loop below.
		Process (points, pointsWithMovementLeft);

		while (pointsWithMovementLeft.Count > 0)
		{
			// Leftovers are written to the other list because the one being enumerated must not
			// change. The lists are then swapped.
			Process (pointsWithMovementLeft, pointsWithMovementLeftSwap);

			pointsWithMovementLeft.Clear ();

			List<IngameEntityPoint> t = pointsWithMovementLeft;
			pointsWithMovementLeft = pointsWithMovementLeftSwap;
			pointsWithMovementLeftSwap = t;
		}

		if (EventAfterPositionsUpdate != null)
		{
			EventAfterPositionsUpdate();
		}

		// Check for all new nets if they intersect with their own nets.
		foreach (PlayerNet net in nets)
		{
			CheckForIntersection (net);
		}
	}

	/// <summary>
	/// Process the collisions between the specified pointsToProcess and sets outPointsWithMovementLeft to the points that are
	/// subject to more movement.
	/// </summary>
	/// <param name="pointsToProcess">The points to process.</param>
	/// <param name="outPointsWithMovementLeft">A list of points that are subject to more movement.</param>
	private void Process(List<IngameEntityPoint> pointsToProcess, List<IngameEntityPoint> outPointsWithMovementLeft)
	{
		foreach (IngameEntityPoint point in pointsToProcess)
		{
			Vector2 p = point.WorldPosition;

			// With maxStepSize 0.5 and a movement of (3,4), length 5, this pass only reaches
			// +(0.3,0.4) and the point is queued again.
			if (maxStepSizeSq > 0f)
			{
				Vector2 pwsd = p - point.LastProcessedWorldPosition;

				float pwsdMagSq = pwsd.sqrMagnitude;

				// If too much movement, step back and continue later.
				if (pwsdMagSq > maxStepSizeSq)
				{
					float pwsdMag = Mathf.Sqrt (pwsdMagSq);
					Vector2 pwsdNorm = pwsd / pwsdMag;

					p = point.LastProcessedWorldPosition + pwsdNorm * maxStepSize;
					outPointsWithMovementLeft.Add(point);
				}
			}

			// Unmoved points skip every net check but still get their processed position stored
			// below.
			if (point.LastProcessedWorldPosition != p)
			{
				foreach (PlayerNet net in nets)
				{
					if (!net.CheckForCollisions)
					{
						continue;
					}

					if (point.PartOfNets.ContainsKey (net))
					{
						// If the point is part of a net then the point cannot move without updating the net.
						// However, take into account that the net point positions in the net has to be updated!
						ProcessNetPointMovement (net, point, p);
					}
					else
					{
						ProcessPointMovement (point, p, net);
					}
				}
			}

			// This must come after the net checks, which treat the old processed position as the
			// start of the movement. It also replaces any intersection position set during
			// processing.
			point.LastProcessedWorldPosition = p;
		}
	}

	/// <summary>
	/// Processes the net point movement.
	/// </summary>
	/// <param name="net">The net to process.</param>
	/// <param name="point">The point which will move.</param>
	/// <param name="currentPosition">The (final) current position of the point.</param>
	private void ProcessNetPointMovement(PlayerNet net, IngameEntityPoint point, Vector2 currentPosition)
	{
		// The caller has already checked that the point belongs to this net.
		IngameEntityPoint.NetData data = point.PartOfNets[net];

		// Triangles formed with the surrounding points, may not include a new [point in a] net.

		// A triangle is formed with the point itself, its previous net point and the next net point.

		if (data.PreviousNetPoint != null)
		{
			// In both calls the triangle spans the neighbour, the old position and the new
			// position. The flag only changes the order in which new points are inserted.
			bool continueProcessing = ProcessNetPointMovementRelation (data.PreviousNetPoint, point, currentPosition, false, net);

			if (!continueProcessing)
			{
				return;
			}
		}

		if (data.NextNetPoint != null)
		{
			bool continueProcessing = ProcessNetPointMovementRelation (point, data.NextNetPoint, currentPosition, true, net);

			if (!continueProcessing)
			{
				return;
			}
		}

		// Once both edges are handled, an endpoint may still cross the net's segments.
		ProcessPointMovement(point, currentPosition, net);
	}



	/// <summary>
	/// Processes the net point movement relation between two net points by checking for intersections.
	/// </summary>
	/// <param name="netPoint1">The first net point.</param>
	/// <param name="netPoint2">The second net point.</param>
	/// <param name="movingPointNewPosition">The new moving point position.</param>
	/// <param name="netPoint1Moved">If set to <c>true</c> net point 1 was the moved point.</param>
	/// <param name="net">The net the netpoints belong to.</param>
	/// <returns><c>true</c> if the continue with the rest of code calling this function, <c>false</c> if the movement was handled or rejected.</returns>
	private bool ProcessNetPointMovementRelation(IngameEntityPoint netPoint1, IngameEntityPoint netPoint2, Vector2 movingPointNewPosition, bool netPoint1Moved, PlayerNet net)
	{
		newPoints.Clear();

		// Triangles formed with the surrounding points form by checking line with the previous and next net poin and the new position of the moving net point.
		// This check checks if the net point is not moving into existing points outside the net (moving into the net itself results in closing).

		// A triangle is formed with the point itself, its previous net point and the next net point.

		Vector2 movingPointOldPosition = netPoint1.LastProcessedWorldPosition;
		Vector2 otherPointPosition = netPoint2.LastProcessedWorldPosition;

		foreach (IngameEntityPoint ingameEntityPoint in points)
		{
			if (ingameEntityPoint == netPoint1 || ingameEntityPoint == netPoint2)
			{
				continue;
			}

			Vector2 worldPosition = ingameEntityPoint.LastProcessedWorldPosition;

			// Points added to this net during this step count as new, so adding one again is
			// caught as a duplicate.
			bool existing = ingameEntityPoint.PartOfNets.ContainsKey(net) && !(pointsAddedThisFramePerNet.ContainsKey(net) && pointsAddedThisFramePerNet[net].Contains(ingameEntityPoint));

			if (existing)
			{
				IngameEntityPoint.NetData nd = ingameEntityPoint.PartOfNets[net];

				// Neighbours of either edge point, points that are not endpoints, and all points
				// while closing is being prepared can never trigger closing.
				if (nd.PreviousNetPoint == netPoint1 || nd.NextNetPoint == netPoint1 || nd.PreviousNetPoint == netPoint2 || nd.NextNetPoint == netPoint2)
				{
					continue;
				}

				if (!nd.IsEndpoint)
				{
					continue;
				}

				if (net.PreparesForClosing)
				{
					continue;
				}
			}

			if (MathUtil.TriangleContainsOrTouches(movingPointOldPosition, otherPointPosition, movingPointNewPosition, worldPosition))
			{
				if (existing)
				{
					// Touching an existing endpoint queues closing at that endpoint instead of
					// inserting it.
					net.QueueEndpointCollisionClosing(worldPosition);
				}
				else
				{
					newPoints.Add(ingameEntityPoint);
				}
			}
		}

		// A single swept point goes directly after netPoint1, between the two edge points.
		if (newPoints.Count == 1)
		{
			bool okay = ProcessNetPointMovementRelationAddPoint(net, newPoints[0], netPoint1, netPoint2);

			if (!okay)
			{
				// Something has gone wrong if we are here.
				return false;
			}
		}
		else if (newPoints.Count > 1)
		{
			IngameEntityPoint pointToCheckFrom = netPoint1;
			Vector2 posToCheckFrom;
			Vector2 posToCheckTo;

			// Angles are measured around the fixed neighbour, starting from the moving point's old
			// position.
			if (netPoint1Moved)
			{
				posToCheckTo = movingPointOldPosition;
				posToCheckFrom = otherPointPosition;
			}
			else
			{
				posToCheckTo = otherPointPosition;
				posToCheckFrom = movingPointOldPosition;
			}

			IngameEntityPoint newPoint;
			// Points are taken by the smallest angle swept, which keeps the inserted chain in
			// sweep order.
			while ((newPoint = GetNextNewPointByAngle(posToCheckFrom, posToCheckTo, movingPointNewPosition)) != null)
			{
				newPoints.Remove(newPoint);

				bool okay = ProcessNetPointMovementRelationAddPoint(net, newPoint, pointToCheckFrom, netPoint1, netPoint2);

				if (!okay)
				{
					// Something has gone wrong if we are here.
					return false;
				}

				// When the moving point comes first, each later point goes directly after it and
				// ahead of earlier ones. Otherwise each goes after the last inserted point. Either
				// way, read from the fixed neighbour, the order follows the sweep.
				if (!netPoint1Moved)
				{
					pointToCheckFrom = newPoint;
				}

				// Only the new point should be reconsidered for the new angle calculations.
				posToCheckFrom = newPoint.LastProcessedWorldPosition;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns false after killing the net when the same point reaches this net twice in one step,
	/// because the points then close a loop.
	/// </summary>
	private bool ProcessNetPointMovementRelationAddPoint(PlayerNet net, IngameEntityPoint newPoint, IngameEntityPoint previousPoint, params IngameEntityPoint[] otherInvolvedPoints)
	{
		net.AddPoint(newPoint, previousPoint);

		List<IngameEntityPoint> points;
		if (pointsAddedThisFramePerNet.ContainsKey(net))
		{
			points = pointsAddedThisFramePerNet[net];
		}
		else
		{
			points = new List<IngameEntityPoint>();
			pointsAddedThisFramePerNet[net] = points;
		}

		if (points.Contains(newPoint))
		{
			// The point seems to have been added this same frame, but another way. This means that some of the offending points add up to
			// a "completed" circle.

			List<IngameEntityPoint> offendingPoints = new List<IngameEntityPoint>();
			offendingPoints.Add(newPoint);
			offendingPoints.Add(previousPoint);
			offendingPoints.AddRange(otherInvolvedPoints);

			// Each entity appears once, even when several of its points are involved.
			IIngameEntity[] offendingEntities = CreateOffendingEntityArray(offendingPoints.ToArray());

			net.Kill(PlayerNet.DestroyedNetReason.Overlap, newPoint.WorldPosition, offendingEntities);

			Debug.Log("Net killed because a net point was tried to be added a second time by ProcessNetPointMovement");
			return false;
		}

		points.Add(newPoint);

		return true;
	}

	/// <summary>
	/// Finds the next new point if moving from oldPosition to newPosition by angle.
	/// </summary>
	/// <returns>The next new point by angle.</returns>
	/// <param name="origin">The origin position to measure the angle from.</param>
	/// <param name="movingPointOldPosition">The old position of the moving point.</param>
	/// <param name="movingPointNewPosition">The new position of the moving point.</param>
	private IngameEntityPoint GetNextNewPointByAngle(Vector2 origin, Vector2 movingPointOldPosition, Vector2 movingPointNewPosition)
	{
		if (newPoints.Count == 0)
		{
			return null;
		}

		IngameEntityPoint nextPoint = null;
		float nextPointDeltaAngle = Mathf.Infinity;

		Vector2 vecOld = movingPointOldPosition - origin;
		float angleOld = Mathf.Atan2(vecOld.y, vecOld.x) * Mathf.Rad2Deg;

		Vector2 vecNew = movingPointNewPosition - origin;
		float angleNew = Mathf.Atan2(vecNew.y, vecNew.x) * Mathf.Rad2Deg;

		// DeltaAngle wraps into -180..180, so a sweep across ±180 still works. With the old
		// direction at 10° and the new one at 40°, candidates at 15° and 25° qualify, and 15°
		// wins.
		float deltaAngleNew = Mathf.DeltaAngle(angleOld, angleNew);

		float signAngleNew = Mathf.Sign(deltaAngleNew);
		float deltaAngleNewAbs = Mathf.Abs(deltaAngleNew);

		// Search for a new point within the range of angles that we're moving along. Keep
		// the one with the lowest angle change.
		foreach (IngameEntityPoint newPoint in newPoints)
		{
			Vector2 pos = newPoint.LastProcessedWorldPosition;

			Vector2 v = pos - origin;
			float a = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;

			float da = Mathf.DeltaAngle(angleOld, a);
			float sda = Mathf.Sign(da);

			// We require that the point is on the arc formed by moving the net point, and
			// that the normalized angle is less than the angle change from this move.

			float dda = Mathf.Abs(da);

			// Points on the other side of the old direction, or at or beyond the new direction,
			// lie outside the swept arc.
			if (sda != signAngleNew)
			{
				continue;
			}

			if (dda >= deltaAngleNewAbs)
			{
				continue;
			}

			if (dda >= nextPointDeltaAngle)
			{
				continue;
			}
			
			nextPointDeltaAngle = dda;
			nextPoint = newPoint;
		}

		return nextPoint;
	}

	/// <summary>
	/// Processes the point movement.
	/// </summary>
	/// <param name="point">The point to process the movement for.</param>
	/// <param name="currentPosition">The current position of the point.</param>
	private void ProcessPointMovement(IngameEntityPoint point, Vector2 currentPosition, PlayerNet net)
	{
		// Only points outside the net, and net endpoints while the net is not preparing to close,
		// can cross its segments.
		Vector2 previousPosition = point.LastProcessedWorldPosition;

		bool isPartOfNet = false;
		IngameEntityPoint.NetData netData = null;

		if (point.PartOfNets.ContainsKey (net))
		{
			isPartOfNet = true;
			netData = point.PartOfNets[net];

			if (!netData.IsEndpoint)
			{
				// We are done.
				return;
			}

			if (net.PreparesForClosing)
			{
				return;
			}
		}

		// After this line, iterate over all the line segments in the points array.
		IngameEntityPoint point1 = net.FirstPoint;
		Vector2 point1WP = point1.LastProcessedWorldPosition;

		// The loop will finishe at the end of the net.
		while (true)
		{
			IngameEntityPoint point2 = point1.PartOfNets[net].NextNetPoint;

			// Last point of line.
			if (point2 == null)
			{
				return;
			}

			Vector2 point2WP = point2.LastProcessedWorldPosition;

			// This point cannot intersect with its own line.
			if (!isPartOfNet || (netData.IsNotConnectedTo(point1) && netData.IsNotConnectedTo(point2)))
			{
				if (MathUtil.CheckLineSegLineSegIntersection(previousPosition, currentPosition, point1WP, point2WP))
				{
					if (isPartOfNet)
					{
						// An endpoint crossing its own net queues closing rather than joining.
						net.QueueEndpointCollisionClosing(currentPosition);
					}
					else
					{
						// A foreign point crossing segment point1–point2 joins the net between
						// those two points at the crossing. Its remaining movement is then
						// processed as a net point move, which can sweep in further points.
						bool okay = ProcessNetPointMovementRelationAddPoint (net, point, point1, point2);

						if (!okay)
						{
							return;
						}

						Vector2? intersection = MathUtil.GetLineSegLineSegIntersection(previousPosition, currentPosition, point1WP, point2WP);

						point.LastProcessedWorldPosition = (Vector2)intersection;

						// If the moved point is part of a net we need to move the net accordingly.
						ProcessNetPointMovement(net, point, currentPosition);
						return;
					}
				}
			}

			point1 = point2;
			point1WP = point2WP;
		}
	}

	/// <summary>
	/// Each segment is compared only with later segments that share no point with it. For a net
	/// A-B-C-D-E, AB is checked against CD and DE, and BC against DE. The first hit kills the net.
	/// </summary>
	private void CheckForIntersection(PlayerNet net)
	{
		if (!net.CheckForIntersections)
		{
			return;
		}

		IngameEntityPoint point1 = net.FirstPoint;
		IngameEntityPoint point2 = point1.PartOfNets[net].NextNetPoint;

		// Stand at line segment i, check for every segment j > i if they intersect.
		while (point2 != null)
		{
			IngameEntityPoint point3 = point2.PartOfNets[net].NextNetPoint;
			// Last point of net.
			if (point3 == null)
			{
				break;
			}

			IngameEntityPoint point4 = point3.PartOfNets[net].NextNetPoint;

			while (point4 != null)
			{
				Vector2? intersection = MathUtil.GetLineSegLineSegIntersection(point1.LastProcessedWorldPosition, point2.LastProcessedWorldPosition, point3.LastProcessedWorldPosition, point4.LastProcessedWorldPosition);

				// If the lines intersect kill the net and set gameover.
				if (intersection != null)
				{
					IIngameEntity[] offendingEntities = CreateOffendingEntityArray(point1, point2, point3, point4);

					net.Kill(PlayerNet.DestroyedNetReason.Overlap, (Vector2)intersection, offendingEntities);
					return;
				}

				point3 = point4;
				point4 = point3.PartOfNets[net].NextNetPoint;
			}

			point1 = point2;
			point2 = point1.PartOfNets[net].NextNetPoint;
		}
	}

	/// <summary>
	/// An entity with several involved points is listed only once.
	/// </summary>
	private IIngameEntity[] CreateOffendingEntityArray(params IngameEntityPoint[] offendingPoints)
	{
		List<IIngameEntity> offendingEntitiesList = new List<IIngameEntity>();

		foreach (IngameEntityPoint offendingPoint in offendingPoints)
		{
			IIngameEntity target = offendingPoint.TargetEntity;
			
			if (!offendingEntitiesList.Contains(target))
			{
				offendingEntitiesList.Add(target);
			}
		}
		
		return offendingEntitiesList.ToArray();
	}

	/// <summary>
	/// The points form a closed outline, and the last point connects back to the first. With
	/// exactly 2 points the same edge is checked twice.
	/// </summary>
	public void CheckNewEntityNetsDamageOverlap(List<IngameEntityPoint> entityPoints)
	{
		// If less then 2 points, no net lines can be made, so we are done.
		if (entityPoints.Count < 2)
		{
			return;
		}

		foreach (PlayerNet net in nets)
		{
			CheckNewEntityNetDamageOverlap(net, entityPoints);
		}
	}

	private void CheckNewEntityNetDamageOverlap(PlayerNet net, List<IngameEntityPoint> entityPoints)
	{
		if (net == null)
		{
			return;
		}

		if (!net.Opened)
		{
			return;
		}

		for (int i = 0; i < entityPoints.Count; i++)
		{
			IngameEntityPoint p1 = entityPoints[i];
			IngameEntityPoint p2 = entityPoints[(i + 1) % entityPoints.Count];

			// An edge is dangerous only when both of its points are Damaging.
			if (p1.PointType != PointType.Damaging || p2.PointType != PointType.Damaging)
			{
				continue;
			}

			// The entity's current positions are tested against the net's last processed
			// positions.
			Vector2 p1WP = p1.WorldPosition;
			Vector2 p2WP = p2.WorldPosition;

			IngameEntityPoint netPoint1 = net.FirstPoint;
			IngameEntityPoint netPoint2 = netPoint1.PartOfNets[net].NextNetPoint;

			// Stand at line segment i, check for every segment j > i if they intersect.
			while (netPoint2 != null)
			{
				// The first crossing kills the net, and no further edges are tested.
				Vector2? intersection = MathUtil.GetLineSegLineSegIntersection(p1WP, p2WP, netPoint1.LastProcessedWorldPosition, netPoint2.LastProcessedWorldPosition);

				// If the lines intersect kill the net and set gameover.
				if (intersection != null)
				{
					IIngameEntity[] entities = CreateOffendingEntityArray(p1, p2, netPoint1, netPoint2);

					net.Kill(PlayerNet.DestroyedNetReason.TouchedDamagingPoint, (Vector2)intersection, entities);

					return;
				}

				netPoint1 = netPoint2;
				netPoint2 = netPoint1.PartOfNets[net].NextNetPoint;
			}
		}
	}

	/// <summary>
	/// Register the specified ICollidableIngameEntity.
	/// </summary>
	/// <param name="ingameEntity">The ICollidableIngameEntity to register.</param>
	public void RegisterEntity(ICollidableIngameEntity ingameEntity)
	{
		// A duplicate is logged and pauses the editor, and then it is added again anyway.
		if (collidableIngameEntities.Contains(ingameEntity))
		{
			Debug.Log("Registered again: " + ingameEntity.transform.name, ingameEntity.transform);
			Debug.Break ();
		}

		collidableIngameEntities.Add(ingameEntity);
	}

	/// <summary>
	/// Register the specified IngameEntityPoint.
	/// </summary>
	/// <param name="ingameEntityPoint">The IngameEntityPoint to register.</param>
	public void RegisterPoint(IngameEntityPoint ingameEntityPoint)
	{
		// There is no duplicate check here. A point registered twice is processed twice per pass.
		points.Add(ingameEntityPoint);
	}

	/// <summary>
	/// Unregister the specified ICollidableIngameEntity as well as its IngameEntityPoints.
	/// </summary>
	/// <param name="ingameEntity">The ICollidableIngameEntity to unregister.</param>
	public void UnregisterEntityAndPoints(ICollidableIngameEntity ingameEntity)
	{
		collidableIngameEntities.Remove(ingameEntity);
		UnregisterPoints(ingameEntity);
	}

	/// <summary>
	/// Unregister the IngameEntityPoints of an ICollidableIngameEntity.
	/// </summary>
	/// <param name="ingameEntity">The ICollidableIngameEntity which points to remove.</param>
	/// <param name="shapeIndex">(optional) The shape index to limit the target entity point removal to.</param>
	public void UnregisterPoints(IIngameEntity ingameEntity, int? shapeIndex = null)
	{
		List<IngameEntityPoint> entityPointsToRemove;

		if (shapeIndex == null)
		{
			// The matches are copied with ToList so that removing them from points does not
			// disturb the enumeration.
			entityPointsToRemove = points.Where(point => point.TargetEntity == ingameEntity).ToList();
		}
		else
		{
			entityPointsToRemove = points.Where(point => point.TargetEntity == ingameEntity && point.ShapeIndex == shapeIndex).ToList();
		}

		foreach (IngameEntityPoint point in entityPointsToRemove)
		{
			points.Remove(point);
		}

		// Remove all these points from the nets, as they're not needed anymore.
		foreach (IngameEntityPoint point in entityPointsToRemove)
		{
			foreach (PlayerNet net in nets)
			{
				if (net == null)
				{
					continue;
				}

				if (point.PartOfNets.ContainsKey(net))
				{
					IngameEntityPoint.NetData data = point.PartOfNets[net];

					// Collapsing the point onto its previous neighbour pulls entity points inside
					// the uncovered triangle into the net before the point leaves it; an endpoint
					// spans no triangle.
					if (!data.IsEndpoint)
					{
						ProcessNetPointMovementRelation(point, data.NextNetPoint, data.PreviousNetPoint.LastProcessedWorldPosition, true, net);
					}

					if (net.Created)
					{
						net.RemovePoint(point);
					}
				}
			}
		}
	}

	/// <summary>
	/// Checks if an ICollidableIngameEntity is registered.
	/// </summary>
	/// <returns><c>true</c>, if the ICollidableIngameEntity was registered, <c>false</c> otherwise.</returns>
	/// <param name="ingameEntity">The ICollidableIngameEntity to check if it is registered.</param>
	public bool IsEntityRegistered(ICollidableIngameEntity ingameEntity)
	{
		return collidableIngameEntities.Contains (ingameEntity);
	}

	/// <summary>
	/// Checks if an ICollidableIngameEntity intersects with the line between its previousWorldPosition and its currentWorldPosition.
	/// </summary>
	/// <returns>The collision.</returns>
	/// <param name="previousWorldPosition">The previous world position.</param>
	/// <param name="currentWorldPosition">The current world position.</param>
	public List<ICollidableIngameEntity> CheckCollision(Vector2 previousWorldPosition, Vector2 currentWorldPosition)
	{
		// Returns null, not an empty list, when nothing collides. Entities appear in registration
		// order.
		List<ICollidableIngameEntity> intersectingIngameEntities = null;

		foreach (ICollidableIngameEntity ingameEntity in collidableIngameEntities)
		{
			if (ingameEntity.CheckCollision(previousWorldPosition, currentWorldPosition))
			{
				if (intersectingIngameEntities == null)
				{
					intersectingIngameEntities = new List<ICollidableIngameEntity>();
				}

				intersectingIngameEntities.Add(ingameEntity);
			}
		}

		return intersectingIngameEntities;
	}
}
