/*
 * Builds a flat Voronoi-style mesh and passes colours on to a sibling BackgroundPartNoise.
 * RefreshInternal draws a base colour, rebuilds the mesh when the noise part's flags call for it,
 * then asks the noise part for its texture using the current and next base colours. The mesh
 * starts from a jittered, staggered grid of points, which MIConvexHull triangulates by Delaunay.
 * The circumcenters of the triangles around each point become the corners of that point's cell.
 * Each cell is drawn as a fan of triangles in one colour, darkened toward black by a random
 * amount.
 */
using System;
using UnityEngine;
using MIConvexHull;
using System.Collections.Generic;
using System.Linq;

public class BackgroundVoronoiNoise : Background {
    /// <summary>
    /// Doubled when passed to GetScreenWorldSize to widen the area the grid covers.
    /// </summary>
    [SerializeField]
    private float extraRasterSize = 0;
    [SerializeField]
    private float rasterDistance;
    /// <summary>
    /// Jitter radius as a fraction of rasterDistance; a draw of 0.5 with rasterDistance 2 moves a
    /// point up to 1 unit in a random direction.
    /// </summary>
    [SerializeField]
    private BetweenFloat pointOffsetPercent;
    /// <summary>
    /// Per-cell amount to lerp the base colour toward black, drawn once per grid point; 0 keeps the
    /// base colour and 1 gives black.
    /// </summary>
    [SerializeField]
    private BetweenFloat colorBlackness = new BetweenFloat(0, 1);

    private CachedMeshCreator cachedMeshCreator = null;
    private List<Vertex> vertices;
    private List<Cell> cells;
    private BackgroundPartNoise backgroundPartNoise;

    /// <summary>
    /// One triangle of a cell's fan, made of the grid point and two neighbouring circumcenters, all
    /// in that cell's colour.
    /// </summary>
    private class Cell {
        public Cell(Vector2 positionA, Vector2 positionB, Vector2 positionC, Color color, BackgroundVoronoiNoise parent) {
            this.positionA = positionA;
            this.positionB = positionB;
            this.positionC = positionC;
            this.parent = parent;
            this.color = color;
        }

        public void AddOrUpdate(CachedMeshCreator cachedMeshCreator) {
            // The edge cross product is flipped whenever it points to +z, so every triangle's
            // normal faces -z whatever its winding.
            var normal = Vector3.Cross(positionB - positionA, positionC - positionA).normalized;
            if (normal.z > 0f) {
                normal *= -1f;
            }

            // Each triangle takes three vertex slots of its own, so a vertex carries only one
            // cell's colour and normal.
            var a = cachedMeshCreator.CreateOrUpdateVertex(positionA, normal, color);
            var b = cachedMeshCreator.CreateOrUpdateVertex(positionB, normal, color);
            var c = cachedMeshCreator.CreateOrUpdateVertex(positionC, normal, color);
            // With true, an existing triangle slot keeps its vertex references. Each Cell writes
            // exactly three vertices and then one triangle, so triangle k always refers to vertex
            // slots 3k to 3k+2, which were just updated in place.
            cachedMeshCreator.AddOrUpdateTriangle(a, b, c, true);
        }

        Vector2 positionA, positionB, positionC;
        Color color;

        BackgroundVoronoiNoise parent;
    }

    protected override void Awake () {
        backgroundPartNoise = GetComponent<BackgroundPartNoise>();
        base.Awake ();
    }

    protected override void RefreshInternal () {
        backgroundPartNoise = GetComponent<BackgroundPartNoise>();

        colorGenerator.Randomize(backgroundPartNoise.NeedsNextBaseColor);
        // The mesh is rebuilt when the noise texture is ready or will be made at once, or when the
        // base colour is not baked in; otherwise the previous mesh stays.
        if (backgroundPartNoise.TextureReadyOrWillBeCreatedInstantly || !backgroundPartNoise.BaseColorIsBaked) {
            CreateVoronoiMesh();
        }
        backgroundPartNoise.CreateNoiseTexture(colorGenerator.BaseColor, colorGenerator.NextBaseColor);
    }
    
