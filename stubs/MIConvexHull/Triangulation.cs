// Stand-in for the MIConvexHull library: 2-D Delaunay triangulation (Bowyer-Watson with an x sweep).
using System;
using System.Collections.Generic;

namespace MIConvexHull
{
    public static class Triangulation
    {
        /// <summary>
        /// Delaunay triangulation of the vertices' Position[0..1]; a null config means defaults.
        /// </summary>
        public static ITriangulation<TVertex, DefaultTriangulationCell<TVertex>> CreateDelaunay<TVertex>(IList<TVertex> data, TriangulationComputationConfig config = null)
            where TVertex : IVertex
        {
            return CreateDelaunay<TVertex, DefaultTriangulationCell<TVertex>>(data, config);
        }

        public static ITriangulation<TVertex, TCell> CreateDelaunay<TVertex, TCell>(IList<TVertex> data, TriangulationComputationConfig config = null)
            where TVertex : IVertex
            where TCell : TriangulationCell<TVertex, TCell>, new()
        {
            double tolerance = (config ?? new TriangulationComputationConfig()).ZeroCellVolumeTolerance;

            List<int[]> triangles = Delaunay2D.Triangulate(data, tolerance);
            var cells = new List<TCell>(triangles.Count);
            foreach (int[] triangle in triangles)
            {
                cells.Add(new TCell { Vertices = new[] { data[triangle[0]], data[triangle[1]], data[triangle[2]] } });
            }
            return new DelaunayTriangulation<TVertex, TCell>(cells);
        }

        private class DelaunayTriangulation<TVertex, TCell> : ITriangulation<TVertex, TCell>
            where TVertex : IVertex
            where TCell : TriangulationCell<TVertex, TCell>, new()
        {
            public DelaunayTriangulation(List<TCell> cells)
            {
                Cells = cells;
            }

            public IEnumerable<TCell> Cells { get; private set; }
        }
    }

    internal static class Delaunay2D
    {
        private class Triangle
        {
            public int A, B, C;
            public double CenterX, CenterY, RadiusSq;
        }

        /// <summary>
        /// Index triples into data, counter-clockwise, without triangles of area at most tolerance.
        /// Points are inserted by increasing x; a triangle whose circumcircle lies wholly left of
        /// the current point can no longer change and leaves the working set.
        /// </summary>
        public static List<int[]> Triangulate<TVertex>(IList<TVertex> data, double tolerance) where TVertex : IVertex
        {
            int count = data.Count;
            var result = new List<int[]>();
            if (count < 3) return result;

            var xs = new double[count + 3];
            var ys = new double[count + 3];
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            for (int i = 0; i < count; i++)
            {
                double[] position = data[i].Position;
                xs[i] = position[0];
                ys[i] = position[1];
                minX = Math.Min(minX, xs[i]);
                maxX = Math.Max(maxX, xs[i]);
                minY = Math.Min(minY, ys[i]);
                maxY = Math.Max(maxY, ys[i]);
            }

            // A super triangle far around all points, so that the thin triangles along the hull
            // survive; its corners are the indices count..count+2.
            double size = Math.Max(Math.Max(maxX - minX, maxY - minY), 1e-9) * 100000;
            double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2;
            xs[count] = midX - 2 * size; ys[count] = midY - size;
            xs[count + 1] = midX + 2 * size; ys[count + 1] = midY - size;
            xs[count + 2] = midX; ys[count + 2] = midY + 2 * size;

            var open = new List<Triangle> { MakeTriangle(count, count + 1, count + 2, xs, ys) };
            var done = new List<Triangle>();
            var edges = new List<(int, int)>();

            var order = new int[count];
            for (int i = 0; i < count; i++) order[i] = i;
            Array.Sort(order, (a, b) => xs[a].CompareTo(xs[b]));

            foreach (int p in order)
            {
                double px = xs[p], py = ys[p];
                edges.Clear();
                for (int j = open.Count - 1; j >= 0; j--)
                {
                    Triangle t = open[j];
                    double dx = px - t.CenterX, dy = py - t.CenterY;
                    bool finished = dx > 0 && dx * dx > t.RadiusSq;
                    bool containsPoint = !finished && InCircle(t, px, py, xs, ys);
                    if (!finished && !containsPoint) continue;

                    if (finished)
                    {
                        done.Add(t);
                    }
                    else
                    {
                        AddCavityEdge(edges, t.A, t.B);
                        AddCavityEdge(edges, t.B, t.C);
                        AddCavityEdge(edges, t.C, t.A);
                    }
                    open[j] = open[open.Count - 1];
                    open.RemoveAt(open.Count - 1);
                }

                foreach ((int u, int v) in edges)
                {
                    open.Add(MakeTriangle(u, v, p, xs, ys));
                }
            }

            done.AddRange(open);
            foreach (Triangle t in done)
            {
                if (t.A >= count || t.B >= count || t.C >= count) continue;
                if (Cross(t.A, t.B, t.C, xs, ys) / 2 <= tolerance) continue;
                result.Add(new[] { t.A, t.B, t.C });
            }
            return result;
        }

        /// <summary>
        /// An edge shared by two removed triangles is inside the cavity: both copies go.
        /// </summary>
        private static void AddCavityEdge(List<(int, int)> edges, int u, int v)
        {
            int shared = edges.IndexOf((v, u));
            if (shared >= 0)
            {
                edges.RemoveAt(shared);
            }
            else
            {
                edges.Add((u, v));
            }
        }

        /// <summary>
        /// Whether (px, py) lies strictly inside the circle through the counter-clockwise triangle,
        /// by the in-circle determinant taken relative to the point (which stays accurate next to
        /// the far super triangle corners, unlike a centre and radius).
        /// </summary>
        private static bool InCircle(Triangle t, double px, double py, double[] xs, double[] ys)
        {
            if (double.IsPositiveInfinity(t.RadiusSq)) return true;
            double ax = xs[t.A] - px, ay = ys[t.A] - py;
            double bx = xs[t.B] - px, by = ys[t.B] - py;
            double cx = xs[t.C] - px, cy = ys[t.C] - py;
            return (ax * ax + ay * ay) * (bx * cy - cx * by)
                - (bx * bx + by * by) * (ax * cy - cx * ay)
                + (cx * cx + cy * cy) * (ax * by - bx * ay) > 0;
        }

        private static double Cross(int a, int b, int c, double[] xs, double[] ys)
        {
            return (xs[b] - xs[a]) * (ys[c] - ys[a]) - (ys[b] - ys[a]) * (xs[c] - xs[a]);
        }

        private static Triangle MakeTriangle(int a, int b, int c, double[] xs, double[] ys)
        {
            double cross = Cross(a, b, c, xs, ys);
            if (cross < 0)
            {
                (b, c) = (c, b);
                cross = -cross;
            }

            var triangle = new Triangle { A = a, B = b, C = c };
            if (cross == 0)
            {
                // Collinear: an unbounded circle, so the next point replaces this triangle.
                triangle.CenterX = xs[a];
                triangle.CenterY = ys[a];
                triangle.RadiusSq = double.PositiveInfinity;
                return triangle;
            }

            double bx = xs[b] - xs[a], by = ys[b] - ys[a];
            double cx = xs[c] - xs[a], cy = ys[c] - ys[a];
            double d = 2 * cross;
            double b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            double ux = (cy * b2 - by * c2) / d;
            double uy = (bx * c2 - cx * b2) / d;
            triangle.CenterX = xs[a] + ux;
            triangle.CenterY = ys[a] + uy;
            triangle.RadiusSq = ux * ux + uy * uy;
            return triangle;
        }
    }
}
