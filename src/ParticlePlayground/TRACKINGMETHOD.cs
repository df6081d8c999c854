using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which tracking method of manipulators should be used.</summary>
	public enum TrackingMethod
	{
		ManipulatorId,	//Manipulator Id: Uses a single dictionary with manipulator id's and a particle counter.
		ParticleId,		//Particle Id: Uses one dictionary per particle where manipulator id's are counted.
	}
}
