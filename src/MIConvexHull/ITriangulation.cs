using System.Collections.Generic;

namespace MIConvexHull
{
    /// <summary>
    /// Represents a triangulation.
    /// </summary>
    public interface ITriangulation<TVertex, TCell>
            where TVertex : IVertex
            where TCell : TriangulationCell<TVertex, TCell>, new()
    {
        /// <summary>
        /// Gets the cells.
        /// </summary>
        IEnumerable<TCell> Cells { get; }
    }
}
