using System;
using System.Reflection;
using UnityEngine;
using Point = ShapeRegularPolygon.PointData;

/// <summary>
/// The enemy prefabs of a scene, built in code: every enemy kind under the id the data files use, and the support
/// prefabs they need. Each kind is a short method: the root (Enemy + ShapedIngameEntity), its shapes and the
/// components of its kind with the serialized values they need.
/// </summary>
public static class Enemies
{
	static readonly Color Cyan = new Color(0.3f, 0.85f, 1f), Green = new Color(0.4f, 1f, 0.4f), Yellow = new Color(1f, 0.9f, 0.3f);
	static readonly Color Orange = new Color(1f, 0.55f, 0.2f), Red = new Color(1f, 0.25f, 0.25f), Violet = new Color(0.75f, 0.4f, 1f);
	static readonly Color White = new Color(0.9f, 0.9f, 0.95f), Grey = new Color(0.55f, 0.55f, 0.6f);

	/// <summary>The explosion prefab the kinds being built share.</summary>
	static Explosion explosion;

	/// <summary>The tutorial's own kind (SpecialLevelTutorial.enemyPrefab), built with the others but not registered: no level,
	/// cage or backdrop lists it.</summary>
	public static Enemy Tutorial { get; private set; }

	/// <summary>Every enemy kind as a prefab (for EnemyManager.enemyCreators), named by its id in the level and bestiary XML.</summary>
	public static EnemyCreator[] CreatePrefabs()
	{
		explosion = ExplosionPrefab();
		Tutorial = TutorialEnemy();
		return new EnemyCreator[] {
			Wanderer(), Drifter(), Spinner(), ZigZagger(),
			Chaser(), Seeker(), Orbiter(), Satellite(),
			Asteroid(), Clockwork(), Armoured(), Laser(), Shooter(), Gunner(), Sun(),
			SpikeyStar(), DefensiveStar(), Swimmer(), HomingSwimmer(), CoverJumper(), Snake(),
			Teleporter(), Ghost(), Hider(), Shy(), Replicator(), Multiplier(), NetBreaker(),
			Stretcher(), Twins(), Aligner(), Bomb(), Mine(), Hatchling(),
		};
	}

	/// <summary>VisualSettings.protectionCirclePrefab: a ring with a marker per enemy still to be caught.</summary>
	public static ProtectionCircle CreateProtectionCirclePrefab()
	{
		GameObject marker = Build.Prefab("ProtectionMarker");
		Build.Circle(marker, 0.15f, White, White, PointType.Ignore, true);
		Build.Add<ProtectionCircleMarker>(marker, "blinker", new Blinker(0.1f, 0.1f, true));

		GameObject circle = Build.Prefab("ProtectionCircle");
		Build.Circle(circle, 1f, White, null, PointType.Ignore, true);
		return Build.Add<ProtectionCircle>(circle, "markerPrefab", marker.GetComponent<ProtectionCircleMarker>(),
			"specialGlow", Build.Object("Glow", circle.transform).transform, "strength", new BetweenFloat(1, 5));
	}

	/// <summary>EntityManager.entitySpawnerAppearingPrefab: enemies fade in, frozen, and turn solid.</summary>
	public static EntitySpawnerAppearing CreateSpawnerAppearingPrefab()
	{
		return Build.Add<EntitySpawnerAppearing>(Build.Prefab("EntitySpawnerAppearing"), "appearingDelay", 1f);
	}

	// ---- wanderers ----

	static Enemy Wanderer()
	{
		GameObject go = Root("Wanderer", 100);
		Build.Circle(go, 0.8f, Cyan);
		Wander(go, 3f);
		return Done(go);
	}

	static Enemy Drifter()
	{
		GameObject go = Root("Drifter", 120);
		Build.Polygon(go, Ngon(3, 0.9f, 0f), Cyan);
		Build.Add<MovementRandomInDirection>(go, "speed", 3f, "maxTurningAnglePerSecond", 90f, "changeDelay", new BetweenFloat(2, 4));
		return Done(go);
	}

	static Enemy Spinner()
	{
		GameObject go = Root("Spinner", 120);
		Regular(go, Cyan, 4, P(1, 1.1f), P(1, 0.4f));
		Build.Add<MovementRotating>(go, "rotationSpeed", new BetweenFloat(60, 120), "directionCanBeMirrored", true);
		Wander(go, 2f);
		return Done(go);
	}

