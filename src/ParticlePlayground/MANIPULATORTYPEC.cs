using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the manipulator types.</summary>
	public enum MANIPULATORTYPEC
	{
		None,					//None: The manipulator does not do anything (used mostly for special cases).
		Attractor,				//Attractor: The manipulator is an attractor manipulator only.
		AttractorGravitational,	//AttractorGravitational: The manipulator is an attractor type that calculate gravitational force.
		Repellent,				//Repellent: The manipulator is a repellent manipulator only.
		/// <summary>
		/// Property affects particle values rather than applying forces.
		/// </summary>
		Property,				//Property: The manipulator is a property manipulator only.
		Combined,				//Combined: The manipulator can use a repellent and properties at the same time.
		Vortex,					//Vortex: The manipulator is a vortex only.
	}
}
