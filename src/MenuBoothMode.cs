/*
 * Runs the booth-mode menu, which switches between two states. In attract mode the buttons and the
 * enemy backdrop overlay are hidden; in menu mode Play and Level Select are drawn over the shown
 * overlay. Any mouse movement or key press leaves attract mode, and backToAttractModeDelay seconds
 * without input return to it. Shift+Escape or a click sequence made while holding a button turns
 * booth mode off in settings and opens the main menu. Both menu buttons clear the player name and
 * store this menu's name in gameSettings.MenuAfterGame before switching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuBoothMode : Menu {
	[SerializeField] float fontSizeTitle = 0.12f;
	[SerializeField] float titlePositionY = 0.01f;
	[SerializeField] Color titleColor = Color.white;
	[SerializeField] float menuButtonsStartY = 0.4f;
	[SerializeField] float menuButtonsOffsetY = 0.1f;
	[SerializeField] float fontSizeButtons = 0.045f;
	[SerializeField] float backToAttractModeDelay = 15;
	[SerializeField] int exitClickCountNeeded = 5;
	[SerializeField] bool musicInBoothMode;
	[SerializeField] TextAsset levelFile;

	MusicPlayer musicPlayer;
	MainMenuManager mainMenuManager;
	EnemyBackdrop enemyBackdrop;
	PointInputManager pointInputManager;
	PersistentPlayerData persistentPlayerData;
	GameSettings gameSettings;
	Settings settings;

	bool attractMode;
	Countdown countdownToAttractMode;

	List<GuiButton> buttons;

	int exitClickCount;

	public Action AfterMenuAction { get; set; }

	protected override void Awake() {
		base.Awake();
		musicPlayer = PersistentSingletonMonoBehaviour<MusicPlayer>.Instance;
		mainMenuManager = SingletonMonoBehaviour<MainMenuManager>.Instance;
		enemyBackdrop = SingletonMonoBehaviour<EnemyBackdrop>.Instance;
		pointInputManager = SingletonMonoBehaviour<PointInputManager>.Instance;
		settings = PersistentSingletonMonoBehaviour<Settings>.Instance;
		gameSettings = PersistentSingletonMonoBehaviour<GameSettings>.Instance;
		persistentPlayerData = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance;
		
		buttons = new List<GuiButton>();
		// Runs only while buttons are shown; reset on entering attract mode and on input.
		countdownToAttractMode = new Countdown(backToAttractModeDelay);
	}
	
	void OnEnable() {
		// The buttons are created in Start, after this first enable, so this assignment only
		// records the flag; Start repeats it once the buttons exist.
		AttractMode = true;
		exitClickCount = 0;
		if (!musicInBoothMode) {
			musicPlayer.Stop();
		}
	}

	void OnDisable() {
	}

	void Start() {
		int index = 1;
		buttons.Add(AddButton("MenuBoothMode.Play", 0.5f, new Vector2(0, menuButtonsStartY + menuButtonsOffsetY*index), UnityHelper.AnchorUpperCenter, fontSizeButtons, OnPlay));
		index++;
		buttons.Add(AddButton("MenuBoothMode.LevelSelect", 0.5f, new Vector2(0, menuButtonsStartY + menuButtonsOffsetY*index), UnityHelper.AnchorUpperCenter, fontSizeButtons, OnLevelSelect));

		AttractMode = false;
		// The setter returns early on an unchanged value, so toggling off and then on is needed to
		// hide the new buttons and reset the countdown and overlay.
		AttractMode = true;
	}

	void OnGUI() {
		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
		ShowTextLocalized("MenuBoothMode.Title", new Vector2(Screen.width/2f, titlePositionY * screenManager.UIScaling), UnityHelper.AnchorUpperCenter, titleColor);
	}

	void Update() {
		if (AttractMode) {
			if (pointInputManager.LockedMouseDelta.sqrMagnitude > 0 || Input.anyKeyDown) {
				AttractMode = false;
			}
		} else {
			if (pointInputManager.LockedMouseDelta.sqrMagnitude > 0 || Input.anyKeyDown) {
				countdownToAttractMode.Reset();
			}
			if (countdownToAttractMode.Update()) {
				AttractMode = true;
			}
		}

		// Enter attract mode on mouse button or escape
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (Input.GetKey(KeyCode.LeftShift)) {
				BackToMainMenu();
				return;
			} else {
				AttractMode = true;
			}
		}
		if (pointInputManager.GetMouseButtonDown(1)) {
			AttractMode = true;
		}

		// Refresh on F5 or mouse button 3.
		if (Input.GetKeyDown(KeyCode.F5) || pointInputManager.GetMouseButtonDown(2)) {
			enemyBackdrop.Refresh();
			AttractMode = true;
		}

		// Easter egg for exiting booth mode.
		// Button must be pressed 5 times while holding the other mouse button.
		if (pointInputManager.GetMouseButton(0)) {
			if (pointInputManager.GetMouseButtonDown(1)) {
				exitClickCount++;
			}
		} else {
			// The exit fires only on an exact count. With 5 needed, five presses of button 1 while
			// button 0 is held, followed by releasing button 0, leave booth mode; a sixth press
			// resets the count instead. Each of those presses also enters attract mode through the
			// check above.
			if (exitClickCount == exitClickCountNeeded) {
				BackToMainMenu();
			} else {
				exitClickCount = 0;
			}
		}
	}

	void BackToMainMenu() {
		AttractMode = false;
		settings.BoothMode = false;
		settings.InternetActiveMode = true;
		mainMenuManager.SwitchToMainMenu();
	}

	void OnPlay(GuiButton button) {
		InitializePlaying();
		// A level assigned in the inspector takes precedence; otherwise the level currently held
		// by the level select menu is played.
		TextAsset levelFile = this.levelFile != null ? this.levelFile : mainMenuManager.MenuLevelsChoose.LevelFile;
		gameSettings.InitializeNormalLevel(levelFile.name, levelFile.text, 0);
		mainMenuManager.SwitchToGame();
	}

	void OnLevelSelect(GuiButton button) {
		InitializePlaying();
		persistentPlayerData.SelectedSector = 0;
		mainMenuManager.SwitchToLevelsChooseMenu();
	}

	void InitializePlaying() {
		gameSettings.MenuAfterGame = name;
		persistentPlayerData.PlayerName = string.Empty;
	}

	protected bool AttractMode {
		get {
			return attractMode;
		}
		set {
			// Same-value assignments do nothing, so the buttons, countdown and overlay only change
			// on a real switch.
			if (attractMode == value) {
				return;
			}

			attractMode = value;
			foreach (GuiButton button in buttons) {
				button.Draw = !attractMode;
			}
			if (attractMode) {
				countdownToAttractMode.Reset();
				enemyBackdrop.HideOverlay();
			} else {
				enemyBackdrop.ShowOverlay();
			}
		}
	}

	public int ExitClickCountNeeded { get { return exitClickCountNeeded; } }
}
