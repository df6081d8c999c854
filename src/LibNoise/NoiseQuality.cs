namespace LibNoise
{
    /// <summary>
    /// Defines constants that represent the noise generation quality.
    /// </summary>
    public enum NoiseQuality
    {
        /// <summary>
        /// Fastest but lowest quality noise.
        /// </summary>
        Low,

        /// <summary>
        /// Regular quality.
        /// </summary>
        Standard,

        /// <summary>
        /// The best quality but can slow down noise computation.
        /// </summary>
        High,
    }
}
