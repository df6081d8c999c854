/*
 * Base for enemy behaviours. Awake caches the singleton managers, the Enemy on the same object,
 * and the IMovingEntity found on the object or, failing that, up the parent hierarchy. Subclasses
 * time themselves with DeltaTime, which is zero while the relevant entity is frozen, and use proxy
 * members that forward to the Enemy. Overrides of Awake need to call base.Awake, because every
 * cached field is filled there.
 */
using UnityEngine;

public class BehaviourBase : MonoBehaviour {
	public IMovingEntity IngameEntityFrozenOverride { get; set; }
	protected EnemyManager enemyManager;
	protected EntityManager entityManager;
	protected ScreenManager screenManager;
	protected SfxManager sfxManager;
	protected PoolManager poolManager;
	protected IMovingEntity ingameEntity;
	protected IMovingEntity parentIngameEntity;
	private EffectsManager effectsManager;
	protected Enemy enemy;

	protected virtual void Awake() {
		this.ingameEntity = UnityHelper.GetComponentByInterface<IMovingEntity>(this);
		// The entity on the object itself wins; the parent hierarchy is searched only when it has
		// none.
		this.parentIngameEntity = this.ingameEntity ?? UnityHelper.GetComponentParentHierachyByInterface<IMovingEntity>(this);
		this.enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
		this.entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		this.screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
		this.sfxManager = SingletonMonoBehaviour<SfxManager>.Instance;
		this.poolManager = SingletonMonoBehaviour<PoolManager>.Instance;
		this.enemy = this.GetComponent<Enemy>();
		// The effects manager is optional and may stay null, which SetScreenShake checks for.
		this.effectsManager = SingletonMonoBehaviour<EffectsManager>.InstanceOptional;
	}

	protected float DeltaTime { get { return (this.ShouldBePaused ? 0.0f : this.entityManager.EntityDeltaTime); } }

	/// <summary>
	/// With neither an override nor a parent entity, the behaviour counts as paused, so DeltaTime
	/// is 0 and countdowns driven by it never advance.
	/// </summary>
	private bool ShouldBePaused {
		get {
			bool shouldBePaused = true;
			if (this.IngameEntityFrozenOverride != null) {
				shouldBePaused = this.IngameEntityFrozenOverride.Frozen;
			} else if (this.parentIngameEntity != null) {
				shouldBePaused = this.parentIngameEntity.Frozen;
			}
			return shouldBePaused;
		}
	}

	public void SetScreenShake(float duration, float power) {
		if (this.effectsManager != null) {
			this.effectsManager.SetScreenShake(duration, power);
		}
	}

	protected Enemy.InitializationData CreateInitializationDataCopy() {
		// Keeps this enemy's group id and time shift offset, so a spawned enemy joins the current
		// group.
		return new Enemy.InitializationData(this.ingameEntity.FullAssignedArea, this.ingameEntity.AreaBorder, this.enemy.GroupId, this.enemy.TimeShiftOffset, this.enemy.Mode);
	}

	protected Enemy.InitializationData CreateInitializationDataNextGroup() {
		// Takes a fresh group id from the enemy manager and a zero time shift offset instead.
		return new Enemy.InitializationData(this.ingameEntity.FullAssignedArea, this.ingameEntity.AreaBorder, this.enemyManager.GetNextGroupId(), 0, this.enemy.Mode);
	}

	/// <summary>
	/// Needs an Enemy on the same object, as do the proxy members below.
	/// </summary>
	protected void Remove() {
		this.enemy.Remove();
	}

	#region Proxy
	protected float TimeShiftOffset { get { return this.enemy.TimeShiftOffset; } }
	protected bool SoundsEnabled { get { return this.enemy.SoundsEnabled; } }

	protected int Points { get { return this.enemy.Points; } set { this.enemy.Points = value; } }

	protected int ProtectedFromCatchCounter { get { return this.enemy.ProtectedFromCatchCounter; } set { this.enemy.ProtectedFromCatchCounter = value; } }
	#endregion
}