	static Enemy ZigZagger()
	{
		GameObject go = Root("ZigZagger", 150);
		Regular(go, Cyan, 2, P(1, 1f), P(1, 0.5f));
		Build.Add<MovementZigZag>(go, "extraStartWaitingTime", new BetweenFloat(0, 1), "directDistanceToTravel", 5f,
			"curveControlHandleDistancePercent", 0.3f, "delayBetweenJumps", 1.5f);
		return Done(go);
	}

	// ---- homing movers, one per target kind ----

	static Enemy Chaser()
	{
		GameObject go = Root("Chaser", 150);
		Regular(go, Orange, 5, P(1, 0.8f, PointType.Catchable, 1f));
		Build.Add<MovementHoming>(go, "target", Build.Add<SupportTargetNearestPlayerShip>(go), "randomSpeed", Speed(1.5f, 2.5f));
		return Done(go);
	}

	/// <summary>Turns towards the net's centre; a line shows where it heads.</summary>
	static Enemy Seeker()
	{
		GameObject go = Root("Seeker", 150);
		Build.Polygon(go, Ngon(3, 0.9f, 0f), Orange);
		SupportTarget target = Build.Add<SupportTargetBetweenPlayerShips>(go);
		Build.Add<MovementHomingAngle>(go, "target", target, "randomSpeed", Speed(2f, 3f), "fullTurnTime", 3f);
		ShapePolygon line = Build.Polygon(Build.Object("TargetLine", go.transform), new Vector3[2], Orange, null, PointType.Ignore, true)
			.Set("pointsAreWorldPositions", true);
		Build.Add<VisualDrawLineToTarget>(go, "line", line, "target", target, "extraDistanceEnemy", 1.2f);
		return Done(go);
	}

	static Enemy Orbiter()
	{
		GameObject go = Root("Orbiter", 180);
		Regular(go, Orange, 3, P(1, 0.9f, PointType.Catchable, 1f));
		SupportTarget circled = Build.Add<SupportTargetBetweenPlayerShips>(go);
		SupportTarget target = Build.Add<SupportTargetCircleAround>(go, "targetToCircleAround", circled, "distance", 3f,
			"distanceCatcherShipMultiplicator", 0.5f, "revolutionsPerSeconds", 0.1f);
		Build.Add<MovementHomingAcceleration>(go, "target", target, "maxSpeed", 6f, "directionMultiplicator", 4f,
			"warmUpTime", 2f, "speedRandomizer", Speed(0.8f, 1.2f));
		return Done(go);
	}

	static Enemy Satellite()
	{
		GameObject go = Root("Satellite", 200);
		Build.Circle(go, 0.6f, Orange, Orange);
		SupportTarget ship = Build.Add<SupportTargetNearestPlayerShip>(go);
		SupportTarget target = Build.Add<SupportTargetCircleAround>(go, "targetToCircleAround", ship, "distance", 4f, "revolutionsPerSeconds", 0.12f);
		Build.Add<MovementHomingLock>(go, "target", target, "timeUntilLock", 3f);
		return Done(go);
	}

	// ---- specialized kinds ----

	/// <summary>Splits into growing pieces when a ship hits it or the net touches it while fully grown.</summary>
	static Enemy Asteroid()
	{
		const int parts = 3, resolution = 2;
		GameObject go = Root("Asteroid", 300);
		Vector3[] points = Ngon((resolution + 1) * parts, 1f, 180f);
		ShapePolygon shape = Build.Polygon(go, points, Grey);
		Build.Set(shape, "pointAngles", Array.ConvertAll(points, p => new ShapePolygon.ControlPoint()));
		shape.Scale = 1.3f;
		Build.Add<SpecializedAsteroid>(go, "movement", Wander(go, 2f), "fullGrowthTime", 3f, "startSizePercent", 0.5f,
			"fullScale", 1.3f, "parts", parts, "partResolution", resolution);
		return Done(go);
	}

