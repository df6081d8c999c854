// Stand-in for the Particle Playground asset: a manipulator and its property and transform holders.
using System;
using UnityEngine;

namespace ParticlePlayground
{
	///<summary>A force or property zone acting on particles around a transform.</summary>
	[Serializable]
	public class ManipulatorObjectC
	{
		public bool enabled = true;
		public float strength;
		public ManipulatorPropertyC property = new ManipulatorPropertyC();
		public PlaygroundTransformC transform = new PlaygroundTransformC();
	}

	///<summary>What a property manipulator changes on the particles it reaches.</summary>
	[Serializable]
	public class ManipulatorPropertyC
	{
		public MANIPULATORPROPERTYTYPEC type;

		///<summary>Makes the particles seek the surface of the object's mesh; nothing moves particles here, so it is not kept.</summary>
		public void SetMeshTarget(GameObject gameObject)
		{
		}
	}

	///<summary>The scene transform a manipulator sits at.</summary>
	[Serializable]
	public class PlaygroundTransformC
	{
		public Transform transform;

		public void SetFromTransform(Transform transform)
		{
			this.transform = transform;
		}
	}
}
