/*
 * Copies a net spline onto this object's own RageSpline so the copy can shrink toward a centre and
 * fade. Initialize must run first: it copies styling, outline, material tint and every point, can
 * whiten the colours, and records each point's world offset from the centre. UpdateShape then
 * places each point at centre plus offset times scale plus shake, and scales the copied alpha by
 * one minus percent.
 */
using UnityEngine;

public class PlayerVanishingNetShape : MonoBehaviour
{
	[SerializeField]
	private bool everythingButRedToGreyscale = false;

	private RageSpline rageSpline;

	private Vector2[] originalPointPositionsFromCenter;

	private Vector2 center;

	private bool materialCreated;

	private Color originalMaterialColor;

	[SerializeField]
	private bool shrink = true;

	[SerializeField]
	private bool fade = true;

	[SerializeField]
	private float startAlpha = 1f;

	[SerializeField]
	private float offsetZ = 2f;

	protected void Awake()
	{
		this.rageSpline = base.GetComponent<RageSpline>();
	}

	protected void OnDestroy()
	{
		if (this.materialCreated)
		{
			Object.Destroy(base.renderer.material);
		}
	}

	public void Initialize(Vector2 center, RageSpline originalNetSpline)
	{
		this.center = center;
		Vector3 position = base.transform.position;
		// Places the copy offsetZ (2 by default) in depth behind or in front of the source,
		// relative to its z.
		position.z = originalNetSpline.transform.position.z + this.offsetZ;
		base.transform.position = position;
		RageSpline.CopyStyling(ref originalNetSpline, this.rageSpline);
		this.originalMaterialColor = originalNetSpline.renderer.material.color;
		// The material is touched only for a non-white tint or a start alpha below 1. Multiplying
		// scales every channel, so white at 0.5 becomes (0.5, 0.5, 0.5, 0.5).
		if (this.originalMaterialColor != Color.white || this.startAlpha < 1f)
		{
			this.originalMaterialColor *= this.startAlpha;
			base.renderer.material.color = this.originalMaterialColor;
			this.materialCreated = true;
		}
		if (this.everythingButRedToGreyscale)
		{
			Color outlineColor = this.rageSpline.GetOutlineColor1();
			Color fillColor = this.rageSpline.GetFillColor1();
			if (this.everythingButRedToGreyscale)
			{
				// Only an exactly pure red outline keeps its colour. The fill always turns white
				// and keeps its alpha, and it is applied only for solid fills.
				if (outlineColor.r != 1f || outlineColor.g != 0f || outlineColor.b != 0f)
				{
					outlineColor.r = 1f;
					outlineColor.g = 1f;
					outlineColor.b = 1f;
				}
				fillColor.r = 1f;
				fillColor.g = 1f;
				fillColor.b = 1f;
			}
			this.rageSpline.SetOutlineColor1(outlineColor);
			if (this.rageSpline.fill == RageSpline.Fill.Solid)
			{
				this.rageSpline.SetFillColor1(fillColor);
			}
		}
		this.rageSpline.SetOutline(originalNetSpline.outline);
		int pointCount = originalNetSpline.GetPointCount();
		// Points are added or removed at the front; every position is overwritten by the loop
		// below anyway.
		while (this.rageSpline.GetPointCount() > pointCount)
		{
			this.rageSpline.RemovePoint(0);
		}
		while (this.rageSpline.GetPointCount() < pointCount)
		{
			this.rageSpline.AddPoint(0, default(Vector3));
		}
		this.originalPointPositionsFromCenter = new Vector2[pointCount];
		for (int i = 0; i < originalNetSpline.GetPointCount(); i++)
		{
			Vector2 pointPosition = originalNetSpline.GetPositionWorldSpace(i);
			this.originalPointPositionsFromCenter[i] = pointPosition - center;
			this.rageSpline.SetPoint(i, pointPosition, originalNetSpline.transform.TransformDirection(originalNetSpline.GetInControlPositionPointSpace(i)), originalNetSpline.transform.TransformDirection(originalNetSpline.GetOutControlPositionPointSpace(i)), originalNetSpline.GetOutlineWidthMultiplier(i), originalNetSpline.GetNatural(i));
		}
		this.rageSpline.RefreshMesh();
	}

	public void UpdateShape(float percent, float scale, Vector2 shake)
	{
		if (this.shrink)
		{
			// A scale of 0.5 halves each point's distance from the centre before the shake is
			// added.
			for (int i = 0; i < this.originalPointPositionsFromCenter.Length; i++)
			{
				this.rageSpline.SetPoint(i, this.center + this.originalPointPositionsFromCenter[i] * scale + shake);
			}
		}
		if (this.fade)
		{
			Color color = this.originalMaterialColor;
			// With a copied alpha of 0.8, a percent of 0.25 gives 0.6 and a percent of 1 gives 0.
			color.a *= 1f - percent;
			base.renderer.material.color = color;
			this.materialCreated = true;
		}
		this.rageSpline.RefreshMesh(true, true, false);
	}
}
