using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which transition type to be used for each property that should handle individual transition.</summary>
	public enum INDIVIDUALTRANSITIONTYPEC
	{
		Inherit,	//Inherit: Use the same transition type as the manipulator.
		Linear,		//Linear: The transition calculation is Linear.
		EaseIn,		//EaseIn: The transition calculation is Ease in.
		EaseOut,	//EaseOut: The transition calculation is Ease out.
	}
}
