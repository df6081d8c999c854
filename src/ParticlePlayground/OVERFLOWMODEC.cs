using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which overflow method to be used.</summary>
	public enum OVERFLOWMODEC
	{
		SourceTransform, // SourceTransform: Move the mask positions to the transform position of the source object.
		World, // World: Move the mask positions to the world position of 0, 0, 0.
		SourcePoint, // SourcePoint: Move the mask positions from spawn point A to B or random between A and B of the source path.
	}
}
