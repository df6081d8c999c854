/*
 * Gives a player ship one collision point, sweeps that point along the ship's movement each
 * physics step, and turns the ship and its net anchor each frame. FixedUpdate asks
 * CollisionManager for entities hit between the previous and current positions, notifies them, and
 * keeps the hurting ones until CollisionsResolved clears them. That set drives TakingDamage, which
 * starts damage particles and, in LateUpdate, a red blink tied to the player's blink phase.
 * Initialize must supply the Player before the first FixedUpdate, and ResetPosition or OnEnable
 * stop a jump from being swept as movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerShip : MonoBehaviour, IIngameEntity {
	[SerializeField] private Transform netAnchor;

	[SerializeField] private TurnDirection turnDirection;
	/// <summary>
	/// Degrees per second the TowardsMouse mode may turn; infinity removes the limit.
	/// </summary>
	[SerializeField] private float turnDirectionTowardsMouseMaxSpeed = 360;
	/// <summary>
	/// Between the start and end distances the mouse-facing rotation is blended toward the
	/// away-from-center rotation; below the end distance only the latter is used.
	/// </summary>
	[SerializeField] private float turnDirectionTowardsMouseDockStartDistance = 7;
	[SerializeField] private float turnDirectionTowardsMouseDockEndDistance = 3;
	/// <summary>
	/// Rotational symmetry of the ship shape: rotations 360/sides apart look the same.
	/// </summary>
	[SerializeField] private int turnDirectionShipSides = 3;

	[SerializeField] private float radius;
	[SerializeField] private float damageBlinkingTime = 1;
	[SerializeField] private Renderer[] damageBlinkingRenderers;
	
	[Space]
	[SerializeField] private int newDamageParticleSpawnCount = 20;
	[SerializeField] private ParticleSystem particleSystemDamage;	
	[SerializeField] private ParticleSystem particleSystemDeath;

	[Space]
	[SerializeField] private ParticleSystem particleSystemComboActive;	
	[SerializeField] private ParticleSystem particleSystemComboEnded;
	[SerializeField] private int comboParticlesRatePerLevel;


	private CollisionManager collisionManager;
	private GuiManager guiManager;
	/// <summary>
	/// Hurting entities hit since the last CollisionsResolved call.
	/// </summary>
	private HashSet<ICollidableIngameEntity> unresolvedCollidedHurtingEntities;
	/// <summary>
	/// Start of the segment swept in the next FixedUpdate.
	/// </summary>
	private Vector3 previousPosition;
	private bool takingDamage;
	private Player player;
	private int _currentCombo;

	private Countdown damageBlinkerCountdown;
	private bool _damageBlinkerShowingDamage;

	public IngameEntityPoint IngameEntityPoint { get; private set; }
	public IEnumerable<ICollidableIngameEntity> UnresolvedCollidedHurtingEntities {
		get { return unresolvedCollidedHurtingEntities; }
	}


	private enum TurnDirection {
		AwayFromCenter,
		TowardsMovementDirection,
		TowardsMouse
	}


	void Awake() {
		collisionManager = SingletonMonoBehaviour<CollisionManager>.Instance;
		guiManager = SingletonMonoBehaviour<GuiManager>.Instance;

		IngameEntityPoint = new IngameEntityPoint(this, 0, 0);
		unresolvedCollidedHurtingEntities = new HashSet<ICollidableIngameEntity>();

		// Unparented so played particles stay in the world instead of following the ship;
		// TakingDamage teleports the damage system to the ship.
		particleSystemDamage.transform.parent = null;
		particleSystemDeath.transform.parent = null;

		damageBlinkerCountdown = new Countdown(damageBlinkingTime);
		// Starts expired so the ship does not blink on spawn.
		damageBlinkerCountdown.TimeLeft = 0;
	}


	public void Initialize(Player player) {
		this.player = player;

		player.EventDied += PlayerOnEventDied;
	}

	void Start() {
		collisionManager.RegisterPoint(IngameEntityPoint);
		previousPosition = transform.position;
	}



	void OnEnable() {
		// Re-syncs the processed point and the sweep start so that re-enabling does not sweep from
		// the old position.
		IngameEntityPoint.LastProcessedWorldPosition = IngameEntityPoint.WorldPosition;
		previousPosition = transform.position;
	}


	void OnDisable() {
		unresolvedCollidedHurtingEntities.Clear();
		if(particleSystemDamage != null) {
			particleSystemDamage.Stop();
		}
	}


	void FixedUpdate() {
		// Sweeps the whole segment moved since the last step, so a fast ship cannot skip over
		// entities; null means no hits.
		List<ICollidableIngameEntity> colliders = collisionManager.CheckCollision(previousPosition, transform.position);
		if(colliders != null) {
			foreach(ICollidableIngameEntity entity in colliders) {
				entity.CollidingWithPlayer(this);

				if(entity.DamageToPlayerPerSecond > 0) {
					unresolvedCollidedHurtingEntities.Add(entity);
				}
			}
		}

		// Entities stay in the set until CollisionsResolved, so damage lasts across steps until
		// then; invincibility suppresses it.
		TakingDamage = !player.IsInvincible && unresolvedCollidedHurtingEntities.Count > 0;

		previousPosition = transform.position;
	}


	public void CollisionsResolved() {
		unresolvedCollidedHurtingEntities.Clear();
	}
	

	void LateUpdate() {
		// Any other mode keeps the current z rotation.
		float turnZ = transform.eulerAngles.z;

		switch(turnDirection) {
			case TurnDirection.AwayFromCenter:
				turnZ = GetTurnRotationAwayFromCenter();
				break;

			case TurnDirection.TowardsMovementDirection:
				turnZ = GetTurnRotationTowardsMovementDirection();
				break;

			case TurnDirection.TowardsMouse:
				turnZ = GetTurnRotationTowardsMouse();
				break;
		}

		transform.eulerAngles = new Vector3(0, 0, turnZ);


		// rotate net anchor
		if(player.Net != null && player.Net.Created) {
			IngameEntityPoint.NetData netData = IngameEntityPoint.PartOfNets[player.Net];
			// The ship at the chain's start has a next point; the ship at its end has only a
			// previous point.
			IngameEntityPoint netPoint = netData.NextNetPoint ?? netData.PreviousNetPoint;
			Vector2 directionToPoint = netPoint.WorldPosition - (Vector2)transform.position;
			// A zero-length direction gives no facing, so the anchor keeps its last rotation.
			if(directionToPoint.sqrMagnitude > 0) {
				netAnchor.right = directionToPoint;
			}
		} else {
			netAnchor.localRotation = Quaternion.identity;
		}


		// blink red material
		if(TakingDamage) {
			// While damage lasts the countdown is held at full; blinking continues for
			// damageBlinkingTime after damage ends.
			damageBlinkerCountdown.Reset();
		}
		
		if(damageBlinkerCountdown.TimeLeft > 0) {
			damageBlinkerCountdown.Update();
			DamageBlinkerShowingDamage = player.DamageBlinkerOn;
		} else if (DamageBlinkerShowingDamage && !player.DamageBlinkerOn) {
			DamageBlinkerShowingDamage = false;
		}
	}

	private float GetTurnRotationAwayFromCenter() {
		// The first ship faces opposite the player's right axis; the others face along it.
		return UnityHelper.GetAngleDeg(player.transform.right * (player.PlayerShips[0] == this ? -1 : 1));
	}

	private float GetTurnRotationTowardsMovementDirection() {
		return UnityHelper.GetAngleDeg(player.transform.right * (player.DirectionSwapped ? -1 : 1)) - 90;
	}


	private float GetTurnRotationTowardsMouse() {
		
		float targetShipDistance = player.TargetShipDistance;
		if(guiManager.MousePositionIngameWorld.HasValue && targetShipDistance > turnDirectionTowardsMouseDockEndDistance) {
			
			float oldZ = transform.rotation.eulerAngles.z;

			float newZ = UnityHelper.GetAngleDeg(guiManager.MousePositionIngameWorld.Value - (Vector2) transform.position) - 90;
			newZ = GetClosestShipRotation(newZ, oldZ);

			if(targetShipDistance < turnDirectionTowardsMouseDockStartDistance) {
				// Example: start 7, end 3 and distance 5 give a factor of 0.5, halfway between the
				// two rotations.
				float dockFactor = Mathf.InverseLerp(turnDirectionTowardsMouseDockStartDistance, turnDirectionTowardsMouseDockEndDistance, targetShipDistance);
				newZ = Mathf.LerpAngle(newZ, GetClosestShipRotation(GetTurnRotationAwayFromCenter(), oldZ), dockFactor);
			}

			if(!float.IsInfinity(turnDirectionTowardsMouseMaxSpeed)) {
				// Example: at 360°/s and a 0.02 s frame the ship turns at most 7.2°.
				newZ = Mathf.MoveTowardsAngle(oldZ, GetClosestShipRotation(newZ, oldZ), turnDirectionTowardsMouseMaxSpeed * Time.deltaTime);
			}

			return newZ;
		} else {
			return GetTurnRotationAwayFromCenter();
		}		
	}

	/// <summary>
	/// Steps valueZ by 360/sides until it lies within half a step of referenceZ. Example with 3
	/// sides: 200 is 170° from 10 and 320 is 50° away, within 60°, so 320 is returned. Only the
	/// value and the next two steps are tried; if none fits, the value after a third step is
	/// returned.
	/// </summary>
	private float GetClosestShipRotation(float valueZ, float referenceZ) {
		float maxDelta = 180f / turnDirectionShipSides;
		for(int i = 0; i < 3; i++) {
			if(Mathf.Abs(Mathf.DeltaAngle(valueZ, referenceZ)) <= maxDelta) {
				return valueZ;
			}
			valueZ += 360f / turnDirectionShipSides;
		}
		return valueZ;
	}
	
	
	

	private bool DamageBlinkerShowingDamage {
		get { return _damageBlinkerShowingDamage; }
		set {
			if(_damageBlinkerShowingDamage == value) {
				return;
			}

			_damageBlinkerShowingDamage = value;

			foreach(Renderer renderer in damageBlinkingRenderers) {
				// Reading Renderer.material gives each renderer its own material instance; colors
				// change only when the state flips.
				renderer.material.color = _damageBlinkerShowingDamage ? Color.red : Color.white;
			}
		}
	}

	public void MoveTo(Vector2 position) {
		transform.position = (Vector3) position + player.Offset;
	}

	public Vector2 GetPointWorldPosition(int shapeIndex, int pointIndex) {
		if(shapeIndex != 0 || pointIndex != 0) {
			// The ship exposes a single point, shape 0 index 0; any other index throws.
			throw new System.ArgumentException(shapeIndex + "|" + pointIndex);
		}
		return transform.position;
	}

	public PointType GetPointType(int shapeIndex, int pointIndex) {
		return PointType.Ignore;
	}

	public float Radius {
		get { return radius; }
	}

	public bool TakingDamage {
		get { return takingDamage; }
		set {
			if(takingDamage == value) {
				return;
			}
			takingDamage = value;

			// Emits a burst of newDamageParticleSpawnCount at the ship, then keeps emitting until
			// damage stops.
			if(takingDamage) {
				UnityHelper.Teleport(particleSystemDamage, transform.position);
				particleSystemDamage.Emit(newDamageParticleSpawnCount);
				particleSystemDamage.Play();
			} else {
				particleSystemDamage.Stop();
			}
		}
	}

	Transform IIngameEntity.transform {
		get { return transform; }
	}


	public Player Player {
		get { return player; }
	}

	private void PlayerOnEventDied(Player player) {
		UnityHelper.PlayParticleSystem(particleSystemDeath, transform.position);
		TakingDamage = false;
		// Death ends the blinking at once instead of letting the countdown run out.
		damageBlinkerCountdown.TimeLeft = 0;
	}


	public void PointAddedToNet(PlayerNet net) {
		// nothing to do here
	}

	public void PointRemovedFromNet(PlayerNet net) {
		// nothing to do here
	}


	public int CurrentCombo {
		get { return _currentCombo; }
		set {
			bool previousCombo = _currentCombo > 0;
			_currentCombo = value;

			bool newCombo = _currentCombo > 0;

			if(newCombo) {
				// Example: a rate of 5 per level at combo 3 sets the emission rate to 15.
				particleSystemComboActive.emissionRate = comboParticlesRatePerLevel*_currentCombo;
			}

			// Particles start or stop only when the combo moves between zero and a positive value.
			if(previousCombo != newCombo) {
				if(newCombo) {
					UnityHelper.PlayParticleSystem(particleSystemComboActive);
				} else {
					UnityHelper.StopParticleSystem(particleSystemComboActive);
					UnityHelper.PlayParticleSystem(particleSystemComboEnded);
				}
			}
		}
	}

	public void ResetPosition() {
		// Call after a teleport so the jump is neither swept for collisions nor taken as processed
		// motion.
		previousPosition = transform.position;
		IngameEntityPoint.LastProcessedWorldPosition = IngameEntityPoint.WorldPosition;
	}
}
