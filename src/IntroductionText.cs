using UnityEngine;
using System.Collections;

public class IntroductionText : MonoBehaviour {
	public string Text {
		get { return GetComponent<TextMesh>().text; }
		set { GetComponent<TextMesh>().text = value; }
	}

	public bool Showing {
		get { 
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

	/// <summary>
	/// No guard here: the visible check runs inside the coroutine, and a running show and hide are
	/// not stopped, so both may write alpha at once; a show hidden during its delay does not fade in.
	/// </summary>
	public void Show() {
		StartCoroutine(ShowText());
	}

	public void Hide() {
		StartCoroutine(HideText());
	}

	private IEnumerator ShowText() {
		if (visible) {
			yield break;
		}
		visible = true;

		// Alpha is reset to 0 before the delay so the text stays hidden while waiting.
		Color color = renderer.material.color;
		color.a = 0;
		renderer.material.color = color;

		yield return new WaitForSeconds(showTimeDelay);
		if (!visible) {
			yield break;
		}

		Countdown countdown = new Countdown(fadeTime);

		while(!countdown.Update()) {
			color.a = countdown.Percent*fullAlpha;
			renderer.material.color = color;
			yield return null;
		}

		color.a = fullAlpha;
		renderer.material.color = color;
	}

	private IEnumerator HideText() {
		if (!visible) {
			yield break;
		}
		visible = false;

		Countdown countdown = new Countdown(fadeTime);
		Color color = renderer.material.color;

		while(!countdown.Update()) {
			// Fades from fullAlpha rather than the current alpha, so hiding mid-fade-in jumps up
			// first.
			color.a = (1 - countdown.Percent) * fullAlpha;
			renderer.material.color = color;
			yield return null;
		}

		color.a = 0;
		renderer.material.color = color;
	}

	public void SetRendererEnabled(bool value) {
		renderer.enabled = value;
	}
}
