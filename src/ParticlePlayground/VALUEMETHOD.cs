using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which value method for particles.</summary>
	public enum VALUEMETHOD
	{
		Constant,				//Constant: Uses a static constant value for all particles.
		RandomBetweenTwoValues,	//Random Between Two Values: Uses random value between two set values.
	}
}
