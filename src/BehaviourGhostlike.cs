/*
 * Once entities are moving, cycles the entity endlessly between a normal phase and a ghostlike
 * phase, playing sounds and recolouring an optional trail at each switch. The first normal phase
 * is lengthened by a value interpolated from the enemy's time shift offset. Start and pool
 * reactivation both launch the coroutine, and OnDisable stops it. Phase countdowns use DeltaTime,
 * so a frozen entity holds its current phase.
 */
using System.Collections;
using UnityEngine;

public class BehaviourGhostlike : BehaviourBase {
	protected override void Awake() {
		base.Awake();
		this.countdown = new Countdown(0.0f);
		if (this.particleSystemTrail != null) {
			// The default trail colour is captured once, before any phase changes it.
			this.particleSystemDefaultColor = this.particleSystemTrail.startColor;
			this.particleSystemGhostlikeColor = SingletonMonoBehaviour<VisualSettings>.Instance.GhostlikeColorParticles;
		} 
	}

	void Start() {
		this.beginningWaitingTimeModifier = this.extraStartWaitingTime.Lerp(this.TimeShiftOffset);
		this.StartCoroutine(this.StateMachineUpdate());
	}

	protected virtual void OnPoolReactivate() {
		// A reused object runs the Start logic again, which recomputes the start delay and
		// launches a new cycle.
		this.Start();
	}

	/// <summary>
	/// Stops the loop, which otherwise continues after the object goes back to the pool, and ends an
	/// intangible phase with it.
	/// </summary>
	protected virtual void OnDisable() {
		this.StopAllCoroutines();
		this.ingameEntity.Ghostlike = false;
		if (this.particleSystemTrail != null) {
			this.particleSystemTrail.startColor = this.particleSystemDefaultColor;
		}
	}

	private IEnumerator StateMachineUpdate() {
		while (!this.entityManager.EntitiesMoving) {
			yield return null;
		}

		while (true) {
			this.countdown.Reset(this.normalTime + this.beginningWaitingTimeModifier);
			// The extra start delay applies only to the first normal phase.
			this.beginningWaitingTimeModifier = 0.0f;
			while (!this.countdown.Update(this.DeltaTime)) {
				yield return null;
			}
			this.ingameEntity.Ghostlike = true;
			if (this.SoundsEnabled) {
				this.sfxManager.PlayEnemyGhostlikeOn(this.sfxIndex, this.transform.position.x);
			}
			this.countdown.Reset(this.ghostlikeTime);
			if (this.particleSystemTrail != null) {
				this.particleSystemTrail.startColor = this.particleSystemGhostlikeColor;
			}
			while (!this.countdown.Update(this.DeltaTime)) {
				yield return null;
			}
			this.ingameEntity.Ghostlike = false;
			if (this.SoundsEnabled) {
				this.sfxManager.PlayEnemyGhostlikeOff(this.sfxIndex, this.transform.position.x);
			}
			if (this.particleSystemTrail != null) {
				this.particleSystemTrail.startColor = this.particleSystemDefaultColor;
			}
		}
	}

	[SerializeField]
	private float normalTime = 1.0f;
	[SerializeField]
	private float ghostlikeTime = 1.0f;
	[SerializeField]
	private BetweenFloat extraStartWaitingTime;
	[SerializeField]
	private int sfxIndex = -1;
	[SerializeField]
	private ParticleSystem particleSystemTrail;
	private Countdown countdown;
	private float beginningWaitingTimeModifier;
	private Color particleSystemDefaultColor;
	private Color particleSystemGhostlikeColor;
}
