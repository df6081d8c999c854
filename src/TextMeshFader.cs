/*
 * Fades this object's material alpha over time, using the component's enabled flag as the running
 * state. FadeTo activates the object and turns on Update, which lerps the color until the
 * countdown ends. At the end of a fade, or on SetTo, the object is deactivated exactly when alpha
 * is 0. Awake must run before either call.
 */
using UnityEngine;

public class TextMeshFader : MonoBehaviour {
	private Material material;
	private Countdown countdown;
	private Color colorFrom;
	private Color colorTo;

	void Awake() {
		material = renderer.material;
		countdown = new Countdown(0);
		enabled = false;
	}

	public void SetTo(float alpha) {
		material.color = material.color.ChangeAlpha(alpha);
		enabled = false;
		// Alpha 0 deactivates the object; any other value activates it.
		gameObject.SetActive(alpha != 0);
	}

	public void FadeTo(float time, float alpha) {
		gameObject.SetActive(true);
		countdown.Reset(time);
		// A fade starts from the current color, so calling it mid-fade continues smoothly from
		// there.
		colorFrom = material.color;
		colorTo = colorFrom.ChangeAlpha(alpha);
		enabled = true;
	}

	void Update () {
		if (countdown.Update()) {
			material.color = colorTo;
			enabled = false;
			gameObject.SetActive(material.color.a != 0);
		} else {
			material.color = Color.Lerp(colorFrom, colorTo, countdown.Percent);
		}
	}
}