	/// <summary>A core whose spikes stab out one after another (the parts are created as its children).</summary>
	static Enemy Clockwork()
	{
		GameObject part = Build.Prefab("ClockworkPart");
		GameObject spike = Build.Object("Spike", part.transform);
		Build.Polygon(spike, new[] { new Vector3(-0.3f, 0.6f), new Vector3(0, 1.6f), new Vector3(0.3f, 0.6f) }, Yellow, null, PointType.Damaging);
		Build.Add<SpecializedClockworkPart>(part, "shiftingPart", spike.transform, "particleSystemExtended", Particles(part),
			"extendedLength", 1.2f, "extendTime", 0.3f, "extendedWaitTime", 0.5f, "retractTime", 0.6f, "waitingTimeAfterPreviousPart", 0.3f);

		GameObject go = Build.Prefab("Clockwork");
		Build.Add<CreatorCircle>(go, "partPrefab", part.GetComponent<SpecializedClockworkPart>(), "count", 4); // first: parts exist before the entity collects its shapes
		MakeEnemy(go, 250);
		Build.Circle(go, 0.9f, Yellow);
		Build.Add<MovementRotating>(go, "rotationSpeed", new BetweenFloat(20, 40), "directionCanBeMirrored", true);
		Wander(go, 1.5f);
		return Done(go);
	}

	/// <summary>A core guarded by damaging armour plates (enemies of their own) that vanish once it is caught.</summary>
	static Enemy Armoured()
	{
		GameObject plate = Root("ArmourPlate", 0, false);
		Point[] arc = { P(0, 2.4f, PointType.Damaging, 1f), P(0.12f, 2.4f, PointType.Damaging, 1f), P(0.12f, 2f, PointType.Damaging), P(0, 2f, PointType.Damaging) };
		Regular(plate, Grey, 1, arc).Set("angleTreatmentType", ShapeRegularPolygon.AngleTreatmentType.AbsoluteAngles).Set("controlPointDistanceMultiplier", 0.4f);
		Build.Add<BehaviourArmorProtection>(plate, "shapeInnerDistance", 2f, "shapeThickness", 0.4f, "shapeAngle", 0.12f, "deactivateOnVanishing", new BehaviourBase[0]);

		GameObject go = Root("Armoured", 300);
		Build.Circle(go, 0.8f, Grey, Grey);
		Build.Add<CreatorCircle>(go, "partPrefab", plate.GetComponent<BehaviourArmorProtection>(), "count", 3);
		Wander(go, 1.2f);
		return Done(go);
	}

	/// <summary>Sweeps a damaging beam (a separate entity) back and forth between two screen corners.</summary>
	static Enemy Laser()
	{
		GameObject beam = Build.Prefab("LaserBeam");
		Build.Add<ShapedIngameEntity>(beam, "damageToPlayerPerSecond", 2f);
		Build.Polygon(Build.Object("Beam", beam.transform), new[] { new Vector3(1, 0.3f), new Vector3(40, 0.3f), new Vector3(40, -0.3f), new Vector3(1, -0.3f) },
			Red, Red, PointType.Damaging, true);

		GameObject go = Root("Laser", 250);
		Regular(go, Red, 6, P(1, 0.9f));
		Build.Add<SpecializedLaser>(go, "laserBeamPrefab", beam, "particleSystemLoading", Particles(go), "particleSystemFiring", Particles(go),
			"extraStartWaitingTime", new BetweenFloat(0, 2), "waitingTime", 2f, "turnSpeed", 20f);
		return Done(go);
	}

	/// <summary>Turns to the nearest ship, stretches its muzzle and fires homing rockets.</summary>
	static Enemy Shooter()
	{
		GameObject rocket = Projectile("Rocket", Ngon(3, 0.4f, 0f));
		Build.Add<MovementProjectileRocket>(rocket, "target", rocket.GetComponent<SupportTargetProjectile>(), "speed", new BetweenFloat(3, 7), "fullTurnTime", 2f);
		Build.Add<ReactionTriggerTimeout>(rocket, "reactions", new Reaction[] { rocket.GetComponent<ReactionExplosion>() }, "time", 5f);
		Build.Add<ReactionOnPlayerCollisionExplode>(rocket, "explosionPrefab", explosion, "explosionRadius", 1.5f);
		return Gun(Build.Add<SupportTargetNearestPlayerShip>(Root("Shooter", 250)), rocket);
	}

