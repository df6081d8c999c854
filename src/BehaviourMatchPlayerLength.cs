/*
 * Reads the first player's ship distance at Start and on every physics step. It subtracts
 * minLength, clamping at zero, and passes the result to each length executor that was enabled on
 * this object at Start. Changes smaller than 0.1 are dropped.
 */
using System.Linq;
using UnityEngine;

public class BehaviourMatchPlayerLength : BehaviourBase {
	private void Start() {
		// Only executors enabled at this moment are kept; any enabled later never receive lengths.
		this.executors = this.GetComponents<BehaviourMatchPlayerLengthExecutor>().Where(executor => executor.enabled).ToArray();
		this.player = this.entityManager.Players[0];
		if (this.player != null) {
			this.Length = this.player.ActualShipDistance;
		}
	}

	private void FixedUpdate() {
		if (this.player == null) {
			return;
		}
		this.Length = this.player.ActualShipDistance;
	}

	private float Length {
		get {
			return this.length;
		}
		set {
			// With the default minLength of 4, a ship distance of 10 is passed on as 6.
			value = Mathf.Max(0, value - this.minLength);
			// The starting length is NaN, so this comparison is false and the first value always
			// gets through.
			if (Mathf.Abs(this.length - value) < 0.1f) {
				return;
			}
			this.length = value;
			foreach (BehaviourMatchPlayerLengthExecutor executor in this.executors) {
				executor.SetLength(this.length);
			}
		}
	}

	[SerializeField]
	private float minLength = 4.0f;
	private float length = float.NaN;
	private Player player;
	private BehaviourMatchPlayerLengthExecutor[] executors;
}
