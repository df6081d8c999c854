// Stand-in for the Unity engine: coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame) and their scheduler
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine }

		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Wait wait;
		internal int waitFrame;
		internal double waitUntil;
		internal Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) {
				throw new NullReferenceException("routine is null");
			}
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine);
			running.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void Stop(Coroutine coroutine)
		{
			if (coroutine != null) {
				coroutine.done = true;
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in running) {
				if (coroutine.owner == (object)owner) {
					coroutine.done = true;
				}
			}
		}

		internal static void Clear() { running.Clear(); }

		// Runs the coroutine up to its next yield and notes what it waits for.
		static void Step(Coroutine coroutine)
		{
			while (!coroutine.done) {
				IEnumerator top = coroutine.stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					Finish(coroutine);
					return;
				}
				if (coroutine.done) {
					return;
				}
				if (!moved) {
					coroutine.stack.Pop();
					if (coroutine.stack.Count == 0) {
						Finish(coroutine);
						return;
					}
					continue;
				}
				object yielded = top.Current;
				coroutine.waitFrame = Time.frameCount;
				switch (yielded) {
					case IEnumerator nested:
						coroutine.stack.Push(nested);
						continue;
					case Coroutine other:
						if (other.done) {
							continue;
						}
						coroutine.wait = Coroutine.Wait.Routine;
						coroutine.waitFor = other;
						return;
					case WaitForSeconds seconds:
						coroutine.wait = Coroutine.Wait.Seconds;
						coroutine.waitUntil = Time.timeExact + seconds.seconds;
						return;
					case WaitForEndOfFrame _:
						coroutine.wait = Coroutine.Wait.EndOfFrame;
						return;
					// Unity resumes only once the download ends, possibly many frames later; here
					// the whole frame waits for it.
					case WWW www:
						// Deterministic: the request is awaited here, the coroutine resumes next frame.
						www.WaitUntilDone();
						coroutine.wait = Coroutine.Wait.NextFrame;
						return;
					default:
						coroutine.wait = Coroutine.Wait.NextFrame;
						return;
				}
			}
		}

		static void Finish(Coroutine coroutine)
		{
			coroutine.done = true;
			foreach (Coroutine waiting in running.ToArray()) {
				if (!waiting.done && waiting.wait == Coroutine.Wait.Routine && waiting.waitFor == coroutine) {
					Step(waiting);
				}
			}
		}

		static bool Ready(Coroutine coroutine)
		{
			if (coroutine.done) {
				return false;
			}
			switch (coroutine.wait) {
				case Coroutine.Wait.NextFrame: return Time.frameCount > coroutine.waitFrame;
				case Coroutine.Wait.Seconds: return Time.frameCount > coroutine.waitFrame && Time.timeExact >= coroutine.waitUntil;
				case Coroutine.Wait.Routine: return coroutine.waitFor.done;
				default: return false;
			}
		}

		internal static void ResumeAfterUpdate()
		{
			foreach (Coroutine coroutine in running.ToArray()) {
				if (Ready(coroutine)) {
					Step(coroutine);
				}
			}
			running.RemoveAll(c => c.done);
		}

		internal static void ResumeAtEndOfFrame()
		{
			foreach (Coroutine coroutine in running.ToArray()) {
				if (!coroutine.done && coroutine.wait == Coroutine.Wait.EndOfFrame) {
					Step(coroutine);
				}
			}
			running.RemoveAll(c => c.done);
		}
	}
}