	/// <summary>Fires straight bullets at the net's centre that explode on the walls.</summary>
	static Enemy Gunner()
	{
		GameObject bullet = Projectile("Bullet", Ngon(4, 0.3f, 0f));
		Build.Add<MovementProjectileBullet>(bullet, "speed", 8f);
		Build.Add<ReactionTriggerCollision>(bullet, "reactions", new Reaction[] { bullet.GetComponent<ReactionExplosion>() });
		return Gun(Build.Add<SupportTargetBetweenPlayerShips>(Root("Gunner", 250)), bullet);
	}

	/// <summary>Gathers flares around itself that fly off, one after another, at the nearest ship.</summary>
	static Enemy Sun()
	{
		GameObject flare = Root("SunFlare", 0, false);
		Build.Circle(Build.Object("Shape", flare.transform), 0.35f, Yellow, Yellow, PointType.Damaging);
		Build.Add<MovementHomingAngle>(flare, "target", Build.Add<SupportTargetNearestPlayerShip>(flare), "randomSpeed", Speed(5f, 7f),
			"immediateTurn", true, "move", false, "turn", false, "fullTurnTime", 2f);
		Type stage = typeof(MovementProjectileSun).GetNestedType("MovementData", BindingFlags.NonPublic);
		Build.Add<MovementProjectileSun>(flare, "data", Build.Items(stage, Build.New(stage, "distance", 2.5f, "time", 1f), Build.New(stage, "distance", 3.5f, "time", 0.5f)),
			"shakeRadius", 0.1f, "rotationSpeedRad", 1f);
		Explodes(flare, 1.5f);
		Build.Add<ReactionTriggerCollision>(flare, "reactions", new Reaction[] { flare.GetComponent<ReactionExplosion>() });
		Build.Add<ReactionTriggerTimeout>(flare, "reactions", new Reaction[] { flare.GetComponent<ReactionExplosion>() }, "time", 12f);

		GameObject go = Root("Sun", 300);
		Build.Circle(go, 1.2f, Yellow, Orange);
		Build.Add<SpecializedSun>(go, "projectileCount", 5, "projectilePrefab", flare.GetComponent<MovementProjectileSun>());
		Wander(go, 1f);
		return Done(go);
	}

	/// <summary>Stabs its damaging spikes out now and then.</summary>
	static Enemy SpikeyStar()
	{
		GameObject go = Root("SpikeyStar", 200);
		Build.Add<SupportRegularSpikedStar>(go, "polygon", Star(go), "spikeIndizes", new[] { 1 }, "pointDistanceExtended", 2f);
		Build.Add<SpecializedSpikeyStar>(go);
		Wander(go, 1.5f);
		return Done(go);
	}

	/// <summary>Stabs its spikes out while a ship is inside its trigger circle.</summary>
	static Enemy DefensiveStar()
	{
		GameObject go = Root("DefensiveStar", 200);
		Build.Add<SupportRegularSpikedStar>(go, "polygon", Star(go), "spikeIndizes", new[] { 1 }, "pointDistanceExtended", 2f);
		ShapeCircle trigger = Build.Circle(Build.Object("TriggerCircle", go.transform), 1f, Red, null, PointType.Ignore, true);
		Build.Add<SpecializedSpikeyStarDefensive>(go, "triggerCircle", trigger, "triggerRadius", 4f, "shipRadiusMultiplicator", 1f);
		Wander(go, 1f);
		return Done(go);
	}

	static Enemy Swimmer()
	{
		GameObject go = Root("Swimmer", 150);
		Build.Add<SpecializedSwimmingArrowNormal>(go, "polygon", Arrow(go), "extraStartWaitingTime", new BetweenFloat(0, 2),
			"speed", 6f, "preparingTime", 1.5f, "swimmingTime", 2.5f);
		return Done(go);
	}

	static Enemy HomingSwimmer()
	{
		GameObject go = Root("HomingSwimmer", 180);
		Build.Add<SpecializedSwimmingArrowHoming>(go, "polygon", Arrow(go), "extraStartWaitingTime", new BetweenFloat(0, 2),
			"target", Build.Add<SupportTargetBetweenPlayerShips>(go), "timeSeparationOffset", new BetweenFloat(0, 1), "maxPushingAngleDifference", 20f);
		return Done(go);
	}

