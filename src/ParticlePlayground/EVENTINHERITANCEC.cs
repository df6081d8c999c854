using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for when a particle spawns from a particle or manipulator event, where to retrieve the values from.</summary>
	public enum EVENTINHERITANCEC
	{
		User,		//When the life time is ran out for the spawning particle all values are taken from the user.
		Particle,	//When the life time is not ran out for the spawning particle, all values are taken from closest live chain particle.
		Source,		//When the life time is not ran out for the spawning particle in a looping system, all values are taken from the source object.
	}
}
