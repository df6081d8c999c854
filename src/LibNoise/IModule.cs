namespace LibNoise
{
    /// <summary>
    /// Interface that defines the basic method of a noise module.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Generates an output value given the coordinates of the specified
        /// input value.
        /// </summary>
        double GetValue(double x, double y, double z);
    }
}
