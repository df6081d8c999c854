/*
 * Contract that triangulates a 2D vertex array and returns an int index array.
 */
using UnityEngine;

public interface IRageTriangulator
{
	int[] Triangulate(Vector2[] verts);
}
