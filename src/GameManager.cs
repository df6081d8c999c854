/*
 * Coordinates in-game state from frame to frame and ends the game. Each frame it decides whether
 * to lock the cursor, opens the quit-confirmation or pause menu on Escape or F1, and derives
 * Paused from which menus are showing; any change in Paused is passed on to the level manager.
 * GameRunning combines Paused with the level-start, time-up and game-ended flags. GameOver records
 * the final score, stops the GUI, collisions and level updates, and picks the tournament, showcase
 * or sector-over menu by mode.
 */
using UnityEngine;

public class GameManager : SingletonMonoBehaviour<GameManager> {

	[SerializeField]
	bool lockCursorInEditor;

	private LevelManager levelManager;
	private EntityManager entityManager;
	private IngameMenuManager ingameMenuManager;
	private GuiManager guiManager;
	private TournamentManager tournamentManager;
	private GameSettings gameSettings;
	private bool _paused;

	public bool GameRunning {
		// False during the level intro, after time runs out, while paused, and for good once
		// GameOver has run.
		get { return !levelManager.LevelIsBeginning && !levelManager.TimeIsUp && !Paused && !GameEnded; }
	}
	
	public bool GameEnded { get; private set; }
	
	void Awake()
	{
		levelManager = SingletonMonoBehaviour<LevelManager>.Instance;
		entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		ingameMenuManager = SingletonMonoBehaviour<IngameMenuManager>.Instance;
		guiManager = SingletonMonoBehaviour<GuiManager>.Instance;
		tournamentManager = PersistentSingletonMonoBehaviour<TournamentManager>.Instance;
		gameSettings = PersistentSingletonMonoBehaviour<GameSettings>.Instance;
	}

	void Update()
	{
		if (!ingameMenuManager.AnyMenuShowing) {
			// The cursor locks only when no menu shows, the game has not ended and the window is
			// not fullscreen. In the editor, lockCursorInEditor must also be set, so by default
			// the editor cursor stays free.
			Screen.lockCursor = !GameEnded && !Screen.fullScreen && (lockCursorInEditor || !Application.isEditor);
			ingameMenuManager.RefreshMouseCursorState();
			// After the game ends the cursor is still refreshed above, but Escape and F1 are
			// ignored.
			if (GameEnded) {
				return;
			}
			if (Input.GetKeyDown(KeyCode.Escape)) {
				ingameMenuManager.SwitchToQuitConfirmation();
			}
			if (Input.GetKeyDown(KeyCode.F1)) {
				ingameMenuManager.SwitchToPause();
			}
		}

		// This runs even while a menu is open, so closing the pause or quit menu unpauses the game
		// on the next frame.
		Paused = ingameMenuManager.PauseShowing || ingameMenuManager.QuitConfirmationShowing;
	}
	
	public bool Paused {
		get { return _paused; }
		set {
			// The early return means levelManager.Paused is written only when the value actually
			// changes.
			if (_paused == value) {
				return;
			}
			_paused = value;
			levelManager.Paused = value;
		}
	}
	
	public void GameOver(GameOverReason reason)
	{
		GameEnded = true;
		Player[] players = entityManager.Players;

		// The level score moves into the total unless this is a plain quit outside tournament
		// mode. This must run before ScoreTotal is read, so that finalScore includes the current
		// level.
		if (reason != GameOverReason.Quit || gameSettings.IsTournamentMode) {
			players[0].TransferScoreLevelToTotal();
		}
		var finalScore = players[0].ScoreTotal;
		levelManager.GameOver(reason);

		guiManager.Clear();
		guiManager.Stopped = true;
		SingletonMonoBehaviour<CollisionManager>.Instance.enabled = false;
		levelManager.enabled = false;

		if (gameSettings.IsTournamentMode) {
			string playerName = tournamentManager.CurrentPlayerName;

			if (reason == GameOverReason.Quit) {
				tournamentManager.EndTournamentRoundWithoutSubmission();
			} else {
				tournamentManager.EndTournamentRound(finalScore);
			}

			ingameMenuManager.SwitchToGameOverTournament(playerName, finalScore, reason);
		} else if (gameSettings.IsShowcaseMode) {
			ingameMenuManager.SwitchToShowcaseOver(finalScore);
		} else {
			// A sector score entry is computed, with false, only when the level manager does not
			// already have one.
			if (levelManager.NewScoreEntrySector == null) {
				levelManager.RefreshNewScoreEntrySector(false);
			}
			ingameMenuManager.SwitchToSectorOver();
		}
	}
    
}
