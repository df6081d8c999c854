using UnityEngine;

namespace MIConvexHull
{
    /// <summary>
    /// Represents the basic interface for a vertex.
    /// </summary>
    public interface IVertex
    {
        /// <summary>
        /// Gets the position of the vertex.
        /// </summary>
        double[] Position { get; }
    }
}
