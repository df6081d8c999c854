using UnityEngine;

/// <summary>
/// The in-game GUI: GuiManager on the "GUI" object with the world-space parts it drives (health bar, introduction
/// text and controls, the in-game cursor, the end-of-level display) and the ScoreStar prefab.
/// </summary>
public static class GuiObjects
{
	/// <summary>In front of the player (z -5) and the enemies.</summary>
	const float GuiZ = -10;

	/// <summary>
	/// GuiManager caches the first active player in its Awake, so the player is created before this. The
	/// end-of-level display is only in the Game scene.
	/// </summary>
	public static GuiManager Create(bool withEndOfLevelDisplay)
	{
		GameObject gui = Build.Object("GUI");
		gui.transform.position = new Vector3(0, 0, GuiZ);
		Renderer explicitCursor;
		GameObject cursor = CreateMouseCursor(gui.transform, out explicitCursor);
		return Build.Add<GuiManager>(gui,
			"scoreOffset", new Vector2(0.02f, 0.02f),
			"mouseCursorIngame", cursor,
			"mouseCursorIngameExplicit", explicitCursor,
			"healthBar", CreateHealthBar(gui.transform),
			"introductionText", CreateIntroductionText(gui.transform),
			"introductionControls", CreateIntroductionControls("IntroductionControls", gui.transform, new Vector3(0, -6.5f, 0)),
			"endOfLevelDisplay", withEndOfLevelDisplay ? CreateEndOfLevelDisplay(gui.transform) : null);
	}

	/// <summary>
	/// Shown where the mouse steers while the system cursor is locked; the explicit ring marks it for the first level.
	/// </summary>
	static GameObject CreateMouseCursor(Transform parent, out Renderer explicitCursor)
	{
		GameObject cursor = Child("MouseCursorIngame", parent);
		Build.Circle(cursor, 0.2f, Color.white, null, PointType.Ignore, true);
		GameObject explicitRing = Child("Explicit", cursor.transform);
		Build.Circle(explicitRing, 0.6f, Color.yellow, null, PointType.Ignore, true);
		explicitCursor = explicitRing.GetComponent<Renderer>();
		return cursor;
	}

