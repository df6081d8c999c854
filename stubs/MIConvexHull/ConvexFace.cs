// Stand-in for the MIConvexHull library: the face, cell and configuration types.
namespace MIConvexHull
{
    /// <summary>
    /// A face of a hull (an edge in 2-D) or, through TriangulationCell, a cell of a triangulation.
    /// Vertices are the caller's own vertex objects.
    /// </summary>
    public abstract class ConvexFace<TVertex, TFace>
        where TVertex : IVertex
        where TFace : ConvexFace<TVertex, TFace>
    {
        public TVertex[] Vertices { get; set; }
    }

    /// <summary>
    /// A triangle of a 2-D triangulation, its vertices in counter-clockwise order.
    /// </summary>
    public abstract class TriangulationCell<TVertex, TCell> : ConvexFace<TVertex, TCell>
        where TVertex : IVertex
        where TCell : ConvexFace<TVertex, TCell>
    {
    }

    public class DefaultTriangulationCell<TVertex> : TriangulationCell<TVertex, DefaultTriangulationCell<TVertex>>
        where TVertex : IVertex
    {
    }

    public class ConvexHullComputationConfig
    {
    }
}
