// Stand-in for the RageSpline asset: the fill triangulator (ear clipping of the sampled outline polygon).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ear clipping for a simple polygon of either winding. What cannot be clipped (a self-crossing
/// outline) is closed with a fan, so n vertices always give n-2 triangles.
/// </summary>
public class RageEarClipTriangulator : IRageTriangulator
{
	public int[] Triangulate(Vector2[] verts)
	{
		List<int> triangles = new List<int>();
		if (verts.Length < 3)
		{
			return triangles.ToArray();
		}
		List<int> remaining = new List<int>();
		float doubleArea = 0f;
		for (int i = 0; i < verts.Length; i++)
		{
			remaining.Add(i);
			Vector2 a = verts[i];
			Vector2 b = verts[(i + 1) % verts.Length];
			doubleArea += a.x * b.y - b.x * a.y;
		}
		float winding = doubleArea >= 0f ? 1f : -1f;
		int index = 0;
		int triesLeft = remaining.Count;
		while (remaining.Count > 3 && triesLeft > 0)
		{
			int count = remaining.Count;
			index %= count;
			int previous = remaining[(index + count - 1) % count];
			int current = remaining[index];
			int next = remaining[(index + 1) % count];
			if (IsEar(verts, remaining, previous, current, next, winding))
			{
				triangles.Add(previous);
				triangles.Add(current);
				triangles.Add(next);
				remaining.RemoveAt(index);
				triesLeft = remaining.Count;
			}
			else
			{
				index++;
				triesLeft--;
			}
		}
		for (int i = 1; i + 1 < remaining.Count; i++)
		{
			triangles.Add(remaining[0]);
			triangles.Add(remaining[i]);
			triangles.Add(remaining[i + 1]);
		}
		return triangles.ToArray();
	}

	private static bool IsEar(Vector2[] verts, List<int> remaining, int previous, int current, int next, float winding)
	{
		Vector2 a = verts[previous];
		Vector2 b = verts[current];
		Vector2 c = verts[next];
		if (Cross(a, b, c) * winding <= 0f)
		{
			return false;
		}
		foreach (int other in remaining)
		{
			if (other == previous || other == current || other == next)
			{
				continue;
			}
			Vector2 p = verts[other];
			if (Cross(a, b, p) * winding >= 0f && Cross(b, c, p) * winding >= 0f && Cross(c, a, p) * winding >= 0f)
			{
				return false;
			}
		}
		return true;
	}

	private static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}
}
