/*
 * Fades a group of child renderers in and out as one, and pulses the fill alpha of one polygon.
 * Show and Hide each stop any running fade and start a coroutine that flips `visible` at once. The
 * fade then lerps from the current alpha, so reversing mid-fade carries on from where it was.
 * Update runs the pulse whatever the visibility. Awake sets every renderer to alpha 0, so the
 * controls start hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroductionControls : MonoBehaviour {
	[SerializeField]
	private ShapePolygon blinkingShape;
	[SerializeField]
	private AnimationCurve blinkingCurve;
	[SerializeField]
	private float blinkingSpeed;

	public bool Showing {
		get { 
			// True from the moment Show is called, including during its delay, but only while the
			// object is active in the hierarchy.
			return gameObject.activeInHierarchy && visible;
		}
	}

	[SerializeField]
	private float showTimeDelay = 4;
	[SerializeField]
	private float fadeTime = 1.0f;
	[SerializeField]
	private float fullAlpha = 1.0f;
	private bool visible;

	private Renderer[] renderers;
	private float currentAlpha;

	private float blinkingTime;
	private float blinkingTimeTarget;

	void Awake() {
		renderers = GetComponentsInChildren<Renderer>();
		SetAlpha(0);
		blinkingTime = 0;
		blinkingTimeTarget = 1;
	}

	void Update() {
		if (blinkingShape == null) {
			return;
		}
		// blinkingTime ping-pongs between 0 and 1: on reaching the target, the target becomes 1
		// minus itself. With blinkingSpeed 2, each half cycle takes 0.5 s, and the curve maps that
		// time to alpha.
		blinkingTime = Mathf.MoveTowards(blinkingTime, blinkingTimeTarget, Time.deltaTime * blinkingSpeed);
		if (blinkingTime == blinkingTimeTarget) {
			blinkingTimeTarget = 1 - blinkingTimeTarget;
		}
		blinkingShape.RefreshColors(null, blinkingShape.DefaultFillColor.ChangeAlpha(blinkingCurve.Evaluate(blinkingTime)), null);
	}

	public void Show() {
		if (visible) {
			return;
		}
		// Stopping the opposite fade means only one coroutine writes alpha at a time.
		StopAllCoroutines();
		StartCoroutine(ShowGameObjects());
	}

	public void Hide() {
		if (!visible) {
			return;
		}
		StopAllCoroutines();
		StartCoroutine(HideGameObjects());
	}

	private IEnumerator ShowGameObjects() {
		visible = true;

		yield return null;

		float startAlpha = currentAlpha;

		// The delay applies only when showing; hiding starts fading at once.
		if (showTimeDelay > 0) {
			yield return new WaitForSeconds(showTimeDelay);
		}

		Countdown countdown = new Countdown(fadeTime);

		while(!countdown.Update()) {
			SetAlpha(Mathf.Lerp(startAlpha, fullAlpha, countdown.Percent));
			yield return null;
		}
		SetAlpha(fullAlpha);
	}

	private IEnumerator HideGameObjects() {
		visible = false;

		yield return null;

		float startAlpha = currentAlpha;

		Countdown countdown = new Countdown(fadeTime);

		while(!countdown.Update()) {
			// Runs from startAlpha at percent 0 down to 0 at percent 1. For example, with
			// startAlpha 0.6 and percent 0.5 this gives 0.3.
			SetAlpha(Mathf.Lerp(0, startAlpha, 1 - countdown.Percent));
			yield return null;
		}
		SetAlpha(0);
	}

	public void SetRendererEnabled(bool value) {
		foreach (Renderer renderer in renderers) {
			renderer.enabled = value;
		}
	}

	private void SetAlpha(float alpha) {
		currentAlpha = alpha;
		// The color is white plus alpha, so it replaces any tint the materials had.
		// renderer.material works on a per-renderer material instance.
		Color color = new Color(1, 1, 1, currentAlpha);
		foreach (Renderer renderer in renderers) {
			renderer.material.color = color;
		}
	}
}
