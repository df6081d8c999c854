using UnityEngine;

/// <summary>
///     A test script to draw a ragespline by stamping a stencil texture along it.
///     First of the rages spline's shape is rendered into the main camera to get the screen space coordinates. Then a render
///     texture is created with a suitable size (by default the smallest power of 2 that is bigger than the required size)
///     and onto that one a copy of our stencil texture is rendered at all screen space coordinates. Finally the resulting
///     texture is used on a mesh that covers the whole spline.
/// </summary>
public class DrawRagesplineTest : MonoBehaviour
{
	#region Inspector Variables

	[SerializeField]
	private MeshRenderer display;

	[SerializeField]
	private Material stencil;

	[SerializeField]
	private AnimationCurve curve;

	[SerializeField]
	private bool worksInEditMode = true;

	[SerializeField]
	private bool autoRefreshOnChange = true;

	/// <summary>
	///     The screen space positions at which the stencil is drawn are separated thorough points in the
	///     ragespline. How many points are generated depends on the length of the spline. This length tells how much the
	///     spline should be stepped through per point. Longer helps performance but the large the bigger the steps from
	///     position to position. Set too large, steps are already visible after some time.
	/// </summary>
	[SerializeField]
	private float stepWidthPerLength = 0.01f;

	/// <summary>
	///     The local scale of the stencil image when being rendered
	/// </summary>
	[SerializeField]
	private float stencilScale = 1.0f;

	/// <summary>
	///     How much the mesh is larger than the required space in spline positions
	/// </summary>
	[SerializeField]
	private int extraPixelSpace = 10;

	#endregion

	#region Properties

	/// <summary>
	///     Gets a value indicating whether this class should work inside the editor.
	/// </summary>
	public bool WorksInEditMode
	{
		get
		{
			return worksInEditMode;
		}
	}

	/// <summary>
	///     Gets a value indicating whether this class should refresh its displayed spline if the target has changed.
	/// </summary>
	public bool AutoRefreshOnChange
	{
		get
		{
			return autoRefreshOnChange;
		}
	}

	#endregion

	#region Unity

	protected virtual void Awake()
	{
		Refresh();
	}

	protected virtual void Update()
	{
	}

	#endregion

	#region Public Stuff

	public void Refresh()
	{
		RefreshInternal();
	}

	#endregion

	#region Private Stuff

	/// <summary>
	///     Refreshes the graphical shape of the spline
	/// </summary>
	private void RefreshInternal()
	{
		RageSpline spline = GetComponent<RageSpline>();

		// determine on how many points should be stepped through the spline to determine where the stencil texture should be drawn in screen space
		stepWidthPerLength = Mathf.Max(stepWidthPerLength, 0.001f);
		// Turns a length step into a normalized step: length 2 with 0.01 gives 0.005, or 200
		// stamps.
		float stepWidth = stepWidthPerLength / spline.GetLength();
		// The division truncates, so the final stamps before the end of the spline can be left
		// out.
		int stampCount = (int)(1f / stepWidth);
		var stampPositions = new Vector2[stampCount];

		// determine the minimum and maximum position in screen space to get the encounded size
		var min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
		var max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
		Camera camera = Camera.main;
		// Screen pixels per world unit along x, used to turn spline positions into pixels.
		float screenScale = camera.WorldToScreenPoint(Vector3.one).x - camera.WorldToScreenPoint(Vector3.zero).x;

		for (int i = 0; i < stampCount; i++)
		{
			var basePosition = spline.GetPosition(i * stepWidth);
			var screenPosition = basePosition * screenScale;

			// flip Y because window coordinates and screen coordinates are inverted
			screenPosition.y *= -1f;
			stampPositions[i] = screenPosition;

			if (min.x > screenPosition.x)
			{
				min.x = screenPosition.x;
			}
			if (max.x < screenPosition.x)
			{
				max.x = screenPosition.x;
			}
			if (min.y > screenPosition.y)
			{
				min.y = screenPosition.y;
			}
			if (max.y < screenPosition.y)
			{
				max.y = screenPosition.y;
			}
		}

		// prepare the texture for rendering with the minimum size possible; stamps are centered on the spline's local origin,
		// so the texture reaches as far to each side of it as the farthest stamp
		float extentX = Mathf.Max(-min.x, max.x);
		float extentY = Mathf.Max(-min.y, max.y);
		var screenSpaceRect = new Rect(-extentX, -extentY, extentX * 2f, extentY * 2f);
		// Padding is added on both sides before rounding up: a 300 wide span with 10 padding gives
		// 320, which becomes 512.
		int textureWidth = Mathf.NextPowerOfTwo((int)(screenSpaceRect.width + (extraPixelSpace * 2f)));
		int textureHeight = Mathf.NextPowerOfTwo((int)(screenSpaceRect.height + (extraPixelSpace * 2f)));

		// Stamps are centered around the middle of the texture, so the spline's local origin ends
		// up at its center.
		var textureOffset = new Vector2(textureWidth / 2f, textureHeight / 2f);

		Texture stencilTexture = stencil.mainTexture;
		float stancilPixelWidth = stencilTexture.width * screenScale * stencilScale;
		float stancilPixelHight = stencilTexture.height * screenScale * stencilScale;
		var stencilScreenSpaceRect = new Rect(0f, 0f, stancilPixelWidth, stancilPixelHight);
		RenderTexture temporary = RenderTexture.GetTemporary(textureWidth, textureHeight, 0);
		Graphics.SetRenderTarget(temporary);

		// make sure the render texture is empty when starting
		GL.Clear(true, true, Color.clear);
		GL.PushMatrix();
		// Top-left pixel origin, matching the Y flip done on the stamp positions.
		GL.LoadPixelMatrix(0f, textureWidth, textureHeight, 0f);

		// render the stencil structure according to the evaluated stamp positions of the spline
		for (int i = 0; i < stampCount; i++)
		{
			float distanceValue = curve.Evaluate(i / (float)stampCount);
			// A zero or negative curve value means no stamp is drawn at that point.
			if (distanceValue <= 0f)
			{
				continue;
			}

			// do not make the texture larger than it needs to be as larger textures always need more power
			stencilScreenSpaceRect.width = stancilPixelWidth * distanceValue;
			stencilScreenSpaceRect.height = stancilPixelHight * distanceValue;

			Vector2 displayPosition = stampPositions[i];
			stencilScreenSpaceRect.center = displayPosition + textureOffset;

			// draw using the stencil material
			Graphics.DrawTexture(stencilScreenSpaceRect, stencilTexture, stencil);
		}

		GL.PopMatrix();

		// create texture containing the rendered spline
		texture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false, true);
		// ReadPixels copies from the active render texture, so it has to be set before the read.
		RenderTexture.active = temporary;
		texture.ReadPixels(new Rect(0f, 0f, textureWidth, textureHeight), 0, 0, false);
		texture.Apply(false, false);
		RenderTexture.active = null;
		Graphics.SetRenderTarget(null);
		RenderTexture.ReleaseTemporary(temporary);

		// update objects
		display.material.mainTexture = texture;
		display.material.color = spline.GetOutlineColor1();
		// Scales the display back to world units so one texture pixel covers one screen pixel.
		display.transform.localScale = new Vector3(textureWidth / screenScale, textureHeight / screenScale, 1f);
	}

	private Texture2D texture;

	#endregion
}
