/*
 * Mutable per-vertex data (position, normal, colour and UV) plus TempIndex, which stays -1 until
 * an owner records the vertex's position in its list.
 */
using UnityEngine;

public class MeshVertex {
    public MeshVertex(Vector3 position, Vector3 normal, Color color, Vector2 uv = new Vector2()) {
        Position = position;
        Normal = normal;
        Color = color;
        UV = uv;
        TempIndex = -1;
    }

    public Vector3 Position { get; set; }
    public Vector3 Normal { get; set; }
    public Color Color { get; set; }
    public Vector2 UV { get; set; }
    public int TempIndex { get; set; }
}
