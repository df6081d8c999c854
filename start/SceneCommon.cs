using System.Reflection;
using UnityEngine;

/// <summary>
/// The parts both scenes hold: the persistent singletons (a copy in every scene; the first survives), the main camera,
/// the scene-wide settings and managers, the server managers and the gamepad input.
/// </summary>
public static class SceneCommon
{
	/// <summary>
	/// Each on its own root object: a dropped copy deactivates its whole object before the next copy wakes.
	/// </summary>
	public static void CreatePersistentSingletons()
	{
		Build.Add<BuildInfo>(Build.Object("BuildInfo"), "buildInfoDataFile", Build.Data("BuildInfo.xml"));
		// Every mode plays by limited lives: a normal game has extra lives, a tournament round none.
		Build.Add<GameSettings>(Build.Object("GameSettings"),
			"defaultLevelFile", Build.Data("Campaign.xml"),
			"playerLifeMode", GameSettings.LifeMode.LimitedLives);
		Build.Add<Settings>(Build.Object("Settings"),
			"infoFontSize", 0.04f, "infoDisplayTime", 2f, "saveSettings", true, "_music", true, "_sfx", true);
		Build.Add<PersistentPlayerData>(Build.Object("PersistentPlayerData"));
		Build.Add<TournamentManager>(Build.Object("TournamentManager"));
		Build.Add<ScoreStarPool>(Build.Object("ScoreStarPool"), "scoreStar", GuiObjects.CreateScoreStarPrefab());
		Build.Add<Kongregate>(Build.Object("Kongregate"));
		// The campaign's levels name the playlists (playlist="calm" / "intense"); a level without one keeps the music.
		System.Type playlist = typeof(MusicPlayer).GetNestedType("Playlist", BindingFlags.NonPublic);
		Build.Add<MusicPlayer>(Build.Object("MusicPlayer"),
			"playlists", Build.Items(playlist,
				Build.New(playlist, "name", "calm", "clips", new[] { Placeholder.Clip("Calm1", 90f), Placeholder.Clip("Calm2", 90f) }),
				Build.New(playlist, "name", "intense", "clips", new[] { Placeholder.Clip("Intense1", 90f), Placeholder.Clip("Intense2", 90f) })),
			"menuSong", Placeholder.Clip("MenuSong", 120f),
			"sectorOver", Placeholder.Clip("SectorOver", 5f),
			"gameOver", Placeholder.Clip("GameOver", 5f),
			"tournamentOver", Placeholder.Clip("TournamentOver", 5f));
	}

