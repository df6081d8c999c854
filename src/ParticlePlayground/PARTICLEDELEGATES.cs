using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Particle event delegate.</summary>
	public delegate void OnPlaygroundParticle(PlaygroundEventParticle particle);
}
