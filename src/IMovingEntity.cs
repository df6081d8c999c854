/*
 * Contract for an entity that moves and rotates inside a rectangular area. Moves can be tested,
 * limited per call or instant, and rotation is in degrees. Ghost and frozen switches are included,
 * plus events for hitting solids, hitting the player, and starting or ending net contact.
 */
using UnityEngine;
using System;

public interface IMovingEntity
{
	float BoundingRadius { get; }

	Rect UseableArea { get; }

	event Action EventCollidedWithSolid;
	event Action<PlayerShip> EventCollidedWithPlayer;
	event PlayerNetDelegate EventTouchedByNetStarted;
	event PlayerNetDelegate EventTouchedByNetEnded;
	bool MoveTo(Vector2 target);
	void RotateTowardsDeg(float targetAngleDeg, float maxDegDelta);
	bool Move(Vector2 delta);
	void TeleportTo(Vector2 target);
	bool Ghostlike { get; set; }
	bool MoveTowards(Vector2 target, float maxDelta);
	bool HasReachedAngleDeg(float targetAngleDeg);
	float RotationDeg { get; set; }
	bool TestMove(Vector2 delta);
	void RotateDegCCW(float angleDeg);
	Rect FullAssignedArea { get; }
	float AreaBorder { get; }
	bool TouchesAnyNet { get; }
	float EffectRadius { get; }
	bool Frozen { get; set; }
}
