using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which event methods to be used when called.</summary>
	public enum EVENTBROADCASTC
	{
		Target,				//Target: Use the target object methods.
		EventListeners,		//EventListeners: Use the event handler methods.
		Both				//Both: Use both the target object and all event listeners methods.
	}
}
