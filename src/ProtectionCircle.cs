/*
 * Draws a circle around a target with markers that orbit it, one for each protecting entity.
 * SetMarkerCount adds or removes markers. When an entity is removed, its marker blinks and fades,
 * and particles sampled from that entity's visible splines fly into the marker. Once no markers
 * remain, the circle either destroys itself or fades through vanishCountdown. The circle's alpha
 * is its own fade multiplied by the parent shape's transparency, which reaches every marker
 * through SetParentTransparency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ParticlePlayground;
using UnityEngine;

public class ProtectionCircle : MonoBehaviour {
	[SerializeField]
	private float offsetZ = -2.0f;
	[SerializeField]
	private ProtectionCircleMarker markerPrefab;
	[SerializeField]
	private Transform specialGlow;
	[SerializeField]
	private float vanishTime = 0.5f;
	[SerializeField]
	private bool vanishInstantlyOnLastEnemyKilled = true;
	[SerializeField]
	private PlaygroundParticlesC particlesFromDeadEnemyPrefab;
	[SerializeField]
	private BetweenFloat particlesSpeed = new BetweenFloat(5.0f, 15.0f);
	[SerializeField]
	private BetweenInt shapeParticlesTotalNumberOfParticlesPerLength = new BetweenInt(8, 14);
	[SerializeField]
	private BetweenFloat shapeParticlesAngleOffset = new BetweenFloat(0.0f, 180.0f);
	[SerializeField]
	private float attractCountdownTime = 2.0f;
	[SerializeField]
	private float particleSystemFullRunTime = 5.0f;
	[SerializeField]
	private float particlesZ = -3.0f;
	[SerializeField]
	private BetweenFloat strength;
	[SerializeField]
	private EaseType strengthEase;
	[SerializeField]
	private float addEndStrengthByDistance;
	[SerializeField]
	private float attractWaitingTime;
	
	AbstractShape parentShape;
	ShapeCircle shape;

    List<ProtectionCircleMarker> markers;
	int effectiveMarkerCount;
	int highestMarkerCount;

	Countdown vanishCountdown;
	List<PlaygroundParticlesC> attractedParticles = new List<PlaygroundParticlesC>();

	float radius;
	float transparency;
	float parentTransparency;

	/// <summary>
	/// Must be called once after instantiation; the other methods use the shape, markers and radius
	/// set here.
	/// </summary>
	public void Initialize(Transform target, float radius, int markerCount) {
		this.radius = radius;

		transparency = 1.0f;
		parentShape = target.GetComponentInChildren<AbstractShape>();
        if (parentShape.IgnoreShape) {
            // If the first shape found is flagged IgnoreShape, the first non-ignored shape under
            // the target is used instead.
            parentShape = target.GetComponentsInChildren<AbstractShape>().First(s => !s.IgnoreShape);
        }
		parentShape.EventRefreshedColorAlpha += OnParentShapeRefreshedColorAlpha;
		parentTransparency = parentShape.EffectiveTransparency;

		transform.parent = target;
		transform.localPosition = new Vector3(0, 0, offsetZ);
		shape = GetComponent<ShapeCircle>();
		shape.Scale = radius;
		shape.Refresh();
		RefreshTransparency();
		
		// The glow's Z scale acts as its base size. For example, a Z scale of 1.2 with radius 3
		// gives a uniform scale of 3.6.
		specialGlow.localScale = Vector3.one * specialGlow.localScale.z * radius;
		
		effectiveMarkerCount = markerCount;
		highestMarkerCount = markerCount;
		markers = new List<ProtectionCircleMarker>();
		// Markers start evenly spaced. For example, 4 markers sit at 0, 90, 180 and 270 degrees.
		float angleOffset = 360.0f / markerCount;
		for (int i = 0; i < markerCount; i++) {
			ProtectionCircleMarker newMarker = UnityHelper.InstantiateGameObject(markerPrefab, transform.position, default(Quaternion));
			newMarker.transform.parent = transform;
			newMarker.Initialize(radius, angleOffset * i, parentTransparency);
			markers.Add(newMarker);
		}
	}

	void OnDisable() {
		if (parentShape != null) {
			parentShape.EventRefreshedColorAlpha -= OnParentShapeRefreshedColorAlpha;
		}
	}

	void OnDestroy() {
		// Particles whose coroutine was stopped (by Vanish or by this end) would stay in the scene.
		foreach (PlaygroundParticlesC particles in attractedParticles) {
			if (particles != null) {
				Destroy(particles.gameObject);
			}
		}
	}

	void Update() {
		if (vanishCountdown != null) {
			// When the countdown ends in instant-vanish mode, the circle is only made fully
			// transparent and the countdown cleared. Otherwise the object is destroyed. Until it
			// ends, alpha falls linearly from 1 to 0.
			if (vanishCountdown.Update()) {
				if (vanishInstantlyOnLastEnemyKilled) {
					vanishCountdown = null;
					transparency = 0.0f;
					RefreshTransparency();
				} else {
					Destroy(gameObject);
				}
			} else {
				transparency = 1.0f - vanishCountdown.Percent;
				RefreshTransparency();
			}
		}
	}

	void LateUpdate() {
		// Resets the rotation after the parent has moved, so the circle never inherits the
		// target's rotation.
		transform.rotation = Quaternion.identity;
	}

	void Vanish() {
		StopAllCoroutines();
		foreach (ProtectionCircleMarker marker in markers) {
            marker.VanishImmediately();
		}
		markers.Clear();
		vanishCountdown = new Countdown(vanishTime);
	}

	public void SetMarkerCount(int count, ICatchableEntity removedEntity) {
		// Once vanishing has begun, marker count changes are ignored.
		if (vanishCountdown != null) {
			return;
		}
		while (effectiveMarkerCount > count) {
			RemoveMarker(removedEntity);
			// Only the first removed marker gets the entity, so only one particle burst is made
			// per call.
			removedEntity = null;
		}
		while (effectiveMarkerCount < count) {
			AddMarker();
		}

		UpdateMarkerPositions();
	}

	void UpdateMarkerPositions() {
		if (markers.Count > 0) {
			float firstAngle = markers[0].Angle;
			// Spacing uses the highest count ever reached, not the current count. So after
			// dropping from 4 to 3 markers they stay 90 degrees apart from the first marker's
			// angle and do not spread out to 120.
			float angleOffset = 360.0f / highestMarkerCount;
			for (int i = 0; i < markers.Count; i++) {
				markers[i].SetNewAngle(firstAngle + i * angleOffset);
			}
		}
	}

	void RemoveMarker(ICatchableEntity removedEntity) {
        if (effectiveMarkerCount == 0) {
            return;
        }
		effectiveMarkerCount--;
		// Reaching zero in instant-vanish mode starts the fade at once, so it runs during the
		// marker's own vanish delay.
		if (vanishInstantlyOnLastEnemyKilled && effectiveMarkerCount == 0) {
			vanishCountdown = new Countdown(vanishTime);
		}

        // Coroutines cannot start on an inactive object. There the count still drops, but no
        // marker vanishes or is removed.
        if (gameObject.activeInHierarchy) {
		    StartCoroutine(RemoveMarkerCoroutine(removedEntity));
        }
	}

	IEnumerator RemoveMarkerCoroutine(ICatchableEntity removedEntity) {
		// Chooses the oldest marker not yet vanishing, because list entries leave only after the
		// delay. For example, with 4 markers and two quick removals, effective counts 3 then 2
		// give indices 0 then 1.
		ProtectionCircleMarker marker = markers[markers.Count - effectiveMarkerCount - 1];
		marker.Vanish();
		if (removedEntity != null && particlesFromDeadEnemyPrefab != null) {
			CreateAttractParticles(marker, removedEntity);
		}
		yield return new WaitForSeconds(markerPrefab.TotalVanishTime);
		// The front entry is removed, as the earliest scheduled vanish finishes first.
		markers.RemoveAt(0);
		UpdateMarkerPositions();
		if (markers.Count == 0) {
			if (vanishInstantlyOnLastEnemyKilled) {
				Destroy(gameObject);
			} else {
				Vanish();
			}
		}
	}

	void CreateAttractParticles(ProtectionCircleMarker marker, ICatchableEntity targetEntity) {
		foreach (AbstractShape shape in targetEntity.transform.GetComponentsInChildren<AbstractShape>().Where(shape => !shape.IgnoreShape)) {
			RageSpline shapeRageSpline = shape.GetComponent<RageSpline>();
			if (!shapeRageSpline.Visible) {
				continue;
			}

			StartCoroutine(AttractParticles(marker, shapeRageSpline));
		}
	}

	IEnumerator AttractParticles(ProtectionCircleMarker marker, RageSpline shapeRageSpline) {
		PlaygroundParticlesC particles = UnityHelper.InstantiateGameObject(particlesFromDeadEnemyPrefab);
		attractedParticles.Add(particles);
	
		// Particle count is the spline length times a random density. For example, length 2 with
		// density 10 gives 20 samples; a fractional product is rounded up by the loop.
		float particleCount = shapeRageSpline.GetLength() * shapeParticlesTotalNumberOfParticlesPerLength.RandomInclusive;
		List<Vector3> positions = new List<Vector3>();
		Vector3 totalPosition = Vector3.zero;
		// Positions are sampled evenly along the spline by normalized parameter i / particleCount in
		// [0, 1).
		for (int i = 0; i < particleCount; i++) {
			Vector3 position = shapeRageSpline.GetPositionWorldSpace(i / particleCount);
			position.z += particlesZ;
			positions.Add(position);
			totalPosition += position;
		}
		// Centroid of the sampled points, used as the burst origin and for the distance to the
		// marker.
		totalPosition /= positions.Count;
		
		yield return null;
		yield return null;
		
		Color lineColor = shapeRageSpline.GetOutlineColor1();
		// Overwrites the first two colour keys of the prefab's lifetime gradient and keeps its
		// alpha keys, so the prefab gradient must hold at least two colour keys.
		GradientColorKey[] colorKeys = particles.lifetimeColor.colorKeys;
		GradientAlphaKey[] alphaKeys = particles.lifetimeColor.alphaKeys;
		colorKeys[0].color = lineColor;
		colorKeys[1].color = lineColor;
		particles.lifetimeColor.SetKeys(colorKeys, alphaKeys);
		
		// The attractor's end strength grows linearly with the distance from the burst centre to
		// the marker.
		float strengthEndOffset = addEndStrengthByDistance * Vector2.Distance(totalPosition, marker.transform.position);
		
		foreach (Vector3 position in positions) {
			Vector2 relativeToOrigin = totalPosition - position;
			// Each particle is first aimed at the centroid at a random speed. The next step keeps
			// that speed and turns the direction by a random angle to either side.
			Vector2 speedVector = relativeToOrigin.normalized * particlesSpeed.Random;
			float speed = speedVector.magnitude;
			float angle = speedVector.GetAngleDeg();
			speedVector = UnityHelper.CreateVector2AngleDeg(angle + shapeParticlesAngleOffset.Random * MathUtil.RandomSign) * speed;
			particles.Emit(position, speedVector);
		}
		
		yield return new WaitForSeconds(attractWaitingTime);
		
		LayerMask mask = new LayerMask();
		// int.MaxValue sets every layer bit except the sign bit, so the manipulators affect all
		// layers from 0 to 30.
		mask.value = int.MaxValue;
		// The attractor pulls the particles toward the marker's transform. The property
		// manipulator set to Death removes the particles that reach the marker.
		ManipulatorObjectC manipulatorAttractor = PlaygroundParticlesC.NewManipulatorObject(MANIPULATORTYPEC.Attractor, mask, marker.transform, 100, strength.From, particles);
		ManipulatorObjectC manipulatorDeath = PlaygroundParticlesC.NewManipulatorObject(MANIPULATORTYPEC.Property, mask, marker.transform, 3, strength.From, particles);
		manipulatorDeath.property.type = MANIPULATORPROPERTYTYPEC.Death;
		
		Countdown countdown = new Countdown(attractCountdownTime);
		while (countdown.TimeLeft > 0) {
			countdown.Update();
			// Strength eases from strength.From to the distance-adjusted end over
			// attractCountdownTime.
			manipulatorAttractor.strength = countdown.PercentLerp(strength.From, strength.To + strengthEndOffset, strengthEase);
			yield return null;
		}
		
		// Waits out the rest of the full run time. For example, 5 - 2 - 0 leaves 3 seconds before
		// the system is destroyed.
		yield return new WaitForSeconds(particleSystemFullRunTime - attractCountdownTime - attractWaitingTime);
		Destroy(particles.gameObject);
	}

	void AddMarker() {
		ProtectionCircleMarker newMarker = UnityHelper.InstantiateGameObject(markerPrefab, transform.position, default(Quaternion));
		newMarker.transform.parent = transform;
		newMarker.Initialize(radius, 0.0f, parentTransparency);
		markers.Add(newMarker);
		effectiveMarkerCount++;
		// Keeps the spacing base from falling below the current number of markers.
		highestMarkerCount = Mathf.Max(highestMarkerCount, markers.Count);
	}
	
	void OnParentShapeRefreshedColorAlpha(float percent) {
		SetParentTransparency(percent);
	}
	
	/// <summary>
	/// Stores the value so markers added later start with it, and passes it to the current markers.
	/// </summary>
	public void SetParentTransparency(float transparency) {
		parentTransparency = transparency;
		foreach (ProtectionCircleMarker marker in markers) {
			marker.SetParentTransparency(transparency);
		}
		RefreshTransparency();
	}
	
	void RefreshTransparency() {
		// Final alpha is the product of both factors. For example, a fade of 0.5 under a parent at
		// 0.8 gives 0.4.
		shape.RefreshColors(transparency * parentTransparency);
	}
}
