using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the turbulence types.</summary>
	public enum TURBULENCETYPE
	{
		None,	//None: No turbulence calculation is used.
		Simplex,//Simplex: Turbulence calculation is simplex noise.
		Perlin,	//Perlin: Turbulence calculation is perlin noise.
	}
}
