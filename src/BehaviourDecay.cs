/*
 * Gives an object a limited lifetime: it fades out over the last disappearingTime seconds and is
 * then returned to the pool or destroyed. Replication messages chain copies together. Each copy
 * takes its originator from its replicator, gets a fraction of the original's remaining lifetime
 * and becomes one generation higher, which selects its start alpha. While fading, the listed
 * behaviours are disabled; they are enabled again before the object goes back to the pool.
 */
using UnityEngine;

public class BehaviourDecay : BehaviourBase {
	public Transform Originator { get; private set; }

	protected override void Awake() {
		base.Awake();
		this.shapes = this.GetComponentsInChildren<AbstractShape>();
		this.generation = 0;
		// NaN never equals any value, so the first SetAlphaTo call always applies its alpha.
		this.alphaPercent = float.NaN;
		this.baseAlpha = this.generationStartAlpha[0];
		this.countdown = new Countdown(this.lifeTime);
	}

	/// <summary>
	/// A replicator without decay becomes the originator itself; otherwise its originator is passed
	/// on, so every generation points to the first one.
	/// </summary>
	void OnReplicatedBy(BehaviourReplicate replicator) {
		BehaviourDecay replicatorDecay = replicator.GetComponent<BehaviourDecay>();
		if (replicatorDecay == null) {
			this.Originator = replicator.transform;
		} else {
			this.Originator = replicatorDecay.Originator;
		}
	}

	void OnReplicated(GameObject original) {
		BehaviourDecay originalDecay = original.GetComponent<BehaviourDecay>();
		// An original with 6 s left and the default factor 0.5 gives the copy 3 s; a generation
		// beyond the alpha array uses its last entry.
		this.lifeTime = originalDecay.LifeTimeLeft * this.lifeTimeDecayWhenReplicated;
		this.generation = originalDecay.generation + 1;
		this.alphaPercent  = float.NaN;
		this.baseAlpha = this.generationStartAlpha[Mathf.Min(this.generation, this.generationStartAlpha.Length - 1)];
		this.countdown = new Countdown(this.lifeTime);
		this.RefreshCountdown();
	}

	protected float LifeTimeLeft {
		get {
			return (this.countdown != null ? this.countdown.TimeLeft : this.lifeTime);
		}
	}

	void Update() {
		// Once the originator is destroyed, the remaining time is cut to disappearingTime so the
		// fade starts at once; the TimeLeft check stops this reset from repeating every frame.
		if (this.Originator == null && this.startDisappearingWhenOriginatorDies && this.countdown.TimeLeft > this.disappearingTime) {
			this.countdown.Reset(this.disappearingTime);
		}
		if (this.countdown.Update(this.DeltaTime)) {
			this.countdown.Reset(0.0f);
			this.RemoveMe();
		} else {
			this.RefreshCountdown();
		}
	}

	private void RefreshCountdown() {
		foreach (BehaviourBase behaviour in this.disableBehavioursWhileDisappearing) {
			// The behaviours run only while at least disappearingTime remains.
			behaviour.enabled = (this.countdown.TimeLeft >= this.disappearingTime);
		}

		float targetAlpha = 1.0f;
		if (this.countdown.TimeLeft < this.disappearingTime) {
			// With 0.25 s left and a 1 s disappearing time the alpha is 0.25, which SetAlphaTo
			// multiplies by the generation's base alpha.
			targetAlpha = Mathf.Clamp01(this.countdown.TimeLeft / this.disappearingTime);
		}
		this.SetAlphaTo(targetAlpha);
	}

	private void RemoveMe() {
		if (this.poolManager.IsRegistered(this.gameObject)) {
			// Enabled again so that a reused object starts with these behaviours active.
			foreach (BehaviourBase behaviour in this.disableBehavioursWhileDisappearing) {
				behaviour.enabled = true;
			}
			this.poolManager.AddToPool(this.gameObject);
		} else {
			Destroy(this.gameObject);
		}
	}

	private void SetAlphaTo(float percent) {
		if (this.alphaPercent == percent) {
			return;
		}
		this.alphaPercent = percent;
		foreach (AbstractShape shape in this.shapes) {
			shape.RefreshColors(this.baseAlpha * percent);
		}
	}

	[SerializeField]
	private float lifeTime = 10.0f;
	[SerializeField]
	private float disappearingTime = 1.0f;
	[SerializeField]
	private float lifeTimeDecayWhenReplicated = 0.5f;
	[SerializeField]
	private float[] generationStartAlpha = new float[] { 1.0f };
	[SerializeField]
	private bool startDisappearingWhenOriginatorDies = true;
	[SerializeField]
	private BehaviourBase[] disableBehavioursWhileDisappearing;
	private AbstractShape[] shapes;
	private Countdown countdown;
	private float alphaPercent;
	private float baseAlpha;
	private int generation;
}
