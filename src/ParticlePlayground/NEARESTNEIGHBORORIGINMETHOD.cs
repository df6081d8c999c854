using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for where the nearest neighbor should retrieve the origin point.</summary>
	public enum NEARESTNEIGHBORORIGINMETHOD
	{
		SourcePoint, //Source Point: The nearest neighbor calculation is based on the points path.		
		Vector3, //Vector3: The nearest neighbor calculation is based on an absolute value set in inspector.		
		Transform, //Transform: The nearest neighbor calculation is based on an transform object set in inspector.
	}
}
