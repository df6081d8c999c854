using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the velocity bending types.</summary>
	public enum VELOCITYBENDINGTYPEC
	{
		SourcePosition,		//SourcePosition: Velocity will bend towards the source position.
		ParticleDeltaPosition//ParticleDeltaPosition: Velocity will bend towards the previous frame position of the particle.
	}
}
