using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which MinMax vector3 method to use.</summary>
	public enum MINMAXVECTOR3METHOD
	{
		Rectangular,		// Draggable rectangular points with lines.
		RectangularLinear,	// Evenly spaced rectangular points on one single line from min or max.
		Spherical,			// Draggable min and max points.
		SphericalLinear,	// Evenly spaced spherical points on one single line from min or max.
	}
}
