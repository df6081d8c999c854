using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the mask sorting modes.</summary>
	public enum MASKSORTINGC
	{
		Linear,		//Linear: Sorts the points in the mask linearly (starting from top to bottom, left to right).
		Reversed,	//Reversed: Sorts the points in the mask reversed order (starting from bottom to top, right to left).
		Scrambled,	//Scrambled: Sorts the points in the mask randomly.
	}
}
