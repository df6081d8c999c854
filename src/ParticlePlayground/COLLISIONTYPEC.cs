using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the collision type to be used.</summary>
	public enum COLLISIONTYPEC
	{
		Physics3D,	//3D physics, the system uses Unitys 3D physics for collision detection.
		Physics2D,	//2D physics, the system uses Unitys 2D physics for collision detection.
	}
}
