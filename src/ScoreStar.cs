/*
 * A score star made of an outer body that scales in and out and an inner star that spins, grows
 * and takes on the active color. ScoreStarPool first calls SetStatic on a template to fix the
 * inner star's look and strip the shape components; clones of it are then driven by Appear,
 * ShowStar and Disappear, each running a coroutine with its own Countdown. Appear must come first,
 * because it lazily creates the material and countdowns that the other two use. Update spins the
 * inner star from Appear until Disappear finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreStar : MonoBehaviour {
	[SerializeField]
	private float appearTime = 0.2f;
	[SerializeField]
	private float disappearTime = 0.2f;

	[SerializeField]
	private Transform starTransform;
	[SerializeField]
	private Transform ringTransform;

	[SerializeField]
	private Color colorPrefilled = Color.white;
	[SerializeField]
	private Color colorActive = Color.yellow;

	[SerializeField]
	private AnimationCurve appearCurveScale;
	[SerializeField]
	private AnimationCurve disappearCurveScale;

	[SerializeField]
	private float starRotationSpeed;
	[SerializeField]
	private float starAppearTime = 1;
	[SerializeField]
	private AnimationCurve starAppearCurveScale;

	public enum State {
		Empty,
		Active,
		Prefilled
	}

	private SfxManager sfxManager;

	/// <summary>
	/// Chooses which sound ShowStarCoroutine plays.
	/// </summary>
	private bool prefilled;

	private Material starMaterial;
	// Serialized so that a clone of a pool template, whose star SetStatic may have zeroed, keeps
	// the template's default scale.
	[HideInInspector]
	[SerializeField]
	private Vector3 starDefaultScale;

	private Countdown appearCountdown;
	private Countdown disappearCountdown;
	private Countdown starAppearCountdown;

	private Vector3 defaultScale;
	private bool starShowing;
	private bool animationsInitialized;

	public State StaticState { get; set; }

	public float AppearTime { get { return appearTime; } }

	void Awake() {
		starShowing = false;
		defaultScale = transform.localScale;
		// A zero value means no scale came through serialization, so the star's current scale is
		// captured instead.
		if (starDefaultScale == Vector3.zero) {
			starDefaultScale = starTransform.localScale;
		}
	}

	void Update() {
		if (starShowing) {
			// The angle comes from Time.time rather than being accumulated, so at any moment all
			// spinning stars share the same phase: speed times elapsed seconds.
			starTransform.localEulerAngles = new Vector3(0, 0, starRotationSpeed * Time.time);
		}
	}

	private void InitializeAnimations() {
		animationsInitialized = true;

		sfxManager = SfxManager.Instance;

		Renderer[] renderers = starTransform.GetComponentsInChildren<Renderer>();

		// Reading renderers[0].material makes a material instance. Sharing it with the remaining
		// renderers lets a single color write tint this star's whole inner star. At least one
		// renderer is required.
		starMaterial = renderers[0].material;

		for(int i = 1; i < renderers.Length; i++) {
			renderers[i].sharedMaterial = starMaterial;
		}

		appearCountdown = new Countdown(appearTime);
		disappearCountdown = new Countdown(disappearTime);
		starAppearCountdown = new Countdown(starAppearTime);
	}

	public void SetStatic(State state) {
		if (state == State.Empty) {
			// An empty star hides its inner star by zero scale rather than by deactivation.
			starTransform.localScale = Vector3.zero;
		} else {
			Color color = (state == State.Active) ? colorActive : colorPrefilled;
			starTransform.localScale = starDefaultScale;
			starTransform.GetComponent<AbstractShape>().RefreshColors(color, null, null);
		}

		StaticState = state;

		// Remove shape related mesh stuff. We want to reference these meshes during runtime through
		// the pool (to limit the mesh calculating with splines), and not use the meshes related to the
		// shape, which can be anything depending on the vertices and mesh configuration from the editor.
		foreach (var item in GetComponentsInChildren<GlowCopyParentShape>()) {
			DestroyImmediate(item);
		}
		foreach (var item in GetComponentsInChildren<AbstractShape>()) {
			DestroyImmediate(item);
		}

		// Each filter receives its own copy of its current mesh before the spline component on
		// that object is destroyed, so the geometry stays fixed and is copied along with the
		// template.
		foreach (var filter in GetComponentsInChildren<MeshFilter>()) {
			Mesh mesh = (Mesh)Instantiate(filter.sharedMesh);
			DestroyImmediate(filter.GetComponent<RageSpline>());
			filter.sharedMesh = mesh;
		}
	}

	public void Appear(bool prefilled, float delay) {
		if (!animationsInitialized) {
			InitializeAnimations();
		}
		this.prefilled = prefilled;

		// A prefilled star starts fully sized in the prefilled color. Otherwise it starts at zero
		// scale in a transparent active color, so ShowStar both grows it and fades it in.
		if (prefilled) {
			starTransform.localScale = starDefaultScale;
			starMaterial.color = colorPrefilled;
		} else {
			starTransform.localScale = Vector3.zero;
			starMaterial.color = colorActive.ChangeAlpha(0);
		}

		starShowing = true;

		StartCoroutine(AppearCoroutine(delay));
	}

	public IEnumerator AppearCoroutine(float delay) {
		appearCountdown.Reset();
		// The body always restarts from zero scale, whatever scale it had before.
		transform.localScale = Vector3.zero;

		Vector3 lerpFromScale = transform.localScale;

		// The delay is counted down by deltaTime once per frame; for example, 0.25 s at 60 fps
		// takes about 15 frames.
		while (delay > 0.0f) {
			delay -= Time.deltaTime;
			yield return null;
		}

		while (appearCountdown.TimeLeft > 0.0f) {
			appearCountdown.Update();
			// The unclamped lerp lets curve values above 1 overshoot defaultScale; a curve value
			// of 1.2 gives 120% size.
			transform.localScale = UnityHelper.Vector3LerpUnclamped(lerpFromScale, defaultScale, appearCurveScale.Evaluate(appearCountdown.Percent));
			yield return null;
		}
	}

	public void Disappear(float delay) {
		StartCoroutine(DisappearCoroutine(delay));
	}

	public IEnumerator DisappearCoroutine(float delay) {
		disappearCountdown.Reset(disappearTime);
		// The shrink starts from the scale at the moment Disappear was called, which is captured
		// before the delay.
		Vector3 lerpFromScale = transform.localScale;

		while (delay > 0.0f) {
			delay -= Time.deltaTime;
			yield return null;
		}

		while (disappearCountdown.TimeLeft > 0.0f) {
			disappearCountdown.Update();
			transform.localScale = UnityHelper.Vector3LerpUnclamped(lerpFromScale, Vector3.zero, disappearCurveScale.Evaluate(disappearCountdown.Percent));
			yield return null;
		}

		// Cleared only after the shrink ends, so the inner star keeps spinning while it shrinks.
		starShowing = false;
	}
	
	public void ShowStar(float delay, float? starPercentNumberForSound = null) {
		StartCoroutine(ShowStarCoroutine(delay, starPercentNumberForSound));
	}

	public IEnumerator ShowStarCoroutine(float delay, float? starPercentNumberForSound) {
		starAppearCountdown.Reset(starAppearTime);
		Vector3 starLerpFromScale = starTransform.localScale;
		Color starLerpFromColor = starMaterial.color;

		while (delay > 0.0f) {
			delay -= Time.deltaTime;
			yield return null;
		}

		// The sound plays after the delay and only when a number is given; prefilled selects which
		// clip is used.
		if (starPercentNumberForSound != null) {
			if (prefilled) {
				sfxManager.PlayScoreStarPrefilledAppeared(starPercentNumberForSound.Value);
			} else {
				sfxManager.PlayScoreStarNewAppeared(starPercentNumberForSound.Value);
			}
		}

		while (starAppearCountdown.TimeLeft > 0.0f) {
			starAppearCountdown.Update();
			float percent = starAppearCountdown.Percent;
			// For a prefilled star already at default scale, only the color moves, from
			// colorPrefilled toward colorActive. For a new star, scale grows from zero and alpha
			// rises from 0. The color check stops updates once the color equals colorActive.
			if (starLerpFromScale != starDefaultScale) {
				starTransform.localScale = UnityHelper.Vector3LerpUnclamped(starLerpFromScale, starDefaultScale, starAppearCurveScale.Evaluate(percent));
			}
			if (starMaterial.color != colorActive) {
				starMaterial.color = Color.Lerp(starLerpFromColor, colorActive, percent);
			}
			yield return null;
		}
	}
}
