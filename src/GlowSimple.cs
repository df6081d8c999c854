/*
 * Recolours and fades a glow shape from its parent shape's colour and alpha events. It forwards
 * the parent's glow colour to this object's own AbstractShape.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GlowSimple : MonoBehaviour {
	[SerializeField]
	private float zDepth = 1.0f;

	RageSpline rageSpline;
	AbstractShape myAbstractShape;
	protected AbstractShape parentShape;

	protected void Awake() {
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, zDepth);
	}

	protected void OnEnable() {
		// References are fetched on every enable, so the handlers always target the current
		// parent.
		myAbstractShape = GetComponent<AbstractShape>();
		parentShape = transform.parent.GetComponent<AbstractShape>();
		rageSpline = GetComponent<RageSpline>();

		parentShape.EventRefreshedColor += OnParentShapeRefreshedColor;
		parentShape.EventRefreshedColorAlpha += OnParentShapeRefreshedColorAlpha;
	}
	
	protected void OnDisable() {
		parentShape = transform.parent.GetComponent<AbstractShape>();

		parentShape.EventRefreshedColor -= OnParentShapeRefreshedColor;
		parentShape.EventRefreshedColorAlpha -= OnParentShapeRefreshedColorAlpha;
	}

	void OnParentShapeRefreshedColor(Color? outlineColor, Color? fillColor, Color? outlineColorGlow) {
		// The fill follows the glow colour only when this spline draws a fill; otherwise null is
		// passed for the fill.
		Color? glowFillColor = rageSpline.GetFill() != RageSpline.Fill.None ? outlineColorGlow : null;
		myAbstractShape.RefreshColors(outlineColorGlow, glowFillColor);
	}

	void OnParentShapeRefreshedColorAlpha(float percent) {
		myAbstractShape.RefreshColors(percent);
	}
}