    void CreateVoronoiMesh() {
        float rasterLengthX, rasterLengthY;
        support.GetScreenWorldSize(out rasterLengthX, out rasterLengthY, extraRasterSize * 2);
        // Clamped to at least 1 and written back to the serialized field, which keeps the grid
        // counts below finite.
        rasterDistance = Mathf.Max(rasterDistance, 1);
        this.vertices = new List<Vertex>();
        var amountX = Mathf.CeilToInt(rasterLengthX / rasterDistance);
        var amountY = Mathf.CeilToInt(rasterLengthY / rasterDistance);
        // For a 10 by 6 area with distance 2, amountX is 5 and amountY is 3. startX is -5 and
        // startY is -3, so columns run from -5 to 5 and rows from -3 to 3, centred on the origin.
        var startX = -amountX/2f * rasterDistance;
        var startY = -amountY/2f * rasterDistance;
        Vector3 vertex = new Vector3();
        for (int x = 0; x <= amountX; x++) {
            var yStart = 0;
            var offsetY = 0f;
            // Odd columns start one row lower and are shifted up by half a step, giving a
            // staggered grid instead of a square one.
            if (x % 2 == 1) {
                yStart = -1;
                offsetY = rasterDistance / 2f;
            }

            for (int y = yStart; y <= amountY; y++) {
                vertex.x = startX + x * rasterDistance;
                vertex.y = startY + y * rasterDistance + offsetY;
                // x and y are reassigned on every iteration and z stays 0, so the jitter does not
                // accumulate across points even though the vector is reused.
                vertex += (Vector3)UnityEngine.Random.insideUnitCircle * pointOffsetPercent.Random * rasterDistance;
                this.vertices.Add(new Vertex(vertex));
            }
        }

        // Each resulting VoronoiCell is one Delaunay triangle with three grid points as corners.
        var triangulation = Triangulation.CreateDelaunay<Vertex, VoronoiCell>(vertices);
        if (cells == null) {
            cells = new List<Cell>();
        } else {
            cells.Clear();
        }

        // Every grid point gets a list, so a point that no triangle touches keeps an empty list
        // and adds no cells.
        var cellCenters = new Dictionary<Vertex, List<Vector2>>();
        foreach (var gridVertex in vertices) {
            cellCenters[gridVertex] = new List<Vector2>();
        }

        foreach (var cell in triangulation.Cells) {
            // A triangle's circumcenter is shared by the cells of all three of its corners, so it
            // is added to each corner's list.
            var center = cell.Circumcenter;
            for (int i = 0; i < cell.Vertices.Length; i++) {
                var cellVertex = cell.Vertices[i];
                cellCenters[cellVertex].Add(center);
            }
        }

        foreach (var pair in cellCenters) {
            var color = colorGenerator.GetBaseColor(colorBlackness.Random);
            var center = pair.Key.CurrentPosition;
            var points = pair.Value;
            // Sorting the centres by angle around the point in descending order lines them up so
            // that consecutive pairs form a fan; the modulo pairs the last centre with the first.
            points.Sort((a, b) => {
                return -CompareAngle(center, a, b);
            });
            for (int i = 0; i < points.Count; i++) {
                cells.Add(new Cell(center, points[i], points[(i + 1) % points.Count], color, this));
            }
        }

        // The first build sizes the creator for one triangle and three vertices per Cell; later
        // builds call Clear(true), which also clears the underlying MeshCreator before the new
        // cells are written.
        if (cachedMeshCreator == null) {
            cachedMeshCreator = new CachedMeshCreator(cells.Count, cells.Count * 3);
        } else {
            cachedMeshCreator.Clear(true);
        }
        RefreshMesh();
    }


    private int CompareAngle(Vector2 center, Vector2 point1, Vector2 point2) {
        // Compares the directions from each point to the centre by their degree angle; only the
        // resulting order is used.
        float a = UnityHelper.GetAngleDeg(center - point1);
        float b = UnityHelper.GetAngleDeg(center - point2);
        return a.CompareTo(b);
    }

