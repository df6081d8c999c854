namespace LibNoise.Modifiers
{
    /// <summary>
    /// Defines a control point for the curve module.  A control point defines
    /// an (input value, output value) pair that, along with three additional
    /// control points, specifies the shape of the curve.
    /// </summary>
    public struct CurveControlPoint
    {
        /// <summary>
        /// The input value stored within this control point.
        /// </summary>
        public double Input;

        /// <summary>
        /// The output value stored within this control point.
        /// </summary>
        public double Output;
    }
}
