// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts (lifecycle state, coroutines)
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Lifecycle bookkeeping of the player loop (not serialized, not cloned).
		[NonSerialized] internal Messages.Table messages;
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool enableSent;
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(routine); }

		public void StopAllCoroutines() { Coroutines.StopAll(this); }
	}
}
