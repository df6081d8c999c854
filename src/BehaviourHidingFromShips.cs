/*
 * Each LateUpdate finds the distance to the nearest player ship, maps it through the configured
 * ease to an alpha, and applies that alpha to all child shapes and to the trail's start colour. An
 * unchanged alpha is skipped, and OnEnable clears the cached value so that a reused object applies
 * its alpha again.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Fades the enemy as ships approach: fully hidden within hidingDistance.From and fully visible
/// beyond To.
/// </summary>
public class BehaviourHidingFromShips : BehaviourBase {

	protected override void Awake() {
		base.Awake();
		this.shapes = this.GetComponentsInChildren<AbstractShape>();
		if (this.particleSystemTrail != null) {
			this.particleSystemDefaultColor = this.particleSystemTrail.startColor;
		}
	}

	void OnEnable() {
		// NaN matches no value, so the first alpha after enabling is always applied.
		this.previouslySetPercent = float.NaN;
	}

	protected void LateUpdate() {
		this.UpdateAlpha();
	}

	private void UpdateAlpha() {
		// LINQ's Min throws on an empty sequence, so this needs at least one player ship.
		float distance = this.entityManager.PlayerShips.Min(ship => Vector2.Distance(ship.transform.position, this.transform.position));
		// Assumes To is greater than From; with the defaults, a distance of 6 gives (6-2)/8 = 0.5.
		float alphaPercent = Mathf.Clamp01((distance - this.hidingDistance.From) / this.hidingDistance.Range);
		float targetAlpha = Ease.ChangeFloat(this.hidingEase, alphaPercent, 0.0f, 1.0f);
		this.SetAlphaTo(targetAlpha);
	}

	private void SetAlphaTo(float percent) {
		if (percent == this.previouslySetPercent) {
			return;
		}
		this.previouslySetPercent = percent;
		foreach (AbstractShape shape in this.shapes) {
			shape.RefreshColors(percent);
		}
		if (this.particleSystemTrail != null) {
			this.particleSystemTrail.startColor = UnityHelper.ChangeAlpha(this.particleSystemDefaultColor, this.particleSystemDefaultColor.a * percent);
		}
	}

	[SerializeField]
	private EaseType hidingEase;
	[SerializeField]
	private BetweenFloat hidingDistance = new BetweenFloat(2.0f, 10.0f);
	[SerializeField]
	private ParticleSystem particleSystemTrail;
	private AbstractShape[] shapes;
	private float previouslySetPercent;
	private Color particleSystemDefaultColor;
}
