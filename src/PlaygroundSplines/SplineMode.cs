namespace PlaygroundSplines
{
	///<summary>Enumeration for the spline containers.</summary>
	public enum SplineMode
	{
		Vector3,	//Vector 3: Use Vector3 based spline container.
		Transform,	//Transform: Use Transform based spline container.
	}
}
