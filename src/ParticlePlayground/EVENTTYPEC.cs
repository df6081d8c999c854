using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the event types.</summary>
	public enum EVENTTYPEC
	{
		Birth,		//Birth: Birth event type.
		Death,		//Death: Death event type.
		Collision,	//Collision: Collision event type.
		Time,		//Time: Time event type.
	}
}