	/// <summary>Jumps from cover to cover; a cover destroys a net that touches it.</summary>
	static Enemy CoverJumper()
	{
		GameObject cover = Build.Prefab("Cover");
		Build.Add<ShapedIngameEntity>(cover, "damageToPlayerPerSecond", 0f, "ignoreBorder", true, "ignoreBoundingRadius", true);
		Build.Circle(cover, 1.6f, Green, null, PointType.Damaging);
		Build.Add<SupportShrinkingGrowing>(cover, "shrinkTime", 0.5f, "growingTime", 0.5f, "destroyWhenShrinkingComplete", true);

		GameObject go = Root("CoverJumper", 200);
		Build.Add<SpecializedSwimmingArrowCoverJumper>(go, "polygon", Arrow(go), "extraStartWaitingTime", new BetweenFloat(0, 2),
			"target", Build.Add<SupportTargetRandomAtDistance>(go), "coverPrefab", cover.GetComponent<SupportShrinkingGrowing>(),
			"timeToReachTargetPerDistanceUnit", 0.15f, "preparingTime", 1.5f);
		return Done(go);
	}

	/// <summary>A head and body segments (each an enemy) following a random path; the first prefab leads (the creator uses them
	/// in reverse and the traverser puts later slots further ahead), null entries are gaps.</summary>
	static EnemyCreator Snake()
	{
		// More than 5 points per refill: the path samples only (points - 1 - 4 kept back) segments.
		GameObject path = Build.Prefab("SnakePath");
		Build.Add<SplineTraverserRandom>(path, "pointDistance", 0.7f, "speed", 3f, "addPointCount", 8, "extraFollowerPoints", 1,
			"randomPointMinDistance", 2.5f, "randomPointMaxDistance", 5f);
		MovementFollowSpline head = Build.Add<MovementFollowSplineTwoPoint>(Regular(Root("SnakeHead", 100), Green, 1, P(2, 0.8f), P(1, 0.6f), P(1, 0.6f)).gameObject);
		MovementFollowSpline body = Build.Add<MovementFollowSpline>(Build.Circle(Root("SnakeBody", 50), 0.5f, Green).gameObject);
		GameObject go = Build.Prefab("Snake");
		return Build.Add<EnemyCreatorSnake>(go, "splineTraverserPrefab", path.GetComponent<SplineTraverserRandom>(),
			"splineFollowerPrefabs", new[] { head, null, body, null, body, null, body, null, body });
	}

	/// <summary>Shrinks away and reappears elsewhere now and then, and at once when the net touches it.</summary>
	static Enemy Teleporter()
	{
		GameObject go = Root("Teleporter", 200);
		Regular(go, Violet, 4, P(1, 0.9f, PointType.Catchable, 1f), P(1, 0.5f));
		Build.Add<SupportShrinkingGrowing>(go, "shrinkTime", 0.5f, "growingTime", 0.3f);
		BehaviourTeleporter teleporter = Build.Add<BehaviourTeleporter>(go, "disableBehavioursWhileTeleporting", new BehaviourBase[] { Wander(go, 2f) },
			"particleSystemVanish", Particles(go), "particleSystemAppear", Particles(go), "particleSystemTrail", Particles(go), "stayingTime", 3f);
		Build.Add<ReactionTouchedByPlayerNet>(go, "reactions", new Reaction[] { Build.Add<ReactionExecuteTeleport>(go, "teleporter", teleporter) });
		return Done(go);
	}

	static Enemy Ghost()
	{
		GameObject go = Root("Ghost", 150);
		Build.Circle(go, 0.8f, Violet);
		Build.Add<BehaviourGhostlike>(go, "normalTime", 2.5f, "ghostlikeTime", 2f, "extraStartWaitingTime", new BetweenFloat(0, 2));
		Wander(go, 2f);
		return Done(go);
	}

	static Enemy Hider()
	{
		GameObject go = Root("Hider", 150);
		Regular(go, Violet, 6, P(1, 0.8f));
		Build.Add<BehaviourHiding>(go, "visibleTime", 2f, "hiddenTime", 2f, "extraStartWaitingTime", new BetweenFloat(0, 2));
		Wander(go, 2f);
		return Done(go);
	}

	/// <summary>Fades out as a ship comes near: hidden within 3 units, fully seen from 10.</summary>
	static Enemy Shy()
	{
		GameObject go = Root("Shy", 150);
		Regular(go, Violet, 3, P(1, 0.8f), P(1, 0.5f));
		Build.Add<BehaviourHidingFromShips>(go, "hidingDistance", new BetweenFloat(3, 10));
		Wander(go, 2f);
		return Done(go);
	}

