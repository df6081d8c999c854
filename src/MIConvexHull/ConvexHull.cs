/**
 * Purpose: To encapsulate a convex hull. 
 * Companion class to convex hull computation methods.
 */
using System;
using System.Collections.Generic;

namespace MIConvexHull
{
    /// <summary>
    /// A class encapsulating the computed convex hull, with faces.
    /// </summary>
    /// <typeparam name="TVertex">The data-type of vertices.</typeparam>
    /// <typeparam name="TFace">The data-type of faces.</typeparam>
    public class ConvexHull<TVertex, TFace>
        where TFace : ConvexFace<TVertex, TFace>, new()
        where TVertex : IVertex
    {
        /// <summary>
        /// The constructor is internal, so code outside this assembly obtains instances only
        /// through Create.
        /// </summary>
        internal ConvexHull() { }

        /// <summary>
        /// The point set that is used to generate the convex hull
        /// </summary>
        /// <value>The point set used to generate the convex hull.</value>
        public IEnumerable<TVertex> Points { get; internal set; }

        /// <summary>
        /// The faces of the convex hull.
        /// </summary>
        /// <value>The faces of the convex hull.</value>
        public IEnumerable<TFace> Faces { get; internal set; }

        /// <summary>
        /// Computes the convex hull.
        /// </summary>
        /// <param name="data">The vertices.</param>
        /// <param name="config">Configuration parameters.</param>
        /// <returns>A instance of the convex hull datastructure.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static ConvexHull<TVertex, TFace> Create(IList<TVertex> data, ConvexHullComputationConfig config)
        {
            // Only data is checked here. config is passed on as given, without a null check.
            if (data == null) throw new ArgumentNullException("data");

            // The hull is built by ConvexHullInternal. Points and Faces have internal setters, so
            // only code in this assembly can fill them.
            return ConvexHullInternal.GetConvexHull<TVertex, TFace>(data, config);
        }
    }
}
