using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for math target manipulator property selection.</summary>
	public enum MATHMANIPULATORPROPERTY
	{
		Size,		//Size: The size property.
		Rotation,	//Rotation: The rotation property.
		Velocity,	//Velocity: The velocity property.
		Position,	//Position: The position property.
	}
}
