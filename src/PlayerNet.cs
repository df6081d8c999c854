/*
 * Keeps a net spline strung between a player's ships as a doubly linked chain of points. Each link
 * is stored in the point's PartOfNets entry for this net, and the points list is kept in the same
 * order. FixedUpdate only flags work; LateUpdate then redraws the spline, destroys the net if it
 * holds a damaging point, and closes it either at a queued endpoint intersection or when the ships
 * meet. Closing tests each catchable entity against the polygon of last-processed point positions,
 * spawns a closing-net object from the spline, rebuilds the net and raises EventEntitiesCaught.
 * Kill spawns a destroyed-net object instead and hides the net until Reset(true).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerNet : AbstractShape {
	/// <summary>
	/// When true, an entity's inside point must lie in or on the net polygon before its catchable
	/// points are tested at all.
	/// </summary>
	[SerializeField] private bool alwaysCheckCenterForCatching = true;
	/// <summary>
	/// Fraction of an entity's catchable points that must lie inside; points threaded into this net
	/// count as inside. Values of 1 or more take a faster all-points test.
	/// </summary>
	[SerializeField] private float minCatchingPointPercent = 1;

	/// <summary>
	/// Length of the opposite handles placed at each spline point; 0 gives sharp corners.
	/// </summary>
	[SerializeField] private float controlHandleLength = 1;
	/// <summary>
	/// Seconds within which a repeated DamageTaken destruction spawns no destroyed-net object,
	/// sound or particles.
	/// </summary>
	[SerializeField] private float destroyedNetDamageTakenCooldown = 0.2f;
	[SerializeField] private PlayerDestroyedNet destroyedNetPrefab;
	[SerializeField] private PlayerClosingNet closingNetPrefab;
	[SerializeField] private ParticleSystem netDestroyedDamage;
	[SerializeField] private ParticleSystem netDestroyedDamagingPoint;
	[SerializeField] private ParticleSystem netDestroyedOverlap;

	[SerializeField] private bool refreshFillTriangulation;
	[SerializeField] private bool refreshNormals;


	private EntityManager entityManager;
	private SfxManager sfxManager;
	private List<IngameEntityPoint> points;
	/// <summary>
	/// Set every physics step and cleared by LateUpdate, so the net logic runs at most once per
	/// rendered frame and only after a physics step.
	/// </summary>
	private bool updateNeeded;
	/// <summary>
	/// Intersection position from QueueEndpointCollisionClosing; the next processed LateUpdate
	/// clears it whether or not it was used.
	/// </summary>
	private Vector2? queuedForEndpointClosing;

	/// <summary>
	/// Lets OnEnable tell the first enable, where Player may not be set yet, from later re-enables.
	/// </summary>
	private bool startWasCalled;

	private ParticleSystem closingNetVanishingShapesParticleSystem;

	/// <summary>
	/// Time.time of the last destruction for each reason, used for the DamageTaken cooldown.
	/// </summary>
	private Dictionary<DestroyedNetReason, float> timeOfLastNetDestroyedReasons;

	public Player Player { get; set; }
	public bool CaughtEntitiesByClosingNet { get; set;  }
	
	public IEnumerable<IngameEntityPoint> Points {
		get { return points; }
	}

	public IngameEntityPoint FirstPoint { get; private set; }
	public IngameEntityPoint LastPoint { get; private set; }

	public bool AllowEndpointIntersectionClosing { get; set; }

	public event EntitiesCaughtDelegate EventEntitiesCaught;

	public delegate void EntitiesCaughtDelegate(Player player, List<ICatchableEntity> caughtEntities);

	public enum DestroyedNetReason {
		DamageTaken,
		Overlap,
		TouchedDamagingPoint,
		EndpointIntersectionNotAllowedInTutorial,
		OverlapWithAppearingEntity
	}


	protected override void Awake() {
		base.Awake();

		entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		sfxManager = SingletonMonoBehaviour<SfxManager>.Instance;

		points = new List<IngameEntityPoint>();


		// Closing nets get null unless the prefab defines a vanishing system without sub-systems.
		if(closingNetPrefab.ClosingNetVanishingShapesParticleSystemPrefab != null && !closingNetPrefab.ClosingNetVanishingShapesParticleSystemHasSubSystems) {
			closingNetVanishingShapesParticleSystem = UnityHelper.InstantiateGameObject<ParticleSystem>(closingNetPrefab.ClosingNetVanishingShapesParticleSystemPrefab);
		}

		timeOfLastNetDestroyedReasons = new Dictionary<DestroyedNetReason, float>(); 

		AllowEndpointIntersectionClosing = true;
	}


	protected void OnEnable() {
		// Emptying the list makes its count differ from the ship count, which forces Reset to
		// rebuild the chain from the ship points.
		if(startWasCalled) {
			points.Clear();
			Reset(true);
		}
	}


	protected void OnDisable() {
		Reset(false);
	}


	protected override void OnDestroy() {
		base.OnDestroy();

		if(closingNetVanishingShapesParticleSystem != null) {
			// The shared system is a separate object that survives this net; it gets a
			// ParticleSystemOneShot component and the reference is dropped.
			closingNetVanishingShapesParticleSystem.gameObject.AddComponent<ParticleSystemOneShot>();
			closingNetVanishingShapesParticleSystem = null;
		}
	}


	protected override void Start() {
		startWasCalled = true;

		Player.EventTouchesNetDestroyingEntity += OnPlayerTouchesNetDestroyingEntity;

		Reset(true);

		base.Start();
	}


	protected void FixedUpdate() {
		updateNeeded = true;
	}


	protected void LateUpdate() {
		if(!updateNeeded) {
			return;
		}


		// A hidden net skips the redraw, but the damaging-point and closing checks below still
		// run.
		if(Created) {
			Refresh();
		}

		CheckForDamagingPoints();

		// An endpoint intersection closes the net only when it holds points beyond the ship
		// points; otherwise the ship-meeting check runs and the queued position is dropped at the
		// end.
		if(queuedForEndpointClosing.HasValue && TouchesSomething) {
			if(AllowEndpointIntersectionClosing) {
				Catch(queuedForEndpointClosing);
			} else {
				Kill(DestroyedNetReason.EndpointIntersectionNotAllowedInTutorial, queuedForEndpointClosing.Value);
			}
		} else if(ShipsClosedInLastProcessedPositions) {
			if(!Created) {
				Reset(true);
			} else if(TouchesSomething) {
				Catch(null);
			}
		}

		queuedForEndpointClosing = null;
		updateNeeded = false;
	}


	void CheckForDamagingPoints() {
		// Only the first damaging point triggers Kill.
		foreach(IngameEntityPoint point in points) {
			if(point.PointType == PointType.Damaging) {
				Kill(DestroyedNetReason.TouchedDamagingPoint, point.WorldPosition, point.TargetEntity);
				break;
			}
		}
	}


	private void RemovePointNetData() {
		foreach(IngameEntityPoint point in points) {
			point.PartOfNets.Remove(this);
		}
	}


	public void Reset(bool create) {
		CheckForCollisionNetOpened = false;
		queuedForEndpointClosing = null;

		// A net that still holds exactly the ship points keeps its links; otherwise every point is
		// unregistered and the chain is rebuilt from the ships.
		if(points.Count != Player.PlayerShips.Length) {
			foreach(IngameEntityPoint point in points) {
				point.PartOfNets.Remove(this);
				point.TargetEntity.PointRemovedFromNet(this);
			}
			points.Clear();

			foreach(PlayerShip ship in Player.PlayerShips) {
				AddPoint(ship.IngameEntityPoint);
			}

			// Links the first two ship points as the two ends of the chain; this needs at least
			// two ships.
			points[0].PartOfNets[this].NextNetPoint = points[1];
			points[1].PartOfNets[this].PreviousNetPoint = points[0];

			FirstPoint = points[0];
			LastPoint = points[1];
		}

		Created = create;
		if(Created) {
			Refresh();
		}
	}


	private void Catch(Vector2? position) {

		// Uses the positions from the last collision pass rather than current transforms.
		Vector2[] netPositions = new Vector2[points.Count];
		for(int i = 0; i < points.Count; i++) {
			netPositions[i] = points[i].LastProcessedWorldPosition;
		}

		List<ICatchableEntity> caughtEntities = entityManager.CatchableEntities.Where(entity => IsEntityCaught(netPositions, entity)).ToList();
		if(position != null) {
			// Pins both spline ends to the intersection so the closing net copies a closed loop.
			rageSpline.SetPointWorldSpace(0, position.Value);
			rageSpline.SetPointWorldSpace(rageSpline.GetPointCount() - 1, position.Value);
		}

		// The closing net must copy the spline before Reset redraws it for the fresh net.
		PlayerClosingNet nextClosingNet = CreatePlayerClosingNet(caughtEntities);

		Reset(true);

		if(caughtEntities.Count > 0) {
			// CaughtEntitiesByClosingNet is set only when a listener exists and the ships met;
			// nothing here clears it.
			if(EventEntitiesCaught != null) {
				EventEntitiesCaught(Player, caughtEntities);
				if(position == null) {
					CaughtEntitiesByClosingNet = true;
				}
			}
		} else { 
			sfxManager.PlayPlayerNetClosesWithoutEntities(nextClosingNet.Center.x);
		}
	}


	private bool IsEntityCaught(Vector2[] netPositions, ICatchableEntity entity) {

		if(!entity.CanCurrentlyBeCaught) {
			return false;
		}

		if(alwaysCheckCenterForCatching && !MathUtil.PolygonContainsOrTouches(netPositions, entity.CatchableInsidePointLastProcessedWorldPosition)) {
			return false;
		}

		IEnumerable<IngameEntityPoint> catchablePointsIter = entity.CatchablePoints;
		// Reuses the entity's list when it already returns one, avoiding a copy.
		List<IngameEntityPoint> catchablePoints = catchablePointsIter as List<IngameEntityPoint> ?? catchablePointsIter.ToList();
		// Points already threaded into this net lie on its border and are counted separately.
		List<IngameEntityPoint> catchableNormalPoints = catchablePoints.Where(point => !points.Contains(point)).ToList();

		if(minCatchingPointPercent >= 1) { // to optimize
			// All on an empty list is true, so an entity whose catchable points all lie on the net
			// is caught here.
			return catchableNormalPoints.All(point => MathUtil.PolygonContainsOrTouches(netPositions, point.LastProcessedWorldPosition));
		}

		int totalPointCount = catchablePoints.Count();
		int pointsOfNetCount = totalPointCount - catchableNormalPoints.Count;
		int normalPointsInsideCount = catchableNormalPoints.Count(point => MathUtil.PolygonContainsOrTouches(netPositions, point.LastProcessedWorldPosition));
		int pointsInsideCount = pointsOfNetCount + normalPointsInsideCount;
		// Example: 4 catchable points, 1 on the net, 2 of the other 3 inside gives (1+2)/4 = 0.75,
		// caught when the threshold is 0.75 or less. With no catchable points this is 0/0, NaN,
		// and the comparison is false.
		float percentOfPointsInside = (float) pointsInsideCount / totalPointCount;
		return percentOfPointsInside >= minCatchingPointPercent;
	}


	private void AddPoint(IngameEntityPoint point) {
		points.Add(point);
		point.PartOfNets[this] = new IngameEntityPoint.NetData(null, null);
	}

	/// <summary>
	/// Splices point into the chain directly after previousPoint and at the matching list index.
	/// previousPoint must already have a next point, because that point's back link is rewritten.
	/// </summary>
	public IngameEntityPoint.NetData AddPoint(IngameEntityPoint point, IngameEntityPoint previousPoint) {

		IngameEntityPoint nextPoint = previousPoint.PartOfNets[this].NextNetPoint;
		previousPoint.PartOfNets[this].NextNetPoint = point;
		nextPoint.PartOfNets[this].PreviousNetPoint = point;

		int previousPointIndex = points.IndexOf(previousPoint);
		points.Insert(previousPointIndex + 1, point);

		IngameEntityPoint.NetData data = new IngameEntityPoint.NetData(previousPoint, nextPoint);
		point.PartOfNets[this] = data;

		point.TargetEntity.PointAddedToNet(this);

		return data;
	}


	public void RemovePoint(IngameEntityPoint point) {
		// A null neighbour means point was an end of the chain; otherwise the two neighbours are
		// linked to each other.
		points.Remove(point);

		IngameEntityPoint.NetData data = point.PartOfNets[this];
		point.PartOfNets.Remove(this);

		if(data.PreviousNetPoint != null) {
			data.PreviousNetPoint.PartOfNets[this].NextNetPoint = data.NextNetPoint;
		}
		if(data.NextNetPoint != null) {
			data.NextNetPoint.PartOfNets[this].PreviousNetPoint = data.PreviousNetPoint;
		}

		point.TargetEntity.PointRemovedFromNet(this);
	}


	public override void Refresh() {
		// can be null when entity creation by net (Cutter) triggers this method
		if(points == null) {
			return;
		}

		base.Refresh();

		RefreshPointCount(points.Count);

		// position runs one step ahead of previousPosition; on the last point nextPosition is null
		// and position stays put.
		Vector2? previousPosition = null;
		Vector2 position = points[0].WorldPosition;

		for(int i = 0; i < points.Count; i++) {

			Vector2? nextPosition = null;
			if(i < points.Count - 1) {
				nextPosition = points[i + 1].WorldPosition;
			}

			Vector2 controlHandle;
			if(controlHandleLength > 0) {
				if(previousPosition == null) {
					// Endpoints aim their handle at their only neighbour.
					controlHandle = (nextPosition.Value - position).normalized*controlHandleLength;
				} else if(nextPosition == null) {
					controlHandle = (position - previousPosition.Value).normalized*controlHandleLength;
				} else {
					Vector2 lineFromPrevious = position - previousPosition.Value;
					Vector2 lineToNext = nextPosition.Value - position;

					float angleFromPrevious = UnityHelper.GetAngleDeg(lineFromPrevious);
					float angleToNext = UnityHelper.GetAngleDeg(lineToNext);
					// Inner points use the angle halfway between the incoming and outgoing
					// directions; LerpAngle takes the short way, so 350° and 10° give 0°, not
					// 180°.
					float middleAngle = Mathf.LerpAngle(angleFromPrevious, angleToNext, 0.5f);

					controlHandle = UnityHelper.CreateVector2AngleDeg(middleAngle)*controlHandleLength;
				}
			} else {
				controlHandle = Vector2.zero;
			}

			rageSpline.SetPointWorldSpace(i, position, controlHandle, -controlHandle, 1, true);

			previousPosition = position;
			if(nextPosition != null) {
				position = nextPosition.Value;
			}
		}

		rageSpline.vertexCount = 1;


		//now really refresh the vertices of the mesh
		RefreshMesh();
	}


	protected override void RefreshMesh() {
		rageSpline.RefreshMesh(refreshFillTriangulation, refreshNormals, false);
	}

	public void UpdateNetBeforeCollisionUpdate() {
		// Collision checks stay off only while the ships touch both now and in their last
		// processed positions.
		CheckForCollisionNetOpened = !Player.ShipsClosed || !ShipsClosedInLastProcessedPositions;
	}

	public bool Created {
		// The setter only toggles the renderer, so an inactive object still reads false after
		// Created = true.
		get { return renderer.enabled && gameObject.activeInHierarchy; }
		set { renderer.enabled = value; }
	}

	public bool TouchesSomething {
		// Points beyond the ship points were spliced in through AddPoint.
		get { return Created && points.Count > Player.PlayerShips.Length; }
	}

	public bool Opened {
		get {
			// A bare net whose ends share a processed position is not open, so Kill ignores it.
			return Created && 
				(points.Count > Player.PlayerShips.Length || FirstPoint.LastProcessedWorldPosition != LastPoint.LastProcessedWorldPosition)
				;
		}
	}

	public bool PreparesForClosing {
		get { return Created && Player.ShipsClosed; }
	}

	/// <summary>
	/// must not have been caught last Fixed Update and not moved this update yet
	/// </summary>
	public bool CheckForCollisions {
		get { return Created && CheckForCollisionNetOpened; }
	}

	private bool CheckForCollisionNetOpened { get; set; }

	public bool CheckForIntersections {
		// Needs at least four points, and stays off while a closing is queued or the ships are
		// closed.
		get { return Created && points.Count >= 4 && !queuedForEndpointClosing.HasValue && !Player.ShipsClosed; }
	}

	public void QueueEndpointCollisionClosing(Vector2 position) {
		queuedForEndpointClosing = position;
	}
	

	protected bool ShipsClosedInLastProcessedPositions {
		get { return Player.DoShipsTouch(Vector2.Distance(FirstPoint.LastProcessedWorldPosition, LastPoint.LastProcessedWorldPosition)); }
	}


	public void Kill(DestroyedNetReason reason, Vector2 position, params IIngameEntity[] offendingEntities) {

		if(!Opened) {
			return;
		}
		// Brings the spline to current positions before the destroyed net copies it.
		Refresh();

		CreatePlayerDestroyedNet(reason, position, offendingEntities);

		Reset(false);
	}



	void OnPlayerTouchesNetDestroyingEntity(Player player, PlayerShip ship, Vector2 position, IIngameEntity offendingEntity) {
		Kill(DestroyedNetReason.DamageTaken, position);
	}


	void CreatePlayerDestroyedNet(DestroyedNetReason reason, Vector2 breakPosition, IIngameEntity[] offendingEntities) {
		// With no earlier destruction for this reason the elapsed time is infinite, so the first
		// one always passes the cooldown.
		float timeSinceLastReason = Mathf.Infinity;
		if(timeOfLastNetDestroyedReasons.ContainsKey(reason)) {
			timeSinceLastReason = Time.time - timeOfLastNetDestroyedReasons[reason];
		}
		// The time is stored before the check, so damage every 0.1 s with a 0.2 s cooldown
		// silences every hit after the first; Kill still hides the net each time.
		timeOfLastNetDestroyedReasons[reason] = Time.time;

		if(reason == DestroyedNetReason.DamageTaken && timeSinceLastReason < destroyedNetDamageTakenCooldown) {
			return;
		}

		PlayerDestroyedNet nextNet = UnityHelper.InstantiateGameObject<PlayerDestroyedNet>(destroyedNetPrefab, Vector3.zero, new Quaternion());
		nextNet.Initialize(
			reason,
			rageSpline,
			breakPosition,
			offendingEntities
		);

		sfxManager.PlayPlayerNetDestroyed(reason, breakPosition.x);

		// OverlapWithAppearingEntity plays no particle system here.
		switch(reason) {
			case DestroyedNetReason.DamageTaken:
				UnityHelper.PlayParticleSystem(netDestroyedDamage, breakPosition);
				break;
			case DestroyedNetReason.Overlap:
				UnityHelper.PlayParticleSystem(netDestroyedOverlap, breakPosition);
				break;
			case DestroyedNetReason.EndpointIntersectionNotAllowedInTutorial:
				UnityHelper.PlayParticleSystem(netDestroyedOverlap, breakPosition);
				break;
			case DestroyedNetReason.TouchedDamagingPoint:
				UnityHelper.PlayParticleSystem(netDestroyedDamagingPoint, breakPosition);
				break;
		}
	}

	private PlayerClosingNet CreatePlayerClosingNet(List<ICatchableEntity> caughtEntities) {
		PlayerClosingNet nextClosingNet = UnityHelper.InstantiateGameObject<PlayerClosingNet>(closingNetPrefab, Vector3.zero, new Quaternion());
		nextClosingNet.Initialize(rageSpline, caughtEntities, closingNetVanishingShapesParticleSystem);
		return nextClosingNet;
	}
}
