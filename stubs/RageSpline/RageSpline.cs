// Stand-in for the RageSpline asset: the spline component (points, styling, world space, mesh building).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A closed Bézier spline in the local space of its GameObject, drawn as a mesh: a fill polygon and
/// an outline strip sampled along the curve. Nothing is rendered here; the mesh holds positions,
/// triangles and vertex colours.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class RageSpline : MonoBehaviour
{
	/// <summary>
	/// Only the closed outline is used.
	/// </summary>
	public enum Outline
	{
		Loop
	}

	public enum Fill
	{
		None,
		Solid
	}

	public enum Physics
	{
		None
	}

	private static readonly IRageTriangulator triangulator = new RageEarClipTriangulator();

	public RageCurve spline = new RageCurve();

	public Outline outline = Outline.Loop;

	public Fill fill = Fill.Solid;

	/// <summary>
	/// The least number of samples along the drawn curve; more are taken when VertexDensity asks for
	/// them.
	/// </summary>
	public int vertexCount;

	[SerializeField]
	private int vertexDensity = 3;

	[SerializeField]
	private Color outlineColor1 = Color.black;

	[SerializeField]
	private Color fillColor1 = Color.white;

	[SerializeField]
	private float outlineWidth = 0.05f;

	/// <summary>
	/// This component's own mesh; not serialized, so a clone builds its own instead of writing into
	/// the original's.
	/// </summary>
	private Mesh mesh;

	/// <summary>
	/// Samples per segment of the drawn curve.
	/// </summary>
	public int VertexDensity
	{
		get
		{
			return this.vertexDensity;
		}
		set
		{
			this.vertexDensity = value;
		}
	}

	/// <summary>
	/// Whether the spline draws anything: enabled, its renderer enabled, and a fill or outline that
	/// is switched on and not fully transparent.
	/// </summary>
	public bool Visible
	{
		get
		{
			if (!base.enabled || (base.renderer != null && !base.renderer.enabled))
			{
				return false;
			}
			bool fillShows = this.fill != Fill.None && this.fillColor1.a > 0f;
			return fillShows || this.outlineColor1.a > 0f;
		}
	}

	protected void Awake()
	{
		this.RefreshMesh();
	}

	public static void CopyStyling(ref RageSpline from, RageSpline to)
	{
		to.outline = from.outline;
		to.fill = from.fill;
		to.outlineColor1 = from.outlineColor1;
		to.fillColor1 = from.fillColor1;
		to.outlineWidth = from.outlineWidth;
		to.vertexDensity = from.vertexDensity;
	}

	public int GetPointCount()
	{
		return this.spline.points.Length;
	}

	public void AddPoint(int index, Vector3 position)
	{
		this.spline.AddRageSplinePoint(index, position, Vector3.zero, Vector3.zero, 1f, false);
	}

	public void RemovePoint(int index)
	{
		this.spline.DelPoint(index);
	}

	public void SetPoint(int index, Vector3 position)
	{
		this.spline.points[index].point = position;
	}

	public void SetPoint(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		RageSplinePoint point = this.spline.points[index];
		point.point = position;
		point.inCtrl = inCtrl;
		point.outCtrl = outCtrl;
		point.widthMultiplier = width;
		point.natural = natural;
	}

	public void SetPointWorldSpace(int index, Vector3 position)
	{
		this.SetPoint(index, base.transform.InverseTransformPoint(position));
	}

	/// <summary>
	/// Position and handles in world space; the handles are offsets from the point.
	/// </summary>
	public void SetPointWorldSpace(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		Vector3 localPosition = base.transform.InverseTransformPoint(position);
		Vector3 localIn = base.transform.InverseTransformPoint(position + inCtrl) - localPosition;
		Vector3 localOut = base.transform.InverseTransformPoint(position + outCtrl) - localPosition;
		this.SetPoint(index, localPosition, localIn, localOut, width, natural);
	}

	public Vector3 GetPosition(int index)
	{
		return this.spline.points[index].point;
	}

	public Vector3 GetPosition(float t)
	{
		return this.spline.GetPoint(t);
	}

	public Vector3 GetPositionWorldSpace(int index)
	{
		return base.transform.TransformPoint(this.GetPosition(index));
	}

	public Vector3 GetPositionWorldSpace(float t)
	{
		return base.transform.TransformPoint(this.GetPosition(t));
	}

	public Vector3 GetInControlPositionPointSpace(int index)
	{
		return this.spline.points[index].InCtrl;
	}

	public Vector3 GetOutControlPositionPointSpace(int index)
	{
		return this.spline.points[index].OutCtrl;
	}

	public bool GetNatural(int index)
	{
		return this.spline.points[index].natural;
	}

	/// <summary>
	/// The absolute outline width at the point: the outline width times the point's multiplier.
	/// </summary>
	public float GetOutlineWidth(int index)
	{
		return this.outlineWidth * this.spline.points[index].widthMultiplier;
	}

	public float GetOutlineWidthMultiplier(int index)
	{
		return this.spline.points[index].widthMultiplier;
	}

	/// <summary>
	/// The length of the whole closed curve, in local units.
	/// </summary>
	public float GetLength()
	{
		return this.spline.GetLength();
	}

	public Color GetOutlineColor1()
	{
		return this.outlineColor1;
	}

	public void SetOutlineColor1(Color color)
	{
		this.outlineColor1 = color;
	}

	public Color GetFillColor1()
	{
		return this.fillColor1;
	}

	public void SetFillColor1(Color color)
	{
		this.fillColor1 = color;
	}

	public Fill GetFill()
	{
		return this.fill;
	}

	public void SetFill(Fill fill)
	{
		this.fill = fill;
	}

	public void SetOutline(Outline outline)
	{
		this.outline = outline;
	}

	public void SetOutlineWidth(float width)
	{
		this.outlineWidth = width;
	}

	/// <summary>
	/// Nothing is rendered, so the width is not kept.
	/// </summary>
	public void SetAntialiasingWidth(float width)
	{
	}

	/// <summary>
	/// No physics is built, so the setting is not kept.
	/// </summary>
	public void SetPhysics(Physics physics)
	{
	}

	public void RefreshMesh()
	{
		this.RefreshMesh(true, true, true);
	}

	/// <summary>
	/// Rebuilds the whole mesh whatever the flags say; physics is never built.
	/// </summary>
	public void RefreshMesh(bool refreshFillTriangulation, bool refreshEdgeTriangulation, bool refreshPhysics)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Color> colors = new List<Color>();
		List<int> triangles = new List<int>();

		List<float> widths;
		List<Vector3> samples = this.SampleCurve(out widths);

		if (this.fill != Fill.None && samples.Count >= 3)
		{
			Vector2[] polygon = new Vector2[samples.Count];
			for (int i = 0; i < samples.Count; i++)
			{
				polygon[i] = samples[i];
				vertices.Add(samples[i]);
				colors.Add(this.fillColor1);
			}
			triangles.AddRange(triangulator.Triangulate(polygon));
		}

		if (samples.Count >= 2)
		{
			int first = vertices.Count;
			for (int i = 0; i < samples.Count; i++)
			{
				Vector3 previous = samples[(i + samples.Count - 1) % samples.Count];
				Vector3 next = samples[(i + 1) % samples.Count];
				Vector3 tangent = (next - previous).normalized;
				Vector3 normal = new Vector3(-tangent.y, tangent.x, 0f) * (this.outlineWidth * widths[i] * 0.5f);
				vertices.Add(samples[i] + normal);
				vertices.Add(samples[i] - normal);
				colors.Add(this.outlineColor1);
				colors.Add(this.outlineColor1);
			}
			for (int i = 0; i < samples.Count; i++)
			{
				int a = first + i * 2;
				int b = first + ((i + 1) % samples.Count) * 2;
				triangles.Add(a);
				triangles.Add(b);
				triangles.Add(a + 1);
				triangles.Add(b);
				triangles.Add(b + 1);
				triangles.Add(a + 1);
			}
		}

		MeshFilter meshFilter = base.GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			meshFilter = base.gameObject.AddComponent<MeshFilter>();
		}
		if (this.mesh == null)
		{
			this.mesh = new Mesh();
		}
		this.mesh.Clear();
		this.mesh.vertices = vertices.ToArray();
		this.mesh.colors = colors.ToArray();
		this.mesh.triangles = triangles.ToArray();
		this.mesh.RecalculateBounds();
		meshFilter.sharedMesh = this.mesh;
	}

	public void RefreshMeshInEditor(bool refreshFillTriangulation, bool refreshEdgeTriangulation, bool refreshPhysics)
	{
		this.RefreshMesh(refreshFillTriangulation, refreshEdgeTriangulation, refreshPhysics);
	}

	/// <summary>
	/// Positions along the whole loop, evenly in t, with the width multiplier at each. The count is
	/// VertexDensity per segment, or vertexCount if that is more.
	/// </summary>
	private List<Vector3> SampleCurve(out List<float> widths)
	{
		List<Vector3> samples = new List<Vector3>();
		widths = new List<float>();
		int pointCount = this.spline.points.Length;
		if (pointCount < 2)
		{
			return samples;
		}
		int sampleCount = Mathf.Max(this.vertexCount, Mathf.Max(this.vertexDensity, 1) * pointCount);
		for (int i = 0; i < sampleCount; i++)
		{
			float t = (float)i / sampleCount;
			samples.Add(this.spline.GetPoint(t));
			widths.Add(this.spline.GetWidthMultiplier(t));
		}
		return samples;
	}
}
