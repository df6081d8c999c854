/*
 * Each press of Q moves the entity to the next serialized position through MoveTo, wrapping from
 * the last position back to the first.
 */
using UnityEngine;

public class DebugMovementInstant : MonoBehaviour {
	void Awake() {
		this.ingameEntity = UnityHelper.GetComponentByInterface<IMovingEntity>(this);
		// Starting at -1 makes the first press go to index 0.
		this.currentIndex = -1;
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Q)) {
			this.currentIndex = (this.currentIndex + 1) % this.positions.Length;
			this.ingameEntity.MoveTo(this.positions[this.currentIndex]);
		}
	}

	[SerializeField]
	private Vector2[] positions;
	private int currentIndex;
	private IMovingEntity ingameEntity;
}
