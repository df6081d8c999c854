using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the manipulator math types.</summary>
	public enum MATHMANIPULATORTYPE
	{
		Sin,		//Sin: The sin function.
		Cos,		//Cos: The cos function.
		Lerp,		//Lerp: The lerp function.
		Add,		//Add: The add function.
		Subtract,	//Subtract: The subtract function.
	}
}
