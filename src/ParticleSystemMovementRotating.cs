/*
 * Spins this object about Z in the direction opposite to the rotation delta of the nearest
 * MovementRotating found up the hierarchy.
 */
using UnityEngine;

public class ParticleSystemMovementRotating : MonoBehaviour {
	[SerializeField]
	private float rotationMultiplier = 1.0f;

	MovementRotating movementRotating;
	float angle;

	void Awake() {
		movementRotating = this.GetComponentParentHierachy<MovementRotating>();
	}

	void LateUpdate() {
		angle -= movementRotating.RotationDelta * rotationMultiplier * Time.deltaTime;
		
		transform.eulerAngles = new Vector3(0, 0, angle);
	}
}
