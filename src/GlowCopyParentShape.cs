/*
 * Keeps a glow spline that mirrors the outline of the parent object's AbstractShape and redraws it
 * whenever the parent reports a change. On enable it subscribes to three parent events: a point
 * refresh copies the parent's points, scaled, and rebuilds the mesh; a colour refresh recolours
 * with the parent's glow colour; an alpha refresh fades the material. Width, anti-aliasing and
 * vertex density come from this component when set to a positive value, otherwise from
 * VisualSettings or the parent spline. Outline and fill colours captured once from the spline act
 * as fallbacks when no colour is given.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(RageSpline))]
public class GlowCopyParentShape : MonoBehaviour {
	[SerializeField]
	private float zDepth = 1.0f;
	[SerializeField]
	private float scale = 1.0f;
	[SerializeField]
	private float scaleControlPoints = 1.0f;
	[SerializeField]
	private float outlineWidth;
	[SerializeField]
	private float antiAliasWidth;
	[SerializeField]
	private int vertexDensity;

	protected RageSpline rageSpline;
	protected AbstractShape parentShape;
	protected RageSpline parentRageSpline;
    VisualSettings visualSettings;

	bool materialCreated;

	[HideInInspector]
	[SerializeField]
	Color defaultOutlineColor;
	[HideInInspector]
	[SerializeField]
	Color defaultFillColor;
	[HideInInspector]
	[SerializeField]
	bool colorsSet;

	public Color DefaultOutlineColor {
		get { return defaultOutlineColor; }
		private set { defaultOutlineColor = value; }
	}

	public Color DefaultFillColor {
		get { return defaultFillColor; }
		private set { defaultFillColor = value; }
	}

	protected void Awake() {
		// Outside play mode the flag is cleared, so each edit-mode load re-reads the default
		// colours from the spline's current colours.
		if (!Application.isPlaying) {
			colorsSet = false;
		}
		rageSpline = gameObject.GetComponent<RageSpline>();

		parentShape = transform.parent.GetComponent<AbstractShape>();
		parentRageSpline = parentShape.GetComponent<RageSpline>();

		visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;

		// In play mode the serialized defaults are kept, so colours applied at runtime are not
		// captured as new defaults.
		if (!colorsSet) {
			DefaultOutlineColor = rageSpline.GetOutlineColor1();
			DefaultFillColor = rageSpline.GetFillColor1();
			colorsSet = true;
		}

		// Only Z is forced, which sets the glow's depth relative to the parent while keeping its
		// X/Y placement.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, zDepth);
	}
	
	protected virtual void OnDestroy() {
		// The flag is set only by the alpha overload of RefreshColors, which reads
		// renderer.material and so makes Unity create a per-renderer material instance that this
		// component destroys here.
		if (materialCreated) {
			Destroy(renderer.material);
		}
	}

	protected void OnEnable() {
		// Parent references are fetched again here and in OnDisable, so subscribe and unsubscribe
		// both use the current parent's shape.
		parentShape = transform.parent.GetComponent<AbstractShape>();
		parentRageSpline = parentShape.GetComponent<RageSpline>();

		Refresh(true);
		parentShape.EventRefreshed += OnParentShapeRefreshed;
		parentShape.EventRefreshedColor += OnParentShapeRefreshedColor;
		parentShape.EventRefreshedColorAlpha += OnParentShapeRefreshedColorAlpha;
	}
	
	protected void OnDisable() {
		parentShape = transform.parent.GetComponent<AbstractShape>();
		parentRageSpline = parentShape.GetComponent<RageSpline>();

		parentShape.EventRefreshed -= OnParentShapeRefreshed;
		parentShape.EventRefreshedColor -= OnParentShapeRefreshedColor;
		parentShape.EventRefreshedColorAlpha -= OnParentShapeRefreshedColorAlpha;
	}

	void OnParentShapeRefreshed(bool pointsChanged) {
		Refresh(true);
	}

	void OnParentShapeRefreshedColor(Color? outlineColor, Color? fillColor, Color? outlineColorGlow) {
		RefreshColors(outlineColorGlow, null);
	}

	void OnParentShapeRefreshedColorAlpha(float percent) {
		RefreshColors(percent);
	}

	public void Refresh(bool refreshPoints) {
		// Turning the parent's Glow off hides the renderer and disables the spline; the early
		// return then skips all point and mesh work.
		renderer.enabled = parentShape.Glow;
		rageSpline.enabled = parentShape.Glow;
		if (!parentShape.Glow) {
			return;
		}

		if (refreshPoints) {
			RefreshPoints();
		}
		RefreshMesh();
	}

	private void RefreshPoints() {
		int parentPointCount = parentRageSpline.GetPointCount();
		RefreshPointCount(parentPointCount);
		for (int i = 0; i < parentPointCount; i++) {
			// Anchor positions are scaled by scale and control handles by scaleControlPoints.
			// Handles are read in point space, relative to their anchor. Per-point outline width
			// and the natural flag are copied unchanged.
			rageSpline.SetPoint(i, parentRageSpline.GetPosition(i) * scale, parentRageSpline.GetInControlPositionPointSpace(i) * scaleControlPoints, parentRageSpline.GetOutControlPositionPointSpace(i) * scaleControlPoints, parentRageSpline.GetOutlineWidth(i), parentRageSpline.GetNatural(i));
		}
	}

    public void RefreshPointCount(int targetCount) {
		// Throws before the spline is touched, so a parent with fewer than two points leaves the
		// glow unchanged.
		if (targetCount < 2) {
			throw new ArgumentException("You can't have a shape with less than 2 points.");
		}

        if (rageSpline.GetPointCount() == targetCount) {
			return;
		}
        // Surplus points are removed from the end. Points added below start at zero and are
        // overwritten by the caller, as RefreshPoints does for every index.
        while (rageSpline.GetPointCount() > targetCount) {
        	rageSpline.RemovePoint(rageSpline.GetPointCount() - 1);
        }
        while (rageSpline.GetPointCount() < targetCount) {
            rageSpline.AddPoint(rageSpline.GetPointCount(), Vector3.zero);
        }
	}

	protected void RefreshMesh() {
		rageSpline.SetPhysics(RageSpline.Physics.None);
		// Any value of zero or less falls back to VisualSettings. For example, outlineWidth 0
		// takes visualSettings.OutlineWidth, while 0.3 is used as is.
		rageSpline.SetOutlineWidth(outlineWidth > 0.0f ? outlineWidth : visualSettings.OutlineWidth);
		rageSpline.SetAntialiasingWidth(antiAliasWidth > 0.0f ? antiAliasWidth : visualSettings.AntiAliasWidth);
		rageSpline.VertexDensity = vertexDensity > 0 ? vertexDensity : parentRageSpline.VertexDensity;
		// Play mode and the editor use different RageSpline rebuild calls; the three flags are the
		// same in both.
		if (Application.isPlaying) {
			rageSpline.RefreshMesh(true, true, false);
		} else {
			rageSpline.RefreshMeshInEditor(true, true, false);
		}
	}

	public void RefreshColors(Color? outlineColor, Color? fillColor) {
		// The fillColor argument is replaced. When the spline draws a fill, it takes the outline
		// colour; otherwise it is null and the default fill colour is applied. For example, a red
		// glow colour on a filled spline gives a red outline and a red fill.
		fillColor = rageSpline.GetFill() != RageSpline.Fill.None ? outlineColor : null;
		rageSpline.SetOutlineColor1(outlineColor.HasValue ? outlineColor.Value : DefaultOutlineColor);
		rageSpline.SetFillColor1(fillColor.HasValue ? fillColor.Value : DefaultFillColor);
		rageSpline.RefreshMesh(false, false, false);
	}

	public void RefreshColors(float percent) {
		// A white tint with alpha set to percent fades the whole glow without changing its hue.
		renderer.material.color = new Color(1.0f, 1.0f, 1.0f, percent);
		materialCreated = true;
	}

	public float Scale {
		get { return scale; }
	}

	public float ScaleControlPoints {
		get { return scaleControlPoints; }
	}

	public int VertexDensity {
		get { return vertexDensity; }
		set { vertexDensity = value; }
	}
}
