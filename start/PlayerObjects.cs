using UnityEngine;

/// <summary>
/// The player (gameplay notes §4): Player with every control component on one object, and the prefabs it makes at run
/// time: the net between its two ships, the ships, the closing and destroyed nets and their vanishing shapes.
/// </summary>
public static class PlayerObjects
{
	static readonly Color NetColor = new Color(0.6f, 0.9f, 1f);
	static readonly Color HelperColor = new Color(1, 1, 1, 0.35f);

	/// <summary>
	/// The player in the Game scene. Player must be awake before its controls, so it is added first.
	/// </summary>
	public static Player Create()
	{
		return Compose(Build.Object("Player"));
	}

	/// <summary>
	/// The menu backdrop's player, a prefab EnemyBackdrop instantiates and makes invisible.
	/// </summary>
	public static Player CreatePrefab()
	{
		return Compose(Build.Prefab("Player"));
	}

	static Player Compose(GameObject playerObject)
	{
		Player player = Build.Add<Player>(playerObject,
			"playerNetPrefab", CreateNetPrefab(),
			"playerShipPrefab", CreateShipPrefab(),
			"healthWarningLevels", new[] { 0.25f, 0.5f },
			"maxSpeed", 40f,
			"shipMaxSpeedPerDistanceDivider", 3f);
		ShapeCircle turnDistanceCircle = HelperCircle("HelpingTurnDistanceCircle", 1);
		ShapePolygon helpingLines = HelperLines("HelpingLines", 3);
		ShapeCircle targetShadow = HelperCircle("HelpingPlayerShipTargetShadow", 0.5f);
		PlayerControlMouse mouse = Build.Add<PlayerControlMouse>(playerObject,
			"helpingTurnDistanceCirclePrefab", turnDistanceCircle,
			"helpingLinesPrefab", helpingLines,
			"helpingPlayerShipTargetShadowPrefab", targetShadow);
		// Each pair activates on the same input (pad 1's stick or trigger, any touch), so only one of each is useable:
		// else they would take over from each other every frame. The setting GAME_CONTROLS names the ones offered in
		// place of the first of their pair: "ControllerMouse" (the stick moves a cursor the ships follow) and
		// "TouchDirect" (a finger on each ship), e.g. GAME_CONTROLS=ControllerMouse,TouchDirect.
		string controls = System.Environment.GetEnvironmentVariable("GAME_CONTROLS") ?? "";
		bool controllerMouse = controls.Contains("ControllerMouse");
		bool touchDirect = controls.Contains("TouchDirect");
		Build.Add<PlayerControlController>(playerObject, "useable", !controllerMouse);
		Build.Add<PlayerControlControllerMouse>(playerObject,
			"useable", controllerMouse,
			"gamepadSpeed", 20f,
			"helpingTurnDistanceCirclePrefab", turnDistanceCircle,
			"helpingLinesPrefab", helpingLines,
			"helpingPlayerShipTargetShadowPrefab", targetShadow);
		Build.Add<PlayerControlTouchMouse>(playerObject,
			"useable", !touchDirect,
			"helpingTurnDistanceCirclePrefab", turnDistanceCircle,
			"helpingLinesPrefab", helpingLines,
			"helpingPlayerShipTargetShadowPrefab", targetShadow,
			"shipDistanceChangeRegionPrefab", HelperLines("ShipDistanceChangeRegion", 4));
		Build.Add<PlayerControlTouchDirect>(playerObject, "useable", touchDirect, "helpingLinesPrefab", HelperLines("HelpingLinesTouchDirect", 4));
		Build.Add<PlayerControlBackdropMouse>(playerObject);
		Build.Add<PlayerControlBackdropTouch>(playerObject);
		Build.Set(player, "defaultController", mouse);
		return player;
	}

	static ShapeCircle HelperCircle(string name, float radius)
	{
		return Build.Circle(Build.Prefab(name), radius, HelperColor, null, PointType.Ignore, true);
	}

	/// <summary>
	/// An outline through the given number of points; the control moves them.
	/// </summary>
	static ShapePolygon HelperLines(string name, int pointCount)
	{
		Vector3[] points = new Vector3[pointCount];
		for (int i = 0; i < pointCount; i++) {
			points[i] = new Vector3(i, i % 2);
		}
		return Build.Polygon(Build.Prefab(name), points, HelperColor, null, PointType.Ignore, true);
	}

