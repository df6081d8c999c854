using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which particle spline target method to be used.</summary>
	public enum SPLINETARGETMETHOD
	{
		SplineTime,		//Spline Time: The calculation is based on spline time from 0 to 1.
		ParticleTime,	//Particle Time: The calculation is based on particle time from 0 and particle life time.
	}
}
