/** 
 * Purpose: A configuration object to control the convex hull computation.
 */

namespace MIConvexHull
{
    /// <summary>
    /// A class for configuring the triangulation routine.
    /// </summary>
    public class TriangulationComputationConfig : ConvexHullComputationConfig
    {/// <summary>
     /// Initializes a new instance of the <see cref="TriangulationComputationConfig"/> class.
     /// </summary>
        public TriangulationComputationConfig()
        {
            // Every new config starts at this absolute tolerance rather than at double's default
            // of 0. For example, a simplex with volume 0.000001 falls below 1E-5 and is treated as
            // flat.
            ZeroCellVolumeTolerance = 1E-5; // there are no known portable default values here.
        }

        /// <summary>
        /// An absolute erro tolerance unit used to judge if a simplex is flad, that is to say,
        /// zero-volume. Such vertices simply means that there are multiple points at the same place.
        /// Set to <see cref="Constants.DefaultVolumeTolerance" /> to use default value.
        /// </summary>
        /// <value>The zero cell volume tolerance.</value>
        public double ZeroCellVolumeTolerance { get; set; }
    }
}