	/// <summary>
	/// Orthographic, looking at the play area on z = 0; everything in the game sits in front of it.
	/// </summary>
	public static void CreateCamera()
	{
		GameObject cameraObject = Build.Object("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0, 0, -34.4f);
		OrthographicCamera(cameraObject);
	}

	/// <summary>
	/// A camera that sees 10 units up and down and clears to black.
	/// </summary>
	public static Camera OrthographicCamera(GameObject gameObject)
	{
		Camera camera = Build.Add<Camera>(gameObject);
		camera.orthographic = true;
		camera.orthographicSize = 10;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = Color.black;
		return camera;
	}

	/// <summary>
	/// A menu on an inactive object named after its class; it wakes when first shown.
	/// </summary>
	public static T Menu<T>(params object[] fields) where T : Menu
	{
		GameObject menu = Build.Object(typeof(T).Name);
		menu.SetActive(false);
		return Build.Add<T>(menu, fields);
	}

	/// <summary>
	/// The scene-wide settings and services every script looks up: visuals, screen, sound, texts, pointer and gamepad
	/// input, collisions and pools.
	/// </summary>
	public static void CreateSettingsAndServices()
	{
		Build.Add<VisualSettings>(Build.Object("VisualSettings"),
			"fontTitle", Placeholder.Font("Title"),
			"fontDefault", Placeholder.Font("Default"),
			"explosionWarningFlashingSwitchDelay", new BetweenFloat(0.4f, 0.05f),
			"protectionCirclePrefab", Enemies.CreateProtectionCirclePrefab());
		Build.Add<Constants>(Build.Object("Constants"));
		Build.Add<ScreenManager>(Build.Object("ScreenManager"));
		CreateSfxManager();
		Build.Add<LanguageManager>(Build.Object("LanguageManager"), "languageFile", Build.Data("Language.xml"));
		Build.Add<PointInputManager>(Build.Object("PointInputManager"));
		CreateGamepadInput();
		Build.Add<CollisionManager>(Build.Object("CollisionManager"), "maxStepSize", 0.25f);
		Build.Add<PoolManager>(Build.Object("PoolManager"));
		// The frame rate overlay (Shift+F5), bottom left, clear of the HUD and the menus' buttons.
		Build.Add<DebugManager>(Build.Object("DebugManager"), "infoDisplayPosition", new Vector2(0.01f, 0.86f), "infoFontSize", 0.03f);
	}

	/// <summary>
	/// One short clip for every kind of sound (an array field of the manager), named after it.
	/// </summary>
	static void CreateSfxManager()
	{
		SfxManager sfxManager = Build.Add<SfxManager>(Build.Object("SfxManager"), "namedChannels", new NamedChannel[0]);
		foreach (FieldInfo field in typeof(SfxManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
			if (field.FieldType == typeof(AudioClipWithVolume[])) {
				AudioClipWithVolume sound = Build.Set(new AudioClipWithVolume(), "clip", Placeholder.Clip(field.Name, 0.5f));
				field.SetValue(sfxManager, new[] { sound });
			}
		}
	}

	/// <summary>
	/// Gamepads read from two sources at once, mixed: the keyboard with named input axes ("Pad1 X", "Pad1 Y",
	/// "Pad1 Trigger"; the `axis` command sets them; without a gamepad the keys stand for the buttons), and Unity's
	/// joysticks ("joystick 1 button 0" A, 1 B, 2 X, 3 Y, 4 and 5 the shoulders, 6 Back, 7 Start; axes "axis1_0" x,
	/// "axis1_1" y (down is positive), "axis1_2" trigger, "axis1_3"/"axis1_4" the second stick).
	/// </summary>
	static void CreateGamepadInput()
	{
		GameObject gamepadObject = Build.Object("ChooseGamepadInput");
		System.Type assignment = typeof(GamepadInputKeyboard).GetNestedType("KeyboardAssignment", BindingFlags.NonPublic);
		GamepadInputKeyboard keyboard = Build.Add<GamepadInputKeyboard>(gamepadObject,
			"keyboardAssignmentNoSpecificGamepad", KeyboardAssignment(assignment, "Pad1 "),
			"keyboardAssignmentGamepads", Build.Items(assignment, KeyboardAssignment(assignment, "Pad1 "), KeyboardAssignment(assignment, "Pad2 ")));
		GamepadInputUnityDefault joysticks = Build.Add<GamepadInputUnityDefault>(gamepadObject,
			"buttonB", 1, "buttonX", 2, "buttonY", 3, "buttonLeftBack", 4, "buttonRightBack", 5, "buttonBack", 6, "buttonStart", 7,
			"axisPrimaryY", 1, "axisTrigger", 2, "axisSecondaryX", 3, "axisSecondaryY", 4);
		GamepadInputMixer gamepadInput = Build.Add<GamepadInputMixer>(gamepadObject);
		gamepadInput.Initialize(keyboard, joysticks);
		Build.Add<ChooseGamepadInput>(gamepadObject, "gamepadInput", gamepadInput);
	}

	static object KeyboardAssignment(System.Type assignment, string axisPrefix)
	{
		return Build.New(assignment,
			"buttonA", KeyCode.Return, "buttonB", KeyCode.Backspace, "buttonX", KeyCode.X, "buttonY", KeyCode.Y,
			"buttonLeftBack", KeyCode.Q, "buttonRightBack", KeyCode.E, "buttonBack", KeyCode.Escape, "buttonStart", KeyCode.Space,
			"axisPrimaryX", axisPrefix + "X", "axisPrimaryY", axisPrefix + "Y", "axisSecondaryX", axisPrefix + "X2",
			"axisSecondaryY", axisPrefix + "Y2", "axisTrigger", axisPrefix + "Trigger");
	}

	/// <summary>
	/// The entities' managers: EntityManager caches the players in its Awake, so the player comes first.
	/// </summary>
	public static void CreateEntityManagers()
	{
		Build.Add<EntityManager>(Build.Object("EntityManager"), "entitySpawnerAppearingPrefab", Enemies.CreateSpawnerAppearingPrefab());
		Build.Add<EnemyManager>(Build.Object("EnemyManager"), "enemyCreators", Enemies.CreatePrefabs());
		Build.Add<EnemySpawnerPlannedXML>(Build.Object("EnemySpawnerPlannedXML"));
	}

	/// <summary>
	/// Leaderboards and the data server's requests. The DES key must be exactly 8 ASCII characters; the salt splits
	/// into 5 equal parts.
	/// </summary>
	public static void CreateServerManagers()
	{
		Build.Add<DataServerManager>(Build.Object("DataServerManager"),
			"apiKey", "catcher-local-api",
			"salt", "s4ltAs4ltBs4ltCs4ltDs4ltE",
			"securityKey", "k3yDES08");
		Build.Add<LeaderboardManager>(Build.Object("LeaderboardManager"));
	}
}

/// <summary>
/// Blank placeholders for the art the scenes would reference: fonts, materials and sounds with no content.
/// </summary>
public static class Placeholder
{
	public static Font Font(string name)
	{
		return new Font(name);
	}

	/// <summary>
	/// A silent clip that still has a length, so players see it playing for that long.
	/// </summary>
	public static AudioClip Clip(string name, float seconds)
	{
		const int Frequency = 44100;
		return AudioClip.Create(name, (int)(seconds * Frequency), 1, Frequency, false);
	}
}
