using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the line of emission types to be used.</summary>
	public enum LERPTYPEC
	{
		PositionColor,	//Position and color: Lerp both position and color between the start and end positions.
		Position,		//Position: Lerp position between the start and end positions.
		Color,			//Color: Lerp color between the start and end positions.
	}
}
