// Stand-in for the MIConvexHull library: the hull computation behind ConvexHull.Create (2-D).
using System;
using System.Collections.Generic;

namespace MIConvexHull
{
    internal static class ConvexHullInternal
    {
        /// <summary>
        /// The 2-D hull of the vertices' Position[0..1] (monotone chain); each face is one hull
        /// edge of two vertices, the faces following each other counter-clockwise.
        /// </summary>
        internal static ConvexHull<TVertex, TFace> GetConvexHull<TVertex, TFace>(IList<TVertex> data, ConvexHullComputationConfig config)
            where TFace : ConvexFace<TVertex, TFace>, new()
            where TVertex : IVertex
        {
            var sorted = new List<TVertex>(data);
            sorted.Sort((a, b) =>
            {
                int byX = a.Position[0].CompareTo(b.Position[0]);
                return byX != 0 ? byX : a.Position[1].CompareTo(b.Position[1]);
            });

            var hull = new List<TVertex>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (TVertex vertex in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], vertex) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(vertex);
                }
                // The last point of each chain starts the other one.
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }

            var faces = new List<TFace>();
            for (int i = 0; i < hull.Count && hull.Count > 1; i++)
            {
                faces.Add(new TFace { Vertices = new[] { hull[i], hull[(i + 1) % hull.Count] } });
            }
            return new ConvexHull<TVertex, TFace> { Points = data, Faces = faces };
        }

        private static double Cross(IVertex o, IVertex a, IVertex b)
        {
            double[] po = o.Position, pa = a.Position, pb = b.Position;
            return (pa[0] - po[0]) * (pb[1] - po[1]) - (pa[1] - po[1]) * (pb[0] - po[0]);
        }
    }
}