	/// <summary>Buds off short-lived replicas (a limited number) that fade once it is gone.</summary>
	static Enemy Replicator()
	{
		GameObject replica = Root("Replica", 50);
		Build.Circle(replica, 0.5f, Green);
		Wander(replica, 2.5f);
		Build.Add<BehaviourDecay>(replica, "lifeTime", 20f, "disappearingTime", 1.5f, "lifeTimeDecayWhenReplicated", 1f,
			"generationStartAlpha", new[] { 0.7f }, "disableBehavioursWhileDisappearing", new BehaviourBase[0]);

		GameObject go = Root("Replicator", 200);
		Regular(go, Green, 3, P(1, 0.9f, PointType.Catchable, 1f));
		Build.Add<BehaviourReplicate>(go, "replicationDelay", new BetweenFloat(3, 5), "prefabToReplicate", replica, "maxReplicationCount", 3,
			"newDirectionForMovements", new Movement[] { Wander(go, 1.5f) });
		return Done(go);
	}

	/// <summary>Copies itself; copies copy themselves, for three generations of two copies each.</summary>
	static Enemy Multiplier()
	{
		GameObject go = Root("Multiplier", 400);
		Regular(go, Green, 4, P(1, 0.7f, PointType.Catchable, 1f));
		Build.Add<BehaviourReplicate>(go, "replicationDelay", new BetweenFloat(2.5f, 4), "maxGenerationCount", 3, "maxReplicationCount", 2,
			"newDirectionForMovements", new Movement[] { Wander(go, 2f) });
		return Done(go);
	}

	/// <summary>Dashes through the net once it holds something; its damaging points break it.</summary>
	static Enemy NetBreaker()
	{
		GameObject go = Root("NetBreaker", 250);
		Regular(go, Red, 2, P(1, 1.1f, PointType.Damaging), P(1, 0.5f, PointType.Damaging));
		Explodes(go, 1.2f).Set("destroyThis", false);
		Build.Add<BehaviourNetBreaker>(go, "startSpeed", 2f, "acceleration", 40f, "enableBehavioursWhileBreaking", new BehaviourBase[0],
			"disableBehavioursWhileBreaking", new BehaviourBase[] { Wander(go, 1.5f) }, "reactionsHitWall", new Reaction[] { go.GetComponent<ReactionExplosion>() },
			"trailRendererCount", 0);
		return Done(go);
	}

	/// <summary>Stretches its body with the distance between the ships.</summary>
	static Enemy Stretcher()
	{
		GameObject go = Root("Stretcher", 200);
		ShapePolygon shape = Build.Polygon(go, new[] { new Vector3(0.8f, 0), new Vector3(0.4f, 0.5f), new Vector3(-0.4f, 0.5f),
			new Vector3(-0.8f, 0), new Vector3(-0.4f, -0.5f), new Vector3(0.4f, -0.5f) }, Yellow);
		Build.Add<BehaviourMatchPlayerLength>(go, "minLength", 3f);
		Build.Add<BehaviourMatchPlayerLengthExecutorShapePolygon>(go, "shape", shape, "startIndexPositive", 1, "startIndexNegative", 4, "changePointsCount", 2);
		Wander(go, 1.5f);
		return Done(go);
	}

	/// <summary>Two parts kept as far apart as the ships and turned across the net (the second part is cloned).</summary>
	static Enemy Twins()
	{
		GameObject go = Build.Prefab("Twins");
		GameObject part = Build.Object("Part", go.transform);
		part.transform.localPosition = new Vector3(0, 1);
		Build.Circle(part, 0.5f, Yellow);
		Build.Add<BehaviourMatchPlayerLengthExecutorMovingParts>(go, "startLength", 1f, "shape1", part.transform); // first: the clone exists before the entity collects its shapes
		MakeEnemy(go, 200);
		Build.Add<BehaviourMatchPlayerLength>(go, "minLength", 2f);
		Build.Add<BehaviourMatchPlayerOrientation>(go, "rotationSpeedDeg", 60f);
		Wander(go, 1.5f);
		return Done(go);
	}

