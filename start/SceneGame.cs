using UnityEngine;
using static SceneCommon;

/// <summary>
/// The Game scene's own parts: the round's managers (GameManager, LevelManager with the special levels, EffectsManager,
/// booth statistics) and the in-game menus. They look the player and the GUI up in their Awake, so they come after them.
/// </summary>
public static class SceneGame
{
	public static void CreateRoundManagers()
	{
		Build.Add<GameManager>(Build.Object("GameManager"));
		Build.Add<LevelManager>(Build.Object("LevelManager"), "specialLevels", new SpecialLevel[] { CreateTutorial() });
		Build.Add<EffectsManager>(Build.Object("EffectsManager"),
			"screenShake", new ScreenShake(),
			"screenShakeCaughtEnemiesPower", 0.15f,
			"screenShakeCaughtEnemiesExtraPowerPerEnemy", 0.05f,
			"screenShakePlayerDiedDuration", 1f,
			"screenShakePlayerDiedPower", 1f);
		GameObject booth = Build.Object("BoothStatistics");
		Build.Add<BoothStatistics>(booth, "widgetSwitchBackToBoothMode", Build.Add<WidgetSwitchBackToBoothMode>(booth));
	}

	/// <summary>
	/// The in-game menus start hidden: MenuSectorOver lays its buttons out in its Awake from how the game ended.
	/// </summary>
	public static IngameMenuManager CreateMenus()
	{
		GameObject overlay = GuiObjects.Overlay(null, -9);
		// Shown behind the pause and quit menus.
		overlay.SetActive(false);
		return Build.Add<IngameMenuManager>(Build.Object("IngameMenuManager"),
			"overlay", overlay,
			"menuPause", Menu<MenuPause>(),
			"menuQuitConfirmation", Menu<MenuQuitConfirmation>(),
			"menuShowcaseOver", Menu<MenuShowcaseOver>(),
			// Top down: title, sector title, message, the level rows (up to 5), then on the right the name field, the
			// submit button, the status line and the cancel button, clear of the bottom buttons.
			"menuSectorOver", Menu<MenuSectorOver>(
				"fontSizeSectorTitle", 0.05f, "sectorTitlePositionY", 0.16f, "fontSizeMessage", 0.04f, "messagePositionY", 0.27f,
				"levelScoresPositionY", 0.34f, "levelScoresPositionOffsetX", -0.05f, "nameTextFieldPositionOffsetX", 0.07f, "nameTextFieldPositionY", 0.64f,
				"submissionSubmitButtonY", 0.705f, "fontSizeSubmissionStatus", 0.025f, "submissionStatusY", 0.765f,
				"submissionCancelButtonY", 0.84f, "fontSizeNextSectorButton", 0.06f),
			// Its message's longest line fits the screen's width.
			"menuGameOverTournament", Menu<MenuGameOverTournament>("fontSizeMessage", 0.04f));
	}

	/// <summary>
	/// The tutorial level's guide: its object is active so its Awake finds its parts, the component disabled until
	/// LevelManager enables it for a special="Tutorial" level. Go to the left target, open the net, go round the enemy
	/// in the middle to the right target, close the net. Its enemy is a kind of its own that scores nothing.
	/// </summary>
	static SpecialLevelTutorial CreateTutorial()
	{
		GameObject tutorial = Build.Object("SpecialLevelTutorial");
		tutorial.transform.position = new Vector3(0, 0, -10);
		Transform targetLeft = GuiObjects.Child("TargetLeft", tutorial.transform, new Vector3(-10, 0, 0)).transform;
		Transform targetRight = GuiObjects.Child("TargetRight", tutorial.transform, new Vector3(10, 0, 0)).transform;

		// On the target itself: a cursor put on the text brings the ships there.
		TextMesh moveMouseHereText = GuiObjects.WorldText("MoveMouseHereText", targetLeft, Vector3.zero, "Move the mouse here");

		SpecialLevelTutorial component = Build.Add<SpecialLevelTutorial>(tutorial,
			"enemyPrefab", Enemies.Tutorial,
			"setZeroPoints", true,
			// Up where the cursor is after the menu's Play; the enemy is low enough that the way from there to the left
			// target passes it by.
			"playerStartPosition", new Vector2(0, 6),
			"enemyStartPosition", new Vector2(0, -2),
			// The ships stop 2 short of the cursor (PlayerControlMouse.noMovementRadius): a cursor on the target reaches it.
			"minDistanceFromTarget", 3f,
			// Wider than the ships' start distance (7): the net has to be opened.
			"minNetDistance", 10f,
			"moveMouseHereText", moveMouseHereText,
			"targetLeft", targetLeft,
			"targetRight", targetRight,
			"controlsLeft", GuiObjects.CreateIntroductionControls("ControlsLeft", tutorial.transform, new Vector3(-10, -4, 0)),
			"controlsRight", GuiObjects.CreateIntroductionControls("ControlsRight", tutorial.transform, new Vector3(10, -4, 0)),
			"targetZoneLeft", TargetZone("TargetZoneLeft", targetLeft),
			"targetZoneRight", TargetZone("TargetZoneRight", targetRight),
			"arrow", Arrow(tutorial.transform));
		component.enabled = false;
		return component;
	}

	/// <summary>
	/// A pulsing ring around a target; after Hide it runs to the curves' last key, where it has shrunk away.
	/// </summary>
	static GuiTargetZone TargetZone(string name, Transform target)
	{
		GameObject zone = GuiObjects.Child(name, target);
		Build.Circle(zone, 1.5f, Color.yellow, new Color(1, 1, 0, 0.1f), PointType.Ignore, true);
		return Build.Add<GuiTargetZone>(zone,
			"scale", new AnimationCurve(new Keyframe(0, 1.5f), new Keyframe(1, 2), new Keyframe(1.5f, 0)),
			"alpha", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.5f), new Keyframe(1.5f, 0)));
	}

	/// <summary>
	/// The tip at the origin, the shaft along +x: GuiArrow stretches points 0 and 1 to the arrow's length.
	/// </summary>
	static GuiArrow Arrow(Transform parent)
	{
		GameObject arrow = GuiObjects.Child("Arrow", parent);
		Vector3[] points = {
			new Vector3(2, 0.15f), new Vector3(2, -0.15f), new Vector3(0.8f, -0.15f), new Vector3(0.8f, -0.5f),
			Vector3.zero, new Vector3(0.8f, 0.5f), new Vector3(0.8f, 0.15f) };
		Build.Polygon(arrow, points, Color.yellow, Color.yellow, PointType.Ignore, true);
		return Build.Add<GuiArrow>(arrow);
	}
}