    /// <summary>
    /// Writes every cell into the cached creator and copies it into the filter's shared mesh,
    /// creating one if absent. Clear(false) then rewinds only the write positions, so a later pass
    /// updates the same slots.
    /// </summary>
    void RefreshMesh() {
        foreach (var cell in cells) {
            cell.AddOrUpdate(cachedMeshCreator);
        }

        var meshFilter = GetComponent<MeshFilter>();
        if (meshFilter.sharedMesh == null) {
            meshFilter.sharedMesh = new Mesh();
        }
        meshFilter.sharedMesh = cachedMeshCreator.UpdateMesh(meshFilter.sharedMesh);
        cachedMeshCreator.Clear(false);
    }


    /// <summary>
    /// Point type for MIConvexHull: Position returns a two-element array holding x and y as
    /// captured at construction, and CurrentPosition keeps the full Vector3.
    /// </summary>
    private class Vertex : IVertex {
        private Vector3 currentPosition;

        public Vertex(Vector3 position) {
            currentPosition = position;
            defaultVertexPositionArray[0] = position.x;
            defaultVertexPositionArray[1] = position.y;
        }

        public Vector3 CurrentPosition {
            get {
                return currentPosition;
            }
        }

        private double[] defaultVertexPositionArray = new double[2];

        public double[] Position {
            get {
                return defaultVertexPositionArray;
            }
        }
    }

    /// <summary>
    /// A triangle from the triangulation that computes its circumcenter and centroid on first
    /// access and caches them in nullable fields.
    /// </summary>
    private class VoronoiCell : TriangulationCell<Vertex, VoronoiCell> {
        private Vector2? circumCenter = null;
        private Vector2? centroid = null;

        /// <summary>
        /// Determinant of a 3 by 3 matrix by cofactor expansion along the first row.
        /// </summary>
        private double Det(double[,] m) {
            return    m[0, 0] * (m[1, 1] * m[2, 2] - m[2, 1] * m[1, 2]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[2, 0] * m[1, 2]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[2, 0] * m[1, 1]);
        }

        private double LengthSquared(double[] v) {
            var sum = 0d;
            for (int i = 0; i < v.Length; i++) {
                var vv = v[i];
                sum += (vv * vv);
            }
            return sum;
        }

        /// <summary>
        /// Solves the circumcenter with determinants. For corners (0,0), (2,0) and (0,2), d is 4,
        /// dx is -8 and dy is -8, so a is -1/8 and the result is (1,1).
        /// </summary>
        private Vector2 GetCircumcenter() {
            var vertices = this.Vertices;
            var m = new double[,] {
                { vertices[0].Position[0], vertices[0].Position[1], 1 },
                { vertices[1].Position[0], vertices[1].Position[1], 1 },
                { vertices[2].Position[0], vertices[2].Position[1], 1 }
            };

            var d = Det(m);

            m = new double[,] {
                { LengthSquared(vertices[0].Position), vertices[0].Position[1], 1 },
                { LengthSquared(vertices[1].Position), vertices[1].Position[1], 1 },
                { LengthSquared(vertices[2].Position), vertices[2].Position[1], 1 }
            };

            var dx = -Det(m);

            m = new double[,] {
                { LengthSquared(vertices[0].Position), vertices[0].Position[0], 1 },
                { LengthSquared(vertices[1].Position), vertices[1].Position[0], 1 },
                { LengthSquared(vertices[2].Position), vertices[2].Position[0], 1 }
            };

            var dy = Det(m);

            var a = -1.0 / (2 * d);
            return new Vector2((float)(a * dx), (float)(a * dy));
        }

        private Vector2 GetCentroid() {
            return new Vector2(
                (float)Vertices.Select(v => v.Position[0]).Average(),
                (float)Vertices.Select(v => v.Position[1]).Average()
            );
        }

        public Vector2 Circumcenter {
            get {
                circumCenter = circumCenter ?? GetCircumcenter();
                return circumCenter.Value;
            }
        }

        public Vector2 Centroid {
            get {
                centroid = centroid ?? GetCentroid();
                return centroid.Value;
            }
        }
    }
}
