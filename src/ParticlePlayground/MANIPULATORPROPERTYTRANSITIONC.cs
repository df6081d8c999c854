using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for individual transition type for certain manipulator properties.</summary>
	public enum MANIPULATORPROPERTYTRANSITIONC
	{
		None,	//None: The manipulator property does not have a individual transition type.
		Lerp,	//Lerp: The manipulator property has a individual transition type with the lerp method.
		Linear,	//Linear: The manipulator property has a individual transition type with linear velocity method.
	}
}
