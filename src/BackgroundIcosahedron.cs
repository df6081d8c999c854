/*
 * Builds a randomly tinted, slowly spinning sphere mesh behind the scene, starting from an
 * icosahedron and splitting its faces a set number of times. RefreshInternal rebuilds the whole
 * vertex and cell lists, then projects every vertex onto a sphere of the chosen radius with an
 * optional random jitter. RefreshMesh then writes each cell's triangle into a reused mesh builder.
 * In play mode it also draws a Vectrosity wireframe over the mesh edges. Midpoint vertices are
 * shared between neighbouring faces through a dictionary keyed by the two corner indices, so the
 * subdivided surface stays connected.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using Vectrosity;

public class BackgroundIcosahedron : Background
{
    [SerializeField]
    private float radius = 1;
    [SerializeField]
    private int recursionLevel;
    [SerializeField]
    private bool windForward;
    [SerializeField]
    private float randomOffset;
    [SerializeField]
    private Color32 lineColor = Color.white;
    [SerializeField]
    private float lineWidth = 1;
    [SerializeField]
    private Material lineMaterial;
    /// <summary>
    /// Degrees per second around a random axis; zero leaves the sphere still and skips the rotate
    /// call.
    /// </summary>
    [SerializeField]
    float rotationSpeed = 0;
    [SerializeField]
    private Gradient cellColor;
    
    /// <summary>
    /// Kept across refreshes so its buffers are reused; it is sized on the first refresh and
    /// cleared on later ones.
    /// </summary>
    private CachedMeshCreator cachedMeshCreator;
    private List<Vertex> vertices;
    private List<Cell> cells;
    /// <summary>
    /// Maps an unordered pair of vertex indices to the midpoint already created for that edge, so
    /// the two cells sharing an edge get one vertex.
    /// </summary>
    private Dictionary<int, Vertex> centerVertexByIdentifier;
    private VectorLine line;
    /// <summary>
    /// Unit axis picked anew on each refresh, so every rebuild spins a different way.
    /// </summary>
    Vector3 rotationDirection;

    /// <summary>
    /// Spins the sphere about its random axis at a frame-rate-independent speed on top of the base
    /// update.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if(rotationSpeed != 0)
        {
            transform.Rotate(rotationDirection * rotationSpeed * Time.deltaTime);
        }
    }

    protected override void RefreshInternal()
    {
        // Centred on the background camera with the rotation reset, so the random jitter and spin
        // start from a known orientation.
        transform.position = support.BackgroundCamera.transform.position;
        transform.rotation = Quaternion.identity;
        rotationDirection = UnityEngine.Random.onUnitSphere;
        
        // Each level multiplies the cell count by four: level 5 gives 20 * 4^5 = 20480 triangles,
        // so higher levels are clamped down and the clamped value is written back to the field.
        recursionLevel = Mathf.Min(recursionLevel, 5);

        vertices = new List<Vertex>();
        // The golden ratio; the twelve points (±1, ±t, 0) and their cyclic permutations are the
        // corners of a regular icosahedron.
        float t = (1 + Mathf.Sqrt(5)) / 2f;
        vertices.Add(new Vertex(vertices.Count, new Vector3(-1, t, 0), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(1, t, 0), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(-1, -t, 0), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(1, -t, 0), this));

        vertices.Add(new Vertex(vertices.Count, new Vector3(0, -1, t), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(0, 1, t), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(0, -1, -t), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(0, 1, -t), this));

        vertices.Add(new Vertex(vertices.Count, new Vector3(t, 0, -1), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(t, 0, 1), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(-t, 0, -1), this));
        vertices.Add(new Vertex(vertices.Count, new Vector3(-t, 0, 1), this));
        
        // The lists are reused rather than reallocated; the vertex list alone is rebuilt because
        // its indices restart at zero.
        if(cells == null)
        {
            cells = new List<Cell>();
        }
        else
        {
            cells.Clear();
        }

        if (centerVertexByIdentifier == null)
        {
            centerVertexByIdentifier = new Dictionary<int, Vertex>();
        }
        else
        {
            centerVertexByIdentifier.Clear();
        }

        // The twenty faces of the icosahedron, each a triple of corner indices.
        cells.Add(new Cell(new[] { vertices[0], vertices[11], vertices[5] }, this));
        cells.Add(new Cell(new[] { vertices[0], vertices[5], vertices[1] }, this));
        cells.Add(new Cell(new[] { vertices[0], vertices[1], vertices[7] }, this));
        cells.Add(new Cell(new[] { vertices[0], vertices[7], vertices[10] }, this));
        cells.Add(new Cell(new[] { vertices[0], vertices[10], vertices[11] }, this));

        cells.Add(new Cell(new[] { vertices[1], vertices[5], vertices[9] }, this));
        cells.Add(new Cell(new[] { vertices[5], vertices[11], vertices[4] }, this));
        cells.Add(new Cell(new[] { vertices[11], vertices[10], vertices[2] }, this));
        cells.Add(new Cell(new[] { vertices[10], vertices[7], vertices[6] }, this));
        cells.Add(new Cell(new[] { vertices[7], vertices[1], vertices[8] }, this));

        cells.Add(new Cell(new[] { vertices[3], vertices[9], vertices[4] }, this));
        cells.Add(new Cell(new[] { vertices[3], vertices[4], vertices[2] }, this));
        cells.Add(new Cell(new[] { vertices[3], vertices[2], vertices[6] }, this));
        cells.Add(new Cell(new[] { vertices[3], vertices[6], vertices[8] }, this));
        cells.Add(new Cell(new[] { vertices[3], vertices[8], vertices[9] }, this));

        cells.Add(new Cell(new[] { vertices[4], vertices[9], vertices[5] }, this));
        cells.Add(new Cell(new[] { vertices[2], vertices[4], vertices[11] }, this));
        cells.Add(new Cell(new[] { vertices[6], vertices[2], vertices[10] }, this));
        cells.Add(new Cell(new[] { vertices[8], vertices[6], vertices[7] }, this));
        cells.Add(new Cell(new[] { vertices[9], vertices[8], vertices[1] }, this));

        List<Cell> cellsRecursion = new List<Cell>();
        
        // Each pass replaces every cell with four: three corner triangles and the middle one.
        // Vertices follow 10 * 4^n + 2, e.g. 12 at level 0, 42 at level 1 and 162 at level 2.
        for (int i = 0; i < recursionLevel; ++i)
        {
            for (int j = 0; j < cells.Count; ++j)
            {
                Cell cell = cells[j];
                // New midpoints sit on the flat chord between corners; they only reach the sphere
                // in the projection loop below.
                Vertex center01 = CreateOrGetCenterVertex(cell.Vertices[0], cell.Vertices[1]);
                Vertex center12 = CreateOrGetCenterVertex(cell.Vertices[1], cell.Vertices[2]);
                Vertex center20 = CreateOrGetCenterVertex(cell.Vertices[2], cell.Vertices[0]);

                cellsRecursion.Add(new Cell(new[] { cell.Vertices[0], center01, center20 }, this));
                cellsRecursion.Add(new Cell(new[] { cell.Vertices[1], center12, center01 }, this));
                cellsRecursion.Add(new Cell(new[] { cell.Vertices[2], center20, center12 }, this));
                cellsRecursion.Add(new Cell(new[] { center01, center12, center20 }, this));
            }
            // After the swap, cells holds the new generation and the old list is emptied to
            // collect the next pass.
            GeneralHelper.Swap(ref cells, ref cellsRecursion);
            cellsRecursion.Clear();
        }

        foreach (Vertex vertex in vertices)
        {
            // Normalising and scaling pushes every corner and midpoint out onto the sphere; the
            // jitter is applied afterwards, so the surface ends up slightly uneven.
            vertex.SetRadius(radius);
            vertex.CurrentPosition += UnityEngine.Random.insideUnitSphere * randomOffset;
        }

        if(cachedMeshCreator == null)
        {
            // Capacity comes from the final cell count, with three entries per triangle.
            cachedMeshCreator = new CachedMeshCreator(cells.Count, cells.Count * 3);
        }
        else
        {
            cachedMeshCreator.Clear(true);
        }

        RefreshMesh();
    }

    /// <summary>
    /// Returns the midpoint of edge a-b, creating it only the first time that edge is seen. Sorting
    /// the two indices makes the key the same for either order. For example, indices 5 and 11 give
    /// 5 + 11 * 1000000 = 11000005 whether called as (5, 11) or (11, 5).
    /// </summary>
    Vertex CreateOrGetCenterVertex(Vertex a, Vertex b)
    {
        int aIdentifier = a.Index.GetHashCode();
        int bIdentifier = b.Index.GetHashCode();
        int min = Mathf.Min(aIdentifier, bIdentifier);
        int max = Mathf.Max(aIdentifier, bIdentifier);
        int centerIdentifier = min + max * 1000000;
        if (centerVertexByIdentifier.ContainsKey(centerIdentifier))
        {
            return centerVertexByIdentifier[centerIdentifier];
        }
        // The new vertex takes the next free index, so its index always matches its position in
        // the vertices list.
        Vertex vertex = new Vertex(vertices.Count, (a.CurrentPosition + b.CurrentPosition)/2f, this);
        vertices.Add(vertex);
        centerVertexByIdentifier.Add(centerIdentifier, vertex);
        return vertex;
    }

    /// <summary>
    /// Pushes the current cell triangles into the mesh and, in play mode, rebuilds the wireframe
    /// from that same mesh.
    /// </summary>
    void RefreshMesh()
    {
        foreach (var cell in cells)
        {
            cell.AddOrUpdate(cachedMeshCreator);
        }

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if(meshFilter.sharedMesh == null)
        {
            // A mesh is created on first use so the builder always has a target to fill.
            meshFilter.sharedMesh = new Mesh();
        }
        meshFilter.sharedMesh = cachedMeshCreator.UpdateMesh(meshFilter.sharedMesh);

        // Rewinding after the upload lets the next refresh overwrite in place.
        cachedMeshCreator.Clear(false);

        //Vectrosity
        if (Application.isPlaying)
        {
            if (line == null)
            {
                // Created once and then reused; the 3D camera and canvas layer are set only at
                // creation.
                line = new VectorLine("Wireframe", new Vector3[0], null, 1f, LineType.Discrete);
                VectorLine.SetCamera3D(support.BackgroundCamera);
                VectorLine.canvas3D.gameObject.AssignLayerToHierarchy(gameObject.layer);
            }
            // The wireframe is regenerated from the freshly uploaded mesh and follows this
            // transform, so it turns with the sphere.
            line.MakeWireframe(meshFilter.sharedMesh);
            line.drawTransform = transform;
            line.color = lineColor;
            line.lineWidth = lineWidth;
            if (lineMaterial != null)
            {
                line.material = lineMaterial;
            }
            line.Draw3DAuto();
        }
        else
        {
            line = null;
        }
    }

    /// <summary>
    /// One triangle of the sphere, holding its three vertex objects and a colour sampled once from
    /// the gradient at a random point.
    /// </summary>
    private class Cell
    {
        BackgroundIcosahedron parent;
        private Color color;

        public Cell(Vertex[] vertices, BackgroundIcosahedron parent)
        {
            this.Vertices = vertices;
            this.parent = parent;
            this.color = parent.cellColor.Evaluate(UnityEngine.Random.value);
        }

        public Vertex[] Vertices { get; private set; }

        /// <summary>
        /// Average of the corner positions, computed on each access.
        /// </summary>
        public Vector3 Center
        {
            get
            {
                Vector3 center = new Vector3();
                for (int i = 0; i < Vertices.Length; ++i)
                {
                    center += Vertices[i].CurrentPosition;
                }
                center /= Vertices.Length;
                return center;
            }
        }
    
        /// <summary>
        /// Writes this triangle into the builder with one flat normal and the cell colour on all
        /// three corners.
        /// </summary>
        public void AddOrUpdate(CachedMeshCreator cachedMeshCreator)
        {
            Vector3 a = Vertices[0].CurrentPosition;
            Vector3 b = Vertices[1].CurrentPosition;
            Vector3 c = Vertices[2].CurrentPosition;
            // Swapping the first and last corner reverses the winding, which also flips the
            // cross-product normal, so the faces point the other way.
            if(!parent.windForward)
            {
                GeneralHelper.Swap(ref a, ref c);
            }
            Vector3 normal = Vector3.Cross(b - a, c - a).normalized;

            MeshVertex vertexA = cachedMeshCreator.CreateOrUpdateVertex(a, normal, color, new Vector2());
            MeshVertex vertexB = cachedMeshCreator.CreateOrUpdateVertex(b, normal, color, new Vector2());
            MeshVertex vertexC = cachedMeshCreator.CreateOrUpdateVertex(c, normal, color, new Vector2());
            cachedMeshCreator.AddOrUpdateTriangle(vertexA, vertexB, vertexC, true);
        }
    }

    /// <summary>
    /// A sphere point carrying its list index, which midpoint keys are built from, and a mutable
    /// position.
    /// </summary>
    private class Vertex
    {
        double[] defaultVertexPositionArray = new double[2];

        public Vertex(int index, Vector3 position, BackgroundIcosahedron parent)
        {
            this.Index = index;
            this.CurrentPosition = position;
            this.defaultVertexPositionArray[0] = position.x;
            this.defaultVertexPositionArray[1] = position.y;
        }

        public int Index { get; private set; }
        public Vector3 CurrentPosition { get; set; }

        /// <summary>
        /// Keeps the direction from the origin and sets the length to the radius.
        /// </summary>
        public void SetRadius(float radius)
        {
            this.CurrentPosition = CurrentPosition.normalized * radius;
        }
    }
}
