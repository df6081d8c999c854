/*
 * Wraps a MeshCreator so a mesh can be rebuilt in place. Vertices and triangles are written in
 * order through running indices, reusing existing slots when there are any and appending
 * otherwise. Clear(false) only rewinds the indices so the next pass overwrites the same slots,
 * while Clear(true) also clears the underlying creator. A pass writes everything and then calls
 * UpdateMesh or CreateMesh.
 */
using UnityEngine;

public class CachedMeshCreator {
    private MeshCreator meshCreator;
    private int updateVertexIndex = 0;
    private int updateTriangleIndex = 0;

    public CachedMeshCreator(int estimatedTriangleCount, int estimatedVertexCount) {
        meshCreator = new MeshCreator(estimatedTriangleCount, estimatedVertexCount);
    }

    public void Clear(bool recreate) {
        if (recreate) {
            meshCreator.Clear();
        }
        this.updateVertexIndex = 0;
        this.updateTriangleIndex = 0;
    }

    public MeshVertex CreateOrUpdateVertex(Vector3 position, Vector3 normal, Color color, Vector2 uv = new Vector2()) {
        MeshVertex meshVertex;
        // A reused vertex object is changed in place, so triangles that already reference it see
        // the new data; an appended vertex records its list index in TempIndex.
        if (updateVertexIndex < meshCreator.MeshVertices.Count) {
            meshVertex = meshCreator.MeshVertices[updateVertexIndex];
            meshVertex.Position = position;
            meshVertex.Normal = normal;
            meshVertex.Color = color;
            meshVertex.UV = uv;
        } else {
            meshVertex = new MeshVertex(position, normal, color, uv);
            meshVertex.TempIndex = meshCreator.MeshVertices.Count;
            meshCreator.MeshVertices.Add(meshVertex);
        }
        updateVertexIndex++;
        return meshVertex;
    }

    public void AddOrUpdateTriangle(MeshVertex a, MeshVertex b, MeshVertex c, bool ignoreIfIndexExists) {
        if (updateTriangleIndex < meshCreator.MeshTriangles.Count) {
            // Leaving the old triangle untouched depends on the caller writing vertices in the
            // same order each pass, so that its references land on the updated slots.
            if (!ignoreIfIndexExists) {
                var triangle = meshCreator.MeshTriangles[updateTriangleIndex];
                triangle.Update(a, b, c);
            }
        } else {
            meshCreator.AddTriangle(a, b, c);
        }
        updateTriangleIndex++;
    }

    /// <summary>
    /// Splits quad abcd into triangles abc and acd, which advances the triangle index by two.
    /// </summary>
    public void AddOrUpdateQuad(MeshVertex a, MeshVertex b, MeshVertex c, MeshVertex d, bool ignoreIfIndexExists) {
        AddOrUpdateTriangle(a, b, c, ignoreIfIndexExists);
        AddOrUpdateTriangle(a, c, d, ignoreIfIndexExists);
    }

    public Mesh CreateMesh() {
        return meshCreator.CreateMesh();
    }

    public Mesh UpdateMesh (Mesh mesh) {
        return meshCreator.UpdateMesh(mesh);
    }
}
