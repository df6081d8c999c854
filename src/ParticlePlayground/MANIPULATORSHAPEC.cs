using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the manipulator shape.</summary>
	public enum MANIPULATORSHAPEC
	{
		Sphere,	//Sphere: The manipulator area is a sphere.
		Box,	//Box: The manipulator area is a box.
	}
}
