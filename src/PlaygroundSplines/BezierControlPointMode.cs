using UnityEngine;

namespace PlaygroundSplines
{
	///<summary>Enumeration for bezier control point mode.</summary>
	public enum BezierControlPointMode
	{
		Aligned,
		Mirrored,
		Free
	}
}
