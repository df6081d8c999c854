using UnityEngine;

namespace ParticlePlayground
{
	/// <summary>Enumeration for the type of clamping to do for math manipulators.</summary>
	public enum MATHMANIPULATORCLAMP
	{
		None,			//None: There should be no clamping.
		ClampInValue,	//ClampInValue: The value should be clamped before the calculation.
		ClampOutValue,	//ClampOutValue: The value should be clamped after the calculation.
	}
}
