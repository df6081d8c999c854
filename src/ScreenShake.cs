/*
 * Computes a decaying random camera offset and Z roll for a shake. StartShake sets the timer, and
 * Update must be called every frame to count it down in real time and pick new random values.
 */
using System;
using UnityEngine;

[Serializable]
public class ScreenShake {
	[SerializeField]
	private float duration;
	[SerializeField]
	private float power;
	[SerializeField]
	private EaseType powerEase;
	[SerializeField]
	private float powerToAngleConversion = 10.0f; // 1 power = 10 degrees
	
	private float countdown;
	private Vector3 currentOffset;
	private Quaternion currentRotation;
	
	public float Power {
		get { return power; }
		set { power = value; }
	}
	
	public float Duration {
		get { return duration; }
	}

	public Vector3 CurrentOffset {
		// When inactive, the offset and rotation read as zero and identity, whatever was stored
		// last.
		get { return Active ? currentOffset : Vector3.zero; }
		private set { currentOffset = value; }
	}

	public Quaternion CurrentRotation {
		get { return Active ? currentRotation : Quaternion.identity; }
		set { currentRotation = value; }
	}

	public bool HasPower {
		get { return power > 0; }
	}

	public float CurrentPower {
		// Peak power is scaled by the eased fraction of time left, so the shake weakens as the
		// countdown runs out.
		get { return Active ? Ease.ChangeFloat(powerEase, PercentLeft, 0, 1, 1) * power : 0; }
	}

	public float PercentLeft {
		get { return Active ? countdown / duration : 0; }
	}

	public bool Active {
		get { return countdown > 0; }
	}
	
	public void Update() {
		// Paused time freezes the shake. Otherwise the countdown uses real delta time, which
		// ignores any other time scale.
		if (Time.timeScale == 0) {
			return;
		}
	
		if (countdown > 0) {
			countdown -= UnityHelper.RealDeltaTime;
			if (countdown <= 0) {
				countdown = 0;
				CurrentOffset = Vector3.zero;
			} else {
				UpdateOffset();
			}
		}
	}
	
	public void StartShake() {
		StartShake(duration);
	}
	
	public void StartShake(float newDuration) {
		duration = newDuration;
		countdown = newDuration;
		UpdateOffset();
	}
	
	void UpdateOffset() {
		float power = CurrentPower;
		CurrentOffset = UnityEngine.Random.insideUnitCircle * power;

		// For example, a current power of 0.5 gives an offset inside a 0.5-radius circle and a
		// roll between -5 and 5 degrees.
		float angleRange = power * powerToAngleConversion;
		CurrentRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-angleRange, angleRange));
	}
}
