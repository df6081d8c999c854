using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the target sorting methods.</summary>
	public enum TARGETSORTINGC
	{
		Scrambled,	//Scrambled: Sorts the target points in a random manner.
		Linear,		//Linear: Sorts the target points in a linear fashion from target start to end positions.
		Reversed,	//Reversed: Sorts the target points in a reversed linear fashion from target end to start positions.
	}
}