	/// <summary>
	/// A bar at the bottom: the fill's x scale is the health (0 to 1), so its shape starts at its left end.
	/// </summary>
	static HealthBar CreateHealthBar(Transform parent)
	{
		const float Width = 8;
		GameObject bar = Child("HealthBar", parent, new Vector3(0, -9.2f, 0));
		GameObject fill = Child("Fill", bar.transform, new Vector3(-Width / 2, 0, 0));
		Build.Polygon(fill, Rectangle(0, -0.2f, Width, 0.2f), Color.white, Color.white, PointType.Ignore, true);
		GameObject frame = Child("Frame", bar.transform);
		Build.Polygon(frame, Rectangle(-Width / 2, -0.25f, Width / 2, 0.25f), Color.white, null, PointType.Ignore, true);
		GameObject label = Child("Label", bar.transform, new Vector3(-Width / 2 - 0.6f, 0, 0));
		Build.Polygon(label, Cross(0.25f), Color.red, Color.red, PointType.Ignore, true);

		Gradient gradient = new Gradient();
		gradient.SetKeys(
			new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.yellow, 0.5f), new GradientColorKey(Color.green, 1) },
			new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
		return Build.Add<HealthBar>(bar,
			"healthBarFill", fill.GetComponent<Renderer>(),
			"gradient", gradient,
			"label", label,
			"startValue", 1f);
	}

	static IntroductionText CreateIntroductionText(Transform parent)
	{
		TextMesh text = WorldText("IntroductionText", parent, new Vector3(0, -4, 0));
		// Shown by GuiManager.LevelStarting for the first levels.
		text.gameObject.SetActive(false);
		return Build.Add<IntroductionText>(text.gameObject);
	}

	/// <summary>
	/// A mouse whose buttons say what they do; the left button blinks.
	/// </summary>
	public static IntroductionControls CreateIntroductionControls(string name, Transform parent, Vector3 localPosition)
	{
		GameObject controls = Child(name, parent, localPosition);
		GameObject body = Child("Mouse", controls.transform);
		Build.Polygon(body, Rectangle(-0.6f, -1f, 0.6f, 0.4f), Color.white, null, PointType.Ignore, true);
		GameObject leftButton = Child("LeftButton", controls.transform);
		ShapePolygon blinking = Build.Polygon(leftButton, Rectangle(-0.6f, 0.4f, 0, 1f), Color.white, Color.white, PointType.Ignore, true);
		GameObject rightButton = Child("RightButton", controls.transform);
		Build.Polygon(rightButton, Rectangle(0, 0.4f, 0.6f, 1f), Color.white, null, PointType.Ignore, true);
		return Build.Add<IntroductionControls>(controls,
			"blinkingShape", blinking,
			"blinkingCurve", new AnimationCurve(new Keyframe(0, 0.1f), new Keyframe(1, 1)),
			"blinkingSpeed", 2f);
	}

	/// <summary>
	/// The cheer and the placing as texts in the world, with a row of score stars between them.
	/// </summary>
	static EndOfLevelDisplay CreateEndOfLevelDisplay(Transform parent)
	{
		GameObject display = Child("EndOfLevelDisplay", parent, new Vector3(0, 3, 0));
		return Build.Add<EndOfLevelDisplay>(display,
			"scoreStarPrefab", CreateScoreStarPrefab(),
			"scoreStarOffsetX", 1.6f,
			"scoreStarPositionY", -2f,
			"levelFinishedText", WorldText("LevelFinishedText", display.transform, new Vector3(0, 0, 0)),
			"levelPlacementText", WorldText("LevelPlacementText", display.transform, new Vector3(0, -4, 0)));
	}

	/// <summary>
	/// A text in the world, centred on its position.
	/// </summary>
	public static TextMesh WorldText(string name, Transform parent, Vector3 localPosition, string text = "")
	{
		GameObject textObject = Child(name, parent, localPosition);
		TextMesh textMesh = Build.Add<TextMesh>(textObject);
		textMesh.text = text;
		textMesh.anchor = TextAnchor.MiddleCenter;
		textMesh.alignment = TextAlignment.Center;
		return textMesh;
	}

	/// <summary>
	/// A five-pointed star in a ring; the star's shape is on the star transform, as SetStatic expects.
	/// </summary>
	public static ScoreStar CreateScoreStarPrefab()
	{
		GameObject scoreStar = Build.Prefab("ScoreStar");
		GameObject star = Child("Star", scoreStar.transform);
		Vector3[] points = new Vector3[10];
		for (int i = 0; i < points.Length; i++) {
			float angle = Mathf.PI / 2 + i * Mathf.PI / 5;
			float radius = i % 2 == 0 ? 0.5f : 0.2f;
			points[i] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
		}
		Build.Polygon(star, points, Color.white, Color.white, PointType.Ignore, true);
		GameObject ring = Child("Ring", scoreStar.transform);
		Build.Circle(ring, 0.65f, Color.white, null, PointType.Ignore, true);
		AnimationCurve bounce = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.7f, 1.2f), new Keyframe(1, 1));
		return Build.Add<ScoreStar>(scoreStar,
			"starTransform", star.transform,
			"ringTransform", ring.transform,
			"appearCurveScale", bounce,
			"disappearCurveScale", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
			"starAppearCurveScale", bounce,
			"starRotationSpeed", 30f);
	}

	/// <summary>
	/// A child at a position relative to its parent (a new object keeps its world position when parented).
	/// </summary>
	public static GameObject Child(string name, Transform parent, Vector3 localPosition = default(Vector3))
	{
		GameObject child = Build.Object(name, parent);
		child.transform.localPosition = localPosition;
		return child;
	}

	/// <summary>
	/// A dark see-through rectangle over the whole play area, in front of what it dims.
	/// </summary>
	public static GameObject Overlay(Transform parent, float z)
	{
		GameObject overlay = Child("Overlay", parent, new Vector3(0, 0, z));
		Build.Polygon(overlay, Rectangle(-40, -20, 40, 20), Color.clear, new Color(0, 0, 0, 0.6f), PointType.Ignore, true);
		return overlay;
	}

	public static Vector3[] Rectangle(float xMin, float yMin, float xMax, float yMax)
	{
		return new[] { new Vector3(xMin, yMin), new Vector3(xMax, yMin), new Vector3(xMax, yMax), new Vector3(xMin, yMax) };
	}

	static Vector3[] Cross(float size)
	{
		float s = size, t = size / 3;
		return new[] {
			new Vector3(-t, s), new Vector3(t, s), new Vector3(t, t), new Vector3(s, t), new Vector3(s, -t), new Vector3(t, -t),
			new Vector3(t, -s), new Vector3(-t, -s), new Vector3(-t, -t), new Vector3(-s, -t), new Vector3(-s, t), new Vector3(-t, t) };
	}
}
