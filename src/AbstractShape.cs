/*
 * Wraps the RageSpline on the same GameObject as a shape whose outline and anti-alias widths fall
 * back to the shared VisualSettings when its own are zero or less. Subclasses size the point list,
 * then set each point together with a PointType that decides whether it is catchable, and call
 * RefreshMesh, which rebuilds the spline, recomputes BoundingRadius and reports through
 * EventRefreshed whether points were set since the last rebuild. Colours go to the spline and
 * alpha to the renderer material, and both are echoed to listeners through events. CheckCollision
 * tests a point or a movement segment against the spline's world-space polygon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractShape : MonoBehaviour
{
	public delegate void RefreshDelegate(bool pointsChanged);

	public delegate void StatusChangedDelegate(AbstractShape shape);

	public delegate void RefreshColorDelegate(Color? outlineColor, Color? fillColor, Color? outlineColorGlow);

	public delegate void RefreshColorAlphaDelegate(float percent);

	[SerializeField]
	private float outlineWidth;

	[SerializeField]
	private float antiAliasWidth;

	[SerializeField]
	private bool glow;

	[SerializeField]
	private bool ignoreShape;

	[SerializeField]
	private bool refreshPhysics;

	[SerializeField]
	private int vertexDensity;

	protected VisualSettings visualSettings;

	protected RageSpline rageSpline;

	/// <summary>
	/// Indexed like the spline's points. It is sized by RefreshPointCount and filled by
	/// SetNaturalPoint and SetNonNaturalPoint, so GetPointType and IsPointCatchable read it only
	/// after those have run.
	/// </summary>
	private PointType[] createdPointTypes;

	/// <summary>
	/// Set whenever points are resized or moved, reported once by RefreshMesh through
	/// EventRefreshed, then cleared there.
	/// </summary>
	private bool pointsChanged;

	/// <summary>
	/// Set once renderer.material has been written, which gives this renderer its own material
	/// instance; OnDestroy then destroys that instance.
	/// </summary>
	private bool materialCreated;

	/// <summary>
	/// Multiplied with _transparentPercent to give EffectiveTransparency; both start at 1 in Awake.
	/// </summary>
	private float _appearingPercent;

	private float _transparentPercent;

	[SerializeField]
	[HideInInspector]
	private Color defaultOutlineColor;

	[SerializeField]
	[HideInInspector]
	private Color defaultFillColor;

	/// <summary>
	/// Serialized so the default colours are captured from the spline only the first time and kept
	/// from then on.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private bool colorsSet;

	[SerializeField]
	protected float scale = 1f;

	/// <summary>
	/// A squared distance, so a movement shorter than about 0.001 units skips the segment test.
	/// </summary>
	private const float CheckCollisionMovementDistanceSq = 1.0000001E-06f;

	/// <summary>
	/// Shared by every shape and keyed by point count, so shapes with the same count reuse one
	/// buffer that each call overwrites.
	/// </summary>
	private static readonly Dictionary<int, Vector2[]> checkCollisionPointArrayCache = new Dictionary<int, Vector2[]>();

	public event RefreshDelegate EventRefreshed;

	public event RefreshColorDelegate EventRefreshedColor;

	public event RefreshColorAlphaDelegate EventRefreshedColorAlpha;

	public event StatusChangedDelegate EventIgnoreShapeStatusChanged;

	public Color DefaultOutlineColor
	{
		get
		{
			return this.defaultOutlineColor;
		}
		private set
		{
			this.defaultOutlineColor = value;
		}
	}

	public Color DefaultFillColor
	{
		get
		{
			return this.defaultFillColor;
		}
		private set
		{
			this.defaultFillColor = value;
		}
	}

	/// <summary>
	/// Distance from the spline's local origin to its farthest point position; control points are
	/// not counted.
	/// </summary>
	public float BoundingRadius
	{
		get;
		private set;
	}

	/// <summary>
	/// Refresh runs before the colours are read, and both percents start at 1, so the shape begins
	/// fully opaque.
	/// </summary>
	protected virtual void Awake()
	{
		this.visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
		this.rageSpline = base.gameObject.GetComponent<RageSpline>();
		this._transparentPercent = 1f;
		this._appearingPercent = 1f;
		this.Refresh();
		if (!this.colorsSet)
		{
			this.DefaultOutlineColor = this.rageSpline.GetOutlineColor1();
			this.DefaultFillColor = this.rageSpline.GetFillColor1();
			this.colorsSet = true;
		}
	}

	protected virtual void OnDestroy()
	{
		if (this.materialCreated)
		{
			UnityEngine.Object.Destroy(base.renderer.material);
		}
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// Resolves the singleton and the spline again when they are still null, so this works even if
	/// Awake has not set them.
	/// </summary>
	public virtual void Refresh()
	{
		if (this.visualSettings == null)
		{
			this.visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
		}
		if (this.rageSpline == null)
		{
			this.rageSpline = base.gameObject.GetComponent<RageSpline>();
		}
		this.RefreshVisualSettings();
	}

	private void RefreshVisualSettings()
	{
		this.rageSpline.SetPhysics(RageSpline.Physics.None);
		// A width of zero or less means the shared value is used: outlineWidth 0 takes
		// visualSettings.OutlineWidth, while 0.5 keeps 0.5.
		this.rageSpline.SetOutlineWidth((this.outlineWidth <= 0f) ? this.visualSettings.OutlineWidth : this.outlineWidth);
		this.rageSpline.SetAntialiasingWidth((this.antiAliasWidth <= 0f) ? this.visualSettings.AntiAliasWidth : this.antiAliasWidth);
	}

	/// <summary>
	/// Fewer than 2 throws. The type array is reallocated, and so cleared, only when its length
	/// differs. Points are then removed from the end or appended at the origin, so going from 5 to
	/// 3 removes index 4 and then index 3. pointsChanged is set only when the count really changed.
	/// </summary>
	public void RefreshPointCount(int targetCount)
	{
		if (targetCount < 2)
		{
			throw new ArgumentException("You can't have a shape with less than 2 points.");
		}
		if (this.createdPointTypes == null || this.createdPointTypes.Length != targetCount)
		{
			this.createdPointTypes = new PointType[targetCount];
		}
		if (this.rageSpline.GetPointCount() == targetCount)
		{
			return;
		}
		while (this.rageSpline.GetPointCount() > targetCount)
		{
			this.rageSpline.RemovePoint(this.rageSpline.GetPointCount() - 1);
		}
		while (this.rageSpline.GetPointCount() < targetCount)
		{
			this.rageSpline.AddPoint(this.rageSpline.GetPointCount(), Vector3.zero);
		}
		this.pointsChanged = true;
	}

	/// <summary>
	/// The outer control point mirrors the inner one, so an inner control of (1,0) gives an outer
	/// control of (-1,0).
	/// </summary>
	protected void SetNaturalPoint(int i, Vector3 position, Vector3 innerControlPoint, PointType pointType, float widthMultiplier = 1f)
	{
		this.rageSpline.SetPoint(i, position, innerControlPoint, -innerControlPoint, widthMultiplier, true);
		this.createdPointTypes[i] = pointType;
		this.pointsChanged = true;
	}

	protected void SetNonNaturalPoint(int i, Vector3 position, Vector3 innerControlPoint, Vector3 outerControlPoint, PointType pointType, float widthMultiplier = 1f)
	{
		this.rageSpline.SetPoint(i, position, innerControlPoint, outerControlPoint, widthMultiplier, false);
		this.createdPointTypes[i] = pointType;
		this.pointsChanged = true;
	}

	/// <summary>
	/// Vertex density is applied before the rebuild. The radius is recomputed before
	/// EventRefreshed, so handlers see the new value, and the flag is cleared only after they have
	/// run.
	/// </summary>
	protected virtual void RefreshMesh()
	{
		if (this.vertexDensity > 0)
		{
			this.rageSpline.VertexDensity = this.vertexDensity;
		}
		if (Application.isPlaying)
		{
			this.rageSpline.RefreshMesh(true, true, this.refreshPhysics);
		}
		else
		{
			this.rageSpline.RefreshMeshInEditor(true, true, this.refreshPhysics);
		}
		this.RefreshRadius();
		if (this.EventRefreshed != null)
		{
			this.EventRefreshed(this.pointsChanged);
		}
		this.pointsChanged = false;
	}

	/// <summary>
	/// Points at (3,4) and (1,0) give a largest squared length of 25 and a radius of 5; a spline
	/// with no points gives 0.
	/// </summary>
	public void RefreshRadius()
	{
		float maxSqrMagnitude = 0f;
		for (int i = 0; i < this.rageSpline.GetPointCount(); i++)
		{
			float sqrMagnitude = this.rageSpline.GetPosition(i).sqrMagnitude;
			if (sqrMagnitude > maxSqrMagnitude)
			{
				maxSqrMagnitude = sqrMagnitude;
			}
		}
		this.BoundingRadius = Mathf.Sqrt(maxSqrMagnitude);
	}

	public Vector3 GetPointWorldPosition(int pointIndex)
	{
		return this.rageSpline.GetPositionWorldSpace(pointIndex);
	}

	public int PointCount
	{
		get
		{
			return this.rageSpline.GetPointCount();
		}
	}

	/// <summary>
	/// First checks whether the current position lies in or on the polygon. Only then, if the
	/// position moved at least the threshold distance, it checks whether the path from the previous
	/// position crosses the polygon's edges.
	/// </summary>
	public bool CheckCollision(Vector2 previousWorldPosition, Vector2 currentWorldPosition)
	{
		Vector2[] worldPoints;
		if (!AbstractShape.checkCollisionPointArrayCache.ContainsKey(this.rageSpline.GetPointCount()))
		{
			worldPoints = new Vector2[this.rageSpline.GetPointCount()];
			AbstractShape.checkCollisionPointArrayCache[this.rageSpline.GetPointCount()] = worldPoints;
		}
		else
		{
			worldPoints = AbstractShape.checkCollisionPointArrayCache[this.rageSpline.GetPointCount()];
		}
		for (int i = 0; i < worldPoints.Length; i++)
		{
			worldPoints[i] = this.rageSpline.GetPositionWorldSpace(i);
		}
		if (MathUtil.PolygonContainsOrTouches(worldPoints, currentWorldPosition))
		{
			return true;
		}
		if (previousWorldPosition != currentWorldPosition)
		{
			float sqrMagnitude = (previousWorldPosition - currentWorldPosition).sqrMagnitude;
			if (sqrMagnitude >= CheckCollisionMovementDistanceSq && MathUtil.CheckPolygonLineIntersection(worldPoints, previousWorldPosition, currentWorldPosition))
			{
				return true;
			}
		}
		return false;
	}

	public PointType GetPointType(int pointIndex)
	{
		return this.createdPointTypes[pointIndex];
	}

	public bool IsPointCatchable(int pointIndex)
	{
		return this.createdPointTypes[pointIndex] != PointType.Ignore;
	}

	/// <summary>
	/// A null colour falls back to the stored default. outlineColorGlow is not applied to the
	/// spline; listeners get all three arguments exactly as passed, nulls included.
	/// </summary>
	public void RefreshColors(Color? outlineColor = null, Color? fillColor = null, Color? outlineColorGlow = null)
	{
		this.rageSpline.SetOutlineColor1((outlineColor == null) ? this.DefaultOutlineColor : outlineColor.Value);
		this.rageSpline.SetFillColor1((fillColor == null) ? this.DefaultFillColor : fillColor.Value);
		this.rageSpline.RefreshMesh(false, false, false);
		if (this.EventRefreshedColor != null)
		{
			this.EventRefreshedColor(outlineColor, fillColor, outlineColorGlow);
		}
	}

	/// <summary>
	/// Sets only the transparency factor; the alpha actually applied is this value times
	/// AppearingPercent.
	/// </summary>
	public void RefreshColors(float percent)
	{
		this._transparentPercent = percent;
		this.RefreshAlpha();
	}

	/// <summary>
	/// Writes white with the combined alpha to the material, so a transparency of 0.5 with
	/// appearing at 0.4 gives alpha 0.2, and listeners get that same 0.2.
	/// </summary>
	private void RefreshAlpha()
	{
		float effectiveTransparency = this.EffectiveTransparency;
		base.renderer.material.color = new Color(1f, 1f, 1f, effectiveTransparency);
		this.materialCreated = true;
		if (this.EventRefreshedColorAlpha != null)
		{
			this.EventRefreshedColorAlpha(effectiveTransparency);
		}
	}

	public float Scale
	{
		get
		{
			return this.scale;
		}
		set
		{
			this.scale = value;
		}
	}

	public bool Glow
	{
		get
		{
			return this.glow;
		}
	}

	public bool IgnoreShape
	{
		get
		{
			return this.ignoreShape;
		}
		set
		{
			// EventIgnoreShapeStatusChanged is raised only on a real change, never when the same
			// value is assigned again.
			if (this.ignoreShape == value)
			{
				return;
			}
			this.ignoreShape = value;
			if (this.EventIgnoreShapeStatusChanged != null)
			{
				this.EventIgnoreShapeStatusChanged(this);
			}
		}
	}

	public float AppearingPercent
	{
		get
		{
			return this._appearingPercent;
		}
		set
		{
			// Clamped to 0..1, so 1.3 becomes 1; if the clamped value equals the current one, no
			// alpha refresh or event happens.
			value = Mathf.Clamp01(value);
			if (this._appearingPercent == value)
			{
				return;
			}
			this._appearingPercent = value;
			this.RefreshAlpha();
		}
	}

	public float TransparentPercent
	{
		get
		{
			return this._transparentPercent;
		}
	}

	public float EffectiveTransparency
	{
		get
		{
			return this._transparentPercent * this._appearingPercent;
		}
	}
}
