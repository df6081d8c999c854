using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which particle color method to be used.</summary>
	public enum COLORMETHOD
	{
		Lifetime,		//Lifetime: The calculation is based on particle lifetime and the colors are set in the inspector.
		ParticleArray,	//Particle Array: The calculation is based on the particles array and the setup must be done with scripting.
	}
}
