// Stand-in for the Unity engine: ParticleSystem (particles counted, emitted and aged in scaled time; nothing drawn)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		enum State { Stopped, Playing, Paused }

		[NonSerialized] State state;
		[NonSerialized] bool emitting;
		[NonSerialized] bool playedOnAwake;
		[NonSerialized] float emissionDue;
		[NonSerialized] float time;
		[NonSerialized] List<float> lifeLeft = new List<float>();

		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		/// <summary>
		/// startColor, startSize and startSpeed are only stored here; Unity gives each new particle
		/// these values, but this stub's particles have no color, size or motion.
		/// </summary>
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		/// <summary>
		/// Stored only. Unity seeds the system's random values with it, but this stub draws none.
		/// </summary>
		public uint randomSeed { get; set; }

		public int particleCount { get { return lifeLeft.Count; } }
		public bool isPlaying { get { return state == State.Playing; } }

		// Play, Stop and Pause act on the child systems too, as Unity's do by default.
		public void Play() { ForEach(true, p => p.PlaySelf()); }

		public void Stop()
		{
			ForEach(true, p => {
				p.emitting = false;
				if (p.lifeLeft.Count == 0) {
					p.state = State.Stopped;
				}
			});
		}

		public void Pause() { ForEach(true, p => p.state = State.Paused); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++) {
				lifeLeft.Add(startLifetime);
			}
		}

		/// <summary>
		/// Only the lifetime is kept. Position, velocity, size and color are ignored, whereas Unity
		/// gives the new particle each of them.
		/// </summary>
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { lifeLeft.Add(lifetime); }

		// Fast-forwards by t seconds, then pauses, as Unity does.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			ForEach(withChildren, p => {
				if (restart) {
					p.lifeLeft.Clear();
					p.time = 0f;
					p.state = State.Stopped;
				}
				p.PlaySelf();
				p.Advance(t);
				p.state = State.Paused;
			});
		}

		void PlaySelf()
		{
			if (state == State.Stopped) {
				time = 0f;
			}
			state = State.Playing;
			emitting = true;
		}

		void ForEach(bool withChildren, Action<ParticleSystem> action)
		{
			if (!withChildren) {
				action(this);
				return;
			}
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true)) {
				action(system);
			}
		}

		void Advance(float deltaTime)
		{
			if (state == State.Paused) {
				return;
			}
			for (int i = lifeLeft.Count - 1; i >= 0; i--) {
				lifeLeft[i] -= deltaTime;
				if (lifeLeft[i] <= 0f) {
					lifeLeft.RemoveAt(i);
				}
			}
			if (state != State.Playing) {
				return;
			}
			if (emitting && !loop && time >= duration) {
				emitting = false;
			}
			if (emitting && enableEmission) {
				emissionDue += emissionRate * deltaTime;
				int count = (int)emissionDue;
				emissionDue -= count;
				Emit(count);
			}
			time += deltaTime;
			if (!emitting && lifeLeft.Count == 0) {
				state = State.Stopped;
			}
		}

		// Each frame, after LateUpdate: every particle system on an active GameObject.
		internal static void SimulateAll(float deltaTime)
		{
			foreach (Component component in PlayerLoop.components) {
				if (component is ParticleSystem system && !system.destroyed && system.gameObject.activeInHierarchy) {
					if (!system.playedOnAwake) {
						system.playedOnAwake = true;
						if (system.playOnAwake && system.state == State.Stopped) {
							system.PlaySelf();
						}
					}
					system.Advance(deltaTime);
				}
			}
		}
	}
}
