// Stand-in for the Particle Playground asset: the particle handed to particle event delegates.

namespace ParticlePlayground
{
	///<summary>Particle data passed to OnPlaygroundParticle; no event is raised here.</summary>
	public class PlaygroundEventParticle
	{
	}
}
