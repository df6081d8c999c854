/*
 * Moves a marker along a circle at constant linear speed, glides it smoothly to new slot angles,
 * and fades it out on request. Angle holds the slot. Update advances it each frame and places the
 * marker at that angle times the radius. Vanish blinks the marker before fading it, while
 * VanishImmediately only fades it. Both destroy the object at the end.
 */
using System.Collections;
using UnityEngine;

public class ProtectionCircleMarker : MonoBehaviour {
	[SerializeField]
	private float revolutionsOnRadiusOne = 1;
	[SerializeField]
	private float newTargetAngleInterpolationTime = 1.0f;
	[SerializeField]
	private float vanishDelayTime = 0.5f;
	[SerializeField]
	private float vanishTime = 0.5f;
	[SerializeField]
	private Blinker blinker;

    public float Angle { get { return angle; } private set { angle = value; } }
	public float TotalVanishTime {
		get { return vanishDelayTime + vanishTime; }
	}
	float angle;
	float circleRadius;
	float angleSpeed;
	AbstractShape shape;
	
	float fromAngle;
	float toAngle;
	Countdown interpolationCountdown;

	Countdown vanishCountdown;

	float parentTransparency;
	float transparency;
	
	public void Initialize(float circleRadius, float startAngle, float parentTransparency) {
		shape = GetComponent<AbstractShape>();
		
		this.circleRadius = circleRadius;
		Angle = startAngle;
		// Degrees per second scale inversely with radius, so every circle moves at the same linear
		// speed. For example, 1 revolution on radius 2 gives 180 degrees per second.
		angleSpeed = revolutionsOnRadiusOne / circleRadius * 360.0f;
		
		// Both vanish paths share this single countdown.
		vanishCountdown = new Countdown(vanishTime);
		
		transparency = 1.0f;
		SetParentTransparency(parentTransparency);
		RefreshPosition();
	}
	
	void Update() {
		float addAngle = angleSpeed * Time.deltaTime;
		if (interpolationCountdown == null) {
			Angle += addAngle;
		} else {
			if (interpolationCountdown.Update()) {
				Angle = toAngle + addAngle;
				interpolationCountdown = null;
			} else {
				// Both endpoints advance with the spin, so orbiting continues while the marker
				// glides. LerpAngle takes the shorter way around.
				fromAngle += addAngle;
				toAngle += addAngle;
				Angle = Mathf.LerpAngle(fromAngle, toAngle, interpolationCountdown.Percent);
			}
		}
		RefreshPosition();
	}
	
	void RefreshPosition() {
		transform.localPosition = UnityHelper.CreateVector2AngleDeg(Angle) * circleRadius;
	}
	
	public void Vanish() {
		StopAllCoroutines();
		StartCoroutine(VanishCoroutine());
	}
	
	IEnumerator VanishCoroutine() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		Countdown vanishDelayCountdown = new Countdown(vanishDelayTime);
		// During the delay every child renderer follows the blinker. The renderers are then all
		// re-enabled so the fade is visible.
		while (!vanishDelayCountdown.Update()) {
            blinker.Update();
			foreach (Renderer r in renderers) {
				r.enabled = blinker.On;
			}
			yield return null;
		}
		foreach (Renderer r in renderers) {
			r.enabled = true;
		}
		
		while (!vanishCountdown.Update()) {
			transparency = 1.0f - vanishCountdown.Percent;
			RefreshTransparency();
			yield return null;
		}
		Destroy(gameObject);
	}

	public void VanishImmediately() {
		StopAllCoroutines();
		if (gameObject.activeInHierarchy) {
			StartCoroutine(VanishImmediatelyCoroutine());
		}
	}
	
	IEnumerator VanishImmediatelyCoroutine() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			r.enabled = true;
		}
		
		while (!vanishCountdown.Update()) {
			transparency = 1.0f - vanishCountdown.Percent;
			RefreshTransparency();
			yield return null;
		}
		Destroy(gameObject);
	}
	
	public void SetNewAngle(float newAngle) {
		// Starts a glide from the current angle. A call during an earlier glide restarts it from
		// wherever the marker is at that moment.
		fromAngle = Angle;
		toAngle = newAngle;
		interpolationCountdown = new Countdown(newTargetAngleInterpolationTime);
	}
	
	public void SetParentTransparency(float transparency) {
		parentTransparency = transparency;
		RefreshTransparency();
	}
	
	void RefreshTransparency() {
		shape.RefreshColors(transparency * parentTransparency);
	}
}
