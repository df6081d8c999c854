/*
 * Abstract receiver that BehaviourMatchPlayerLength calls with the player length above its
 * minimum.
 */
using UnityEngine;

public abstract class BehaviourMatchPlayerLengthExecutor : BehaviourBase {
	public abstract void SetLength(float length);
}
