// Stand-in for the Unity engine: Renderer, MeshRenderer, TrailRenderer (nothing is drawn; state is kept)
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[NonSerialized] bool ownsMaterial;
		Material shared;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; ownsMaterial = false; }
		}

		// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!ownsMaterial || shared == null) {
					shared = shared == null ? new Material((Shader)null) : new Material(shared) { name = shared.name + " (Instance)" };
					ownsMaterial = true;
				}
				return shared;
			}
			set { shared = value; ownsMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}
}
