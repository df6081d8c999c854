// Stand-in for the Particle Playground asset: the particle system component, driving the GameObject's ParticleSystem.
using System.Collections.Generic;
using UnityEngine;

namespace ParticlePlayground
{
	/// <summary>
	/// Emits through the ParticleSystem on the same GameObject (added if missing). Manipulators are
	/// kept as settings; nothing moves particles by them.
	/// </summary>
	public class PlaygroundParticlesC : MonoBehaviour
	{
		///<summary>Colour over each particle's lifetime; new particles get its start colour.</summary>
		public Gradient lifetimeColor = new Gradient();
		///<summary>The manipulators that act on these particles.</summary>
		public List<ManipulatorObjectC> manipulators = new List<ManipulatorObjectC>();

		private ParticleSystem shuriken;

		///<summary>The ParticleSystem that holds the particles, found or added on first use.</summary>
		public ParticleSystem shurikenParticleSystem
		{
			get
			{
				if (shuriken == null)
				{
					shuriken = GetComponent<ParticleSystem>();
					if (shuriken == null)
					{
						shuriken = gameObject.AddComponent<ParticleSystem>();
					}
				}
				return shuriken;
			}
		}

		///<summary>Whether the system emits on its own; Emit calls work either way.</summary>
		public bool emit
		{
			get { return shurikenParticleSystem.enableEmission; }
			set { shurikenParticleSystem.enableEmission = value; }
		}

		///<summary>Emits one particle at the world position, at rest.</summary>
		public void Emit(Vector3 position)
		{
			Emit(position, Vector3.zero);
		}

		///<summary>Emits one particle at the world position with the velocity.</summary>
		public void Emit(Vector3 position, Vector3 velocity)
		{
			ParticleSystem system = shurikenParticleSystem;
			system.Emit(position, velocity, system.startSize, system.startLifetime, lifetimeColor.Evaluate(0));
		}

		///<summary>Brings the ParticleSystem up to date with these settings: the lifetime colour's start becomes its start colour.</summary>
		public void UpdateShuriken()
		{
			shurikenParticleSystem.startColor = lifetimeColor.Evaluate(0);
		}

		///<summary>Makes a manipulator at the transform and adds it to the particles; its type, layers and size are not kept, since nothing moves particles by them.</summary>
		public static ManipulatorObjectC NewManipulatorObject(MANIPULATORTYPEC type, LayerMask affects, Transform manipulatorTransform, float size, float strength, PlaygroundParticlesC playgroundParticles)
		{
			ManipulatorObjectC manipulator = new ManipulatorObjectC();
			manipulator.transform.SetFromTransform(manipulatorTransform);
			manipulator.strength = strength;
			playgroundParticles.manipulators.Add(manipulator);
			return manipulator;
		}
	}
}
