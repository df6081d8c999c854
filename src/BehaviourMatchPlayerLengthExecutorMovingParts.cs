/*
 * Moves two shapes outward from the centre along fixed directions, so that their spacing follows
 * the length passed to SetLength. If no second shape is assigned, the first enable clones the
 * first shape, rotates the clone 180 degrees and mirrors its local position through the parent's
 * origin.
 */
using UnityEngine;

public class BehaviourMatchPlayerLengthExecutorMovingParts : BehaviourMatchPlayerLengthExecutor {
	void OnEnable() {
		// Runs only once, so re-enabling never creates a second clone.
		if (this.initialized) {
			return;
		}
		this.initialized = true;

		if (this.shape2 == null) {
			this.shape2 = UnityHelper.InstantiateGameObject<Transform>(this.shape1, this.shape1.transform.position, Quaternion.Euler(0.0f, 0.0f, 180.0f));
			this.shape2.transform.parent = this.shape1.transform.parent;
			Vector3 shape2Position = this.shape2.transform.localPosition;
			shape2Position.x *= -1;
			shape2Position.y *= -1;
			this.shape2.transform.localPosition = shape2Position;
		}
		// The directions come from the starting local positions; a shape at the local origin gives
		// a zero direction and never moves.
		this.shape1Direction = (Vector2)this.shape1.localPosition.normalized;
		this.shape2Direction = (Vector2)this.shape2.localPosition.normalized;
	}

	public override void SetLength(float length) {
		// Each shape takes half the length: length 6 with startLength 2 puts each shape 5 units
		// from the centre.
		float halfLength = length * 0.5f;
		this.shape1.transform.localPosition = this.shape1Direction * (this.startLength + halfLength);
		this.shape2.transform.localPosition = this.shape2Direction * (this.startLength + halfLength);
	}

	[SerializeField]
	private float startLength;
	[SerializeField]
	private Transform shape1;
	[SerializeField]
	private Transform shape2;
	private Vector2 shape1Direction;
	private Vector2 shape2Direction;
	private bool initialized;
}
