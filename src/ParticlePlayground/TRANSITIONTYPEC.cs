using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which transition type to be used.</summary>
	public enum TRANSITIONTYPEC
	{
		Linear,		//Linear: The transition calculation is Linear.
		EaseIn,		//EaseIn: The transition calculation is Ease in.
		EaseOut,	//EaseOut: The transition calculation is Ease out.
	}
}
