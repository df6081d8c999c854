/*
 * Shows a fading copy of a destroyed player net, with optional ghost shapes of the entities that
 * broke it and an optional info object at the break point. Initialize copies the original spline's
 * styling and points into this object's spline and records start and end colors. Update then fades
 * the fill from the first frame, waits, fades the outline, ghosts and info together, and finally
 * destroys the object. Initialize must be called after Awake, which creates the countdowns and
 * fetches the spline it fills.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayerDestroyedNet : MonoBehaviour {
	[SerializeField]
	private PlayerVanishingNetShape vanishingNetShapePrefab;
	[SerializeField]
	private DestroyedNetInformation destroyedNetInformationPrefab;

	[SerializeField]
	private float waitUntilFadeTime;
	[SerializeField]
	private float fadingTime;
	[SerializeField]
	private float fillFadingTime;

	/// <summary>
	/// Scales the starting alpha of the copied outline color; the end color is the same color with
	/// alpha 0.
	/// </summary>
	[SerializeField]
	private float alphaFromMultiplierOutline = 1f;
	[SerializeField]
	private float alphaFromMultiplierFill = 1f;

	private RageSpline rageSpline;
	private Color colorOutlineFrom, colorOutlineTo, colorFillFrom, colorFillTo;
	/// <summary>
	/// The waiting phase before the outline fade, the outline fade itself, and the fill fade that
	/// starts right away.
	/// </summary>
	private Countdown countdownUntilFade, countdownFading, countdownFadingFill;

	private List<PlayerVanishingNetShape> vanishingNetShapes;
	private DestroyedNetInformation destroyedNetInformation;

	protected void Awake() {
		this.countdownUntilFade = new Countdown(this.waitUntilFadeTime);
		this.countdownFading = new Countdown(this.fadingTime);
		this.countdownFadingFill = new Countdown(this.fillFadingTime);

		this.rageSpline = GetComponent<RageSpline>();
		this.vanishingNetShapes = new List<PlayerVanishingNetShape>();
	}

	protected void OnDestroy() {
		// Accessing renderer.material gives this object its own material instance, which is
		// destroyed here along with the object.
		Destroy(renderer.material);
	}

	public void Initialize(PlayerNet.DestroyedNetReason reason, RageSpline originalNetSpline, Vector2 breakPosition, IIngameEntity[] offendingEntities) {
		RageSpline.CopyStyling(ref originalNetSpline, this.rageSpline);

		int count = originalNetSpline.GetPointCount();
		// Points are removed or added at index 0 only to match the original's count; the loop
		// below overwrites every point.
		while(this.rageSpline.GetPointCount() > count) {
			this.rageSpline.RemovePoint(0);
		}
		while(this.rageSpline.GetPointCount() < count) {
			this.rageSpline.AddPoint(0, default(Vector3));
		}

		for(int c = 0; c < originalNetSpline.GetPointCount(); c++) {
			this.rageSpline.SetPointWorldSpace(c, originalNetSpline.GetPositionWorldSpace(c), originalNetSpline.GetInControlPositionPointSpace(c), originalNetSpline.GetOutControlPositionPointSpace(c), originalNetSpline.GetOutlineWidth(c), originalNetSpline.GetNatural(c));
		}

		// Copies the vertex count so the rebuilt mesh uses the same setting as the original.
		this.rageSpline.vertexCount = originalNetSpline.vertexCount;
		this.rageSpline.RefreshMesh();

		this.colorOutlineFrom = this.rageSpline.GetOutlineColor1();
		this.colorOutlineFrom.a *= this.alphaFromMultiplierOutline;
		this.colorOutlineTo = this.colorOutlineFrom;
		this.colorOutlineTo.a = 0;

		this.colorFillFrom = this.rageSpline.GetFillColor1();
		this.colorFillFrom.a *= this.alphaFromMultiplierFill;
		this.colorFillTo = this.colorFillFrom;
		this.colorFillTo.a = 0;

		// With a waiting phase, the alpha-scaled start colors are applied immediately so they show
		// while waiting.
		if(this.countdownUntilFade.TimeLeft > 0) {
			this.rageSpline.SetOutlineColor1(this.colorOutlineFrom);
			this.rageSpline.SetFillColor1(this.colorFillFrom);
		}

		// Ghost shapes are only made when both the entity list and the prefab are set.
		if(offendingEntities != null && vanishingNetShapePrefab != null) {
			foreach(IIngameEntity entity in offendingEntities) {
				this.AddEntity(reason, entity);
			}
		}

		Settings settings = Settings.Instance;
		// The info object is parented to this object, so it is destroyed together with the faded
		// net.
		if(this.destroyedNetInformationPrefab != null && settings.InfoLevelShowHelpers) {
			this.destroyedNetInformation = UnityHelper.InstantiateGameObject<DestroyedNetInformation>(this.destroyedNetInformationPrefab, breakPosition);
			this.destroyedNetInformation.transform.parent = transform;
			this.destroyedNetInformation.Initialize(reason, offendingEntities);
		}
	}

	private void AddEntity(PlayerNet.DestroyedNetReason reason, IIngameEntity entity) {
		// Every child shape of the entity gets a ghost, except shapes flagged IgnoreShape.
		foreach(AbstractShape shape in entity.transform.GetComponentsInChildren<AbstractShape>().Where(shape => !shape.IgnoreShape)) {
			RageSpline rs = shape.GetComponent<RageSpline>();
			if(!rs.Visible) {
				//skip non visible items
				continue;
			}

			this.CreateVanishingShape(rs);
		}

		// On an overlap, a player ship entity also gets a ghost of its own spline, added after any
		// of its child shapes.
		if(reason == PlayerNet.DestroyedNetReason.Overlap) {
			PlayerShip ps = entity as PlayerShip;
			if(ps != null) {
				this.CreateVanishingShape(ps.GetComponent<RageSpline>());
			}
		}
	}

	private void CreateVanishingShape(RageSpline shapeRageSpline) {
		PlayerVanishingNetShape vanishingNetShape = UnityHelper.InstantiateGameObject<PlayerVanishingNetShape>(this.vanishingNetShapePrefab, transform.position);
		// Parenting makes each ghost follow this object and be destroyed with it.
		vanishingNetShape.transform.parent = transform;
		vanishingNetShape.Initialize(Vector3.zero, shapeRageSpline);
		vanishingNetShapes.Add(vanishingNetShape);
	}

	protected void Update() {
		// The fill fade runs alongside the waiting phase, independent of the outline fade.
		if(this.countdownFadingFill.TimeLeft >= 0f) {
			this.countdownFadingFill.Update();

			Color color = Color.Lerp(this.colorFillFrom, this.colorFillTo, this.countdownFadingFill.Percent);
			this.rageSpline.SetFillColor1(color);

			//if fading is completed, don't repaint, so the fading starts from the alpha of the fillFading
			if(this.countdownUntilFade.TimeLeft > 0f) {
				this.rageSpline.RefreshMesh(false, false, false);
			}
		}

		// The outline fade only advances once the wait is over; when it reports completion the
		// object is destroyed, with its ghosts and info child.
		if(this.countdownUntilFade.TimeLeft > 0f) {
			this.countdownUntilFade.Update();
		} else {
			if(this.countdownFading.Update()) {
				Destroy(gameObject);
			} else {
				float fadingPercent = this.countdownFading.Percent;

				Color color = Color.Lerp(this.colorOutlineFrom, this.colorOutlineTo, fadingPercent);
				this.rageSpline.SetOutlineColor1(color);

				this.rageSpline.RefreshMesh(false, false, false);

				// Ghosts and the info object fade with the same percent as the outline; the info
				// alpha is the inverse of that percent.
				foreach(PlayerVanishingNetShape s in this.vanishingNetShapes) {
					s.UpdateShape(fadingPercent, 1f, Vector2.zero);
				}

				if(this.destroyedNetInformation != null) {
					this.destroyedNetInformation.AlphaPercent = 1f - fadingPercent;
				}
			}
		}
	}
}