	/// <summary>
	/// The net: its spline's renderer being enabled is the net being there; effects play where it breaks.
	/// </summary>
	static PlayerNet CreateNetPrefab()
	{
		GameObject net = Build.Prefab("PlayerNet");
		PlayerVanishingNetShape vanishingShape = CreateVanishingNetShapePrefab();
		return Build.Shape<PlayerNet>(net, NetColor, new Color(NetColor.r, NetColor.g, NetColor.b, 0.15f),
			"destroyedNetPrefab", CreateDestroyedNetPrefab(vanishingShape),
			"closingNetPrefab", CreateClosingNetPrefab(vanishingShape),
			"netDestroyedDamage", Build.Particles(GuiObjects.Child("NetDestroyedDamage", net.transform), false),
			"netDestroyedDamagingPoint", Build.Particles(GuiObjects.Child("NetDestroyedDamagingPoint", net.transform), false),
			"netDestroyedOverlap", Build.Particles(GuiObjects.Child("NetDestroyedOverlap", net.transform), false));
	}

	/// <summary>
	/// A triangle pointing away from the net; its one point is what the net links to.
	/// </summary>
	static PlayerShip CreateShipPrefab()
	{
		const float Radius = 0.5f;
		GameObject ship = Build.Prefab("PlayerShip");
		RageSpline spline = Build.Add<RageSpline>(ship);
		for (int i = 0; i < 3; i++) {
			float angle = Mathf.PI / 2 + i * Mathf.PI * 2 / 3;
			spline.AddPoint(i, new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * Radius);
		}
		spline.SetOutlineColor1(Color.white);
		spline.SetFillColor1(NetColor);
		spline.RefreshMesh();
		GameObject netAnchor = GuiObjects.Child("NetAnchor", ship.transform);
		return Build.Add<PlayerShip>(ship,
			"netAnchor", netAnchor.transform,
			"radius", Radius,
			"damageBlinkingRenderers", new Renderer[] { ship.GetComponent<Renderer>() },
			"particleSystemDamage", Build.Particles(GuiObjects.Child("Damage", ship.transform), false),
			"particleSystemDeath", Build.Particles(GuiObjects.Child("Death", ship.transform), false),
			"particleSystemComboActive", Build.Particles(GuiObjects.Child("ComboActive", ship.transform), false),
			"particleSystemComboEnded", Build.Particles(GuiObjects.Child("ComboEnded", ship.transform), false),
			"comboParticlesRatePerLevel", 10);
	}

	static PlayerClosingNet CreateClosingNetPrefab(PlayerVanishingNetShape vanishingShape)
	{
		GameObject closingNet = Build.Prefab("PlayerClosingNet");
		Build.Add<RageSpline>(closingNet);
		return Build.Add<PlayerClosingNet>(closingNet,
			"vanishingNetShapePrefab", vanishingShape,
			"fadingTime", 0.5f,
			"ease", EaseType.EaseInCubic,
			"closingNetVanishingShapesParticleSystemPrefab", Build.Particles(Build.Prefab("ClosingNetParticles"), false));
	}

	static PlayerDestroyedNet CreateDestroyedNetPrefab(PlayerVanishingNetShape vanishingShape)
	{
		GameObject destroyedNet = Build.Prefab("PlayerDestroyedNet");
		Build.Add<RageSpline>(destroyedNet);
		return Build.Add<PlayerDestroyedNet>(destroyedNet,
			"vanishingNetShapePrefab", vanishingShape,
			"destroyedNetInformationPrefab", CreateDestroyedNetInformationPrefab(),
			"waitUntilFadeTime", 0.5f,
			"fadingTime", 1f,
			"fillFadingTime", 0.3f);
	}

	static PlayerVanishingNetShape CreateVanishingNetShapePrefab()
	{
		GameObject shape = Build.Prefab("PlayerVanishingNetShape");
		Build.Add<RageSpline>(shape);
		return Build.Add<PlayerVanishingNetShape>(shape);
	}

	/// <summary>
	/// Why the net broke: a pointer from the break to the text, which blinks a few times.
	/// </summary>
	static DestroyedNetInformation CreateDestroyedNetInformationPrefab()
	{
		GameObject information = Build.Prefab("DestroyedNetInformation");
		GameObject textPosition = GuiObjects.Child("TextPosition", information.transform, new Vector3(1, 1, 0));
		GameObject pointer = GuiObjects.Child("Pointer", information.transform);
		Build.Polygon(pointer, new[] { Vector3.zero, new Vector3(1, 1, 0) }, Color.red, null, PointType.Ignore, true);
		return Build.Add<DestroyedNetInformation>(information,
			"textPosition", textPosition.transform,
			"blinker", Build.Set(new Blinker(0.25f, 0.1f, true), "switchTimes", 6));
	}
}