	/// <summary>Turns across the line between the ships.</summary>
	static Enemy Aligner()
	{
		GameObject go = Root("Aligner", 180);
		Build.Polygon(go, new[] { new Vector3(1.4f, 0.25f), new Vector3(1.4f, -0.25f), new Vector3(-1.4f, -0.25f), new Vector3(-1.4f, 0.25f) }, Yellow);
		Build.Add<BehaviourMatchPlayerOrientation>(go, "rotationSpeedDeg", 90f);
		Wander(go, 2f);
		return Done(go);
	}

	/// <summary>Starts flashing after a while and explodes.</summary>
	static Enemy Bomb()
	{
		GameObject go = Root("Bomb", 200);
		Build.Circle(go, 0.7f, Orange, Red);
		Build.Add<ReactionTriggerTimeout>(go, "reactions", new Reaction[] { Warning(go, 2.5f, 2f) }, "time", 10f);
		Wander(go, 1.5f);
		return Done(go);
	}

	/// <summary>Still; flashes and explodes when the net touches it, explodes at once on a ship.</summary>
	static Enemy Mine()
	{
		GameObject go = Root("Mine", 200);
		Regular(go, Red, 8, P(1, 0.7f), P(1, 0.45f));
		Build.Add<ReactionTouchedByPlayerNet>(go, "reactions", new Reaction[] { Warning(go, 3f, 1.5f) });
		Build.Add<ReactionOnPlayerCollisionExplode>(go, "explosionPrefab", explosion, "explosionRadius", 2f);
		return Done(go);
	}

	/// <summary>Hatches inside a damaging bubble that shrinks away.</summary>
	static Enemy Hatchling()
	{
		GameObject bubble = Build.Prefab("SpawnProtection");
		Build.Add<ShapedIngameEntity>(bubble, "damageToPlayerPerSecond", 0f, "ignoreBorder", true, "ignoreBoundingRadius", true);
		Build.Circle(bubble, 2.2f, White, null, PointType.Damaging);
		Build.Add<SupportShrinkingGrowing>(bubble, "shrinkTime", 5f, "destroyWhenShrinkingComplete", true);

		GameObject go = Root("Hatchling", 150);
		Build.Circle(go, 0.6f, White);
		Build.Add<CreatorSpawnProtection>(go, "spawnProtectionPrefab", bubble.GetComponent<SupportShrinkingGrowing>());
		Wander(go, 1.5f);
		return Done(go);
	}

	/// <summary>Stays where the tutorial puts it, for the player to go round with the net; touching it does no harm.</summary>
	static Enemy TutorialEnemy()
	{
		GameObject go = Root("TutorialEnemy", 100);
		Build.Set(go.GetComponent<ShapedIngameEntity>(), "damageToPlayerPerSecond", 0f);
		Build.Circle(go, 0.8f, Green);
		return Done(go);
	}

	// ---- parts ----

	/// <summary>A prefab with Enemy and ShapedIngameEntity.</summary>
	static GameObject Root(string id, int points, bool catchable = true)
	{
		GameObject go = Build.Prefab(id);
		MakeEnemy(go, points, catchable);
		return go;
	}

	static void MakeEnemy(GameObject go, int points, bool catchable = true)
	{
		Build.Add<ShapedIngameEntity>(go);
		Build.Add<Enemy>(go, "points", points, "catchable", catchable, "countForProtection", catchable, "positionChoosingSampleSize", 5);
	}

	static Enemy Done(GameObject go)
	{
		return go.GetComponent<Enemy>();
	}

	static MovementRandom Wander(GameObject go, float speed)
	{
		return Build.Add<MovementRandom>(go, "speed", speed);
	}

	static RandomValueSwitcher Speed(float from, float to)
	{
		return Build.Set(Build.Set(new RandomValueSwitcher(), "values", new BetweenFloat(from, to)), "switchDelay", new BetweenFloat(1, 3));
	}

	static Point P(float anglePercent, float distance, PointType type = PointType.Catchable, float controlPointDistance = 0f)
	{
		return new Point { anglePercentFactor = anglePercent, distance = distance, pointType = type, controlPointDistance = controlPointDistance };
	}

	/// <summary>A regular polygon: the sequence repeated around the centre, clockwise from +x.</summary>
	static ShapeRegularPolygon Regular(GameObject go, Color color, int repetition, params Point[] sequence)
	{
		return Build.Shape<ShapeRegularPolygon>(go, color, null, "sequence", sequence, "sequenceRepetition", repetition, "controlPointDistanceMultiplier", 0.3f);
	}

