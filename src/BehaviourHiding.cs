/*
 * Once entities are moving, runs an endless cycle over the child shapes and the optional trail:
 * visible, fading out, hidden, fading in. A sound plays as each fade begins. The first visible
 * phase is lengthened by a value interpolated from the time shift offset. Start and pool
 * reactivation launch the coroutine. Countdowns run on DeltaTime, so a frozen entity holds its
 * phase.
 */
using System.Collections;
using UnityEngine;

public class BehaviourHiding : BehaviourBase {
	protected override void Awake() {
		base.Awake();
		this.shapes = this.GetComponentsInChildren<AbstractShape>();
		this.countdown = new Countdown(0.0f);
		if (this.particleSystemTrail != null) {
			this.particleSystemDefaultColor = this.particleSystemTrail.startColor;
		}
	}

	void Start() {
		this.beginningWaitingTimeModifier = this.extraStartWaitingTime.Lerp(this.TimeShiftOffset);
		this.StartCoroutine(this.StateMachineUpdate());
	}

	protected virtual void OnPoolReactivate() {
		this.Start();
	}

	/// <summary>
	/// A stop while hidden or fading shows the enemy again.
	/// </summary>
	protected virtual void OnDisable() {
		this.StopAllCoroutines();
		this.SetAlphaTo(1.0f);
	}

	private IEnumerator StateMachineUpdate() {
		while (!this.entityManager.EntitiesMoving) {
			yield return null;
		}

		while (true) {
			this.countdown.Reset(this.visibleTime + this.beginningWaitingTimeModifier);
			// The extra delay applies only to the first visible phase.
			this.beginningWaitingTimeModifier = 0.0f;
			while (!this.countdown.Update(this.DeltaTime)) {
				yield return null;
			}
			if (this.SoundsEnabled) {
				this.sfxManager.PlayEnemyHiddenDisappear(this.sfxIndex, this.transform.position.x);
			}
			this.countdown.Reset(this.hidingTime);
			while (!this.countdown.Update(this.DeltaTime)) {
				// The fade-out uses the complement of Percent and the fade-in uses Percent
				// directly, so the two fades mirror each other.
				this.SetAlphaTo(1.0f - this.countdown.Percent);
				yield return null;
			}

			// The loop exits on the frame the countdown completes without setting alpha for that
			// frame, so the end value is set explicitly here and after the fade-in.
			this.SetAlphaTo(0.0f);
			this.countdown.Reset(this.hiddenTime);
			while (!this.countdown.Update(this.DeltaTime)) {
				yield return null;
			}
			if (this.SoundsEnabled) {
				this.sfxManager.PlayEnemyHiddenAppear(this.sfxIndex, this.transform.position.x);
			}
			this.countdown.Reset(this.appearingTime);
			while (!this.countdown.Update(this.DeltaTime)) {
				this.SetAlphaTo(this.countdown.Percent);
				yield return null;
			}

			this.SetAlphaTo(1.0f);
		}
	}

	private void SetAlphaTo(float percent) {
		foreach (AbstractShape shape in this.shapes) {
			shape.RefreshColors(percent);
		}
		if (this.particleSystemTrail != null) {
			// The trail alpha is scaled from its default alpha rather than replaced: a default of
			// 0.8 at percent 0.5 gives 0.4.
			this.particleSystemTrail.startColor = UnityHelper.ChangeAlpha(this.particleSystemDefaultColor, this.particleSystemDefaultColor.a * percent);
		}
	}

	[SerializeField]
	private float visibleTime = 1.0f;
	[SerializeField]
	private float hidingTime = 1.0f;
	[SerializeField]
	private float hiddenTime = 1.0f;
	[SerializeField]
	private float appearingTime = 1.0f;
	[SerializeField]
	private BetweenFloat extraStartWaitingTime;
	[SerializeField]
	private int sfxIndex = -1;
	[SerializeField]
	private ParticleSystem particleSystemTrail;
	private AbstractShape[] shapes;
	private Countdown countdown;
	private float beginningWaitingTimeModifier;
	private Color particleSystemDefaultColor;
}
