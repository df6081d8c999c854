using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which particle color source to be used.</summary>
	public enum COLORSOURCEC
	{
		Source,			//Source: Where the particle originates from.
		LifetimeColor,	//LifetimeColor: The life time color.
		LifetimeColors,	//LifetimeColors: The life time colors.
	}
}