	static T Set<T>(this T target, string field, object value)
	{
		return Build.Set(target, field, value);
	}

	/// <summary>Six damaging spikes (index 1 of the sequence) between catchable points.</summary>
	static ShapeRegularPolygon Star(GameObject go)
	{
		return Regular(go, Red, 6, P(1, 0.7f), P(1, 1f, PointType.Damaging));
	}

	/// <summary>A swimming arrow: nose, right wing (index 1), tail, left wing (index 3).</summary>
	static ShapeRegularPolygon Arrow(GameObject go)
	{
		return Regular(go, Green, 1, P(3, 1.2f), P(1, 0.9f), P(1, 0.3f), P(3, 0.9f));
	}

	/// <summary>An absolute angle for ShapeRegularPolygon (which counts clockwise in turns).</summary>
	static float Deg(float degrees)
	{
		return -degrees / 360f;
	}

	static Vector3[] Ngon(int count, float radius, float startDeg)
	{
		var points = new Vector3[count];
		for (int i = 0; i < count; i++) {
			float angle = (startDeg - i * 360f / count) * Mathf.Deg2Rad;
			points[i] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
		}
		return points;
	}

	static ParticleSystem Particles(GameObject parent)
	{
		return Build.Particles(Build.Object("Particles", parent.transform));
	}

	/// <summary>A damaging circle that grows to the given radius, stays and fades.</summary>
	static Explosion ExplosionPrefab()
	{
		GameObject go = Build.Prefab("Explosion");
		Build.Add<ShapedIngameEntity>(go, "damageToPlayerPerSecond", 2f);
		ShapeCircle shape = Build.Circle(go, 1f, Orange, Orange, PointType.Damaging);
		return Build.Add<Explosion>(go, "shape", shape, "explodingTime", 0.3f, "stayingTime", 0.3f, "vanishingTime", 0.5f,
			"sizeToIndexList", new[] { 1f, 2f }, "particleSystemExplosion", Particles(go));
	}

	static ReactionExplosion Explodes(GameObject go, float radius)
	{
		return Build.Add<ReactionExplosion>(go, "explosionPrefab", explosion, "explosionRadius", radius);
	}

	/// <summary>Flashes the shape on the object for a while, then explodes.</summary>
	static Reaction Warning(GameObject go, float radius, float time)
	{
		return Build.Add<ReactionExplosionWarningFlashing>(go, "explosion", Explodes(go, radius), "timeTillExplosion", time, "particleSystemWarning", Particles(go));
	}

	/// <summary>A shot: not catchable, damaging, exploding, aimed through its SupportTargetProjectile.</summary>
	static GameObject Projectile(string id, Vector3[] outline)
	{
		GameObject go = Root(id, 0, false);
		Build.Polygon(go, outline, Red, Red, PointType.Damaging);
		Build.Add<SupportTargetProjectile>(go);
		Explodes(go, 1.5f);
		return go;
	}

	/// <summary>A shooter with a two-point muzzle (sequence indices 0 and 1) firing the projectile.</summary>
	static Enemy Gun(SupportTarget target, GameObject projectile)
	{
		GameObject go = target.gameObject;
		ShapeRegularPolygon shape = Regular(go, Orange, 1, P(Deg(15), 1.6f), P(Deg(-15), 1.6f), P(Deg(-60), 1f), P(Deg(-120), 1f), P(Deg(180), 1f), P(Deg(120), 1f), P(Deg(60), 1f))
			.Set("angleTreatmentType", ShapeRegularPolygon.AngleTreatmentType.AbsoluteAngles);
		Type data = typeof(SpecializedShooter).GetNestedType("ShapeData", BindingFlags.NonPublic);
		Build.Add<SpecializedShooter>(go, "projectilePrefab", projectile.GetComponent<SupportTargetProjectile>(), "target", target,
			"shapes", Build.Items(data, Build.New(data, "shape", shape, "muzzleIndizesStart", 0, "muzzleIndizesEnd", 1)), "extraStartWaitingTime", new BetweenFloat(0, 2),
			"projectileStartDistance", 1.8f, "waitTime", 2f, "loadingTime", 1f, "shootingTime", 0.3f, "reloadingTime", 1f, "fullTurnTime", 4f,
			"particleSystemShoot", Particles(go));
		Wander(go, 1f);
		return Done(go);
	}

}
