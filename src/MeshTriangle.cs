/*
 * Holds one triangle's three vertex objects in a fixed array that Update overwrites in place, so
 * the triangle can be re-pointed without a new allocation.
 */
using UnityEngine;

public class MeshTriangle {
    public MeshTriangle(MeshVertex a, MeshVertex b, MeshVertex c) {
        MeshVertices = new MeshVertex[] { a, b, c };
    }

    public MeshVertex[] MeshVertices { get; private set; }

    public void Update(MeshVertex a, MeshVertex b, MeshVertex c) {
        MeshVertices[0] = a;
        MeshVertices[1] = b;
        MeshVertices[2] = c;
    }
}
