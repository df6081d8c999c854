/*
 * Shows the end-of-sector screen after a sector is cleared or quit: a title, the sector score and
 * placing, a row per level with star icons and placing, navigation buttons, and a name field for
 * submitting the new score entries. Awake builds the buttons once, and OnEnable resets the
 * per-visit state, sets which buttons show and starts loading placings. Update retries placing
 * loads and plays the ranking sound, LateUpdate repositions the restart buttons when flagged, and
 * OnGUI draws everything and sets the submit and cancel buttons each frame. Every navigation
 * button goes through Leave, which may first run the SubmitScores coroutine and run the navigation
 * action only once all entries report StatusOkay. submissionStatus, leaving and
 * scoreSubmissionCoroutine are shared by the button handlers, the coroutine and OnGUI.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

public class MenuSectorOver : Menu {

	#region Private Fields

	/// <summary>
	/// Most layout values below are in UI units that OnGUI multiplies by screenManager.UIScaling;
	/// for example, titlePositionY 0.01 at a scaling of 1000 puts the title 10 pixels from the top.
	/// </summary>
	[SerializeField]
	private float levelScoresPositionOffsetX;
	[SerializeField]
	private Color textColor = Color.white;
	[SerializeField]
	private Color textColorWarning = Color.red;
	/// <summary>
	/// The five entry colors are picked by GetScoreColor from a SavedScoreEntryStatus, and four of
	/// them also tint the submission status line in OnGUI.
	/// </summary>
	[SerializeField]
	private Color entryColorUnsubmitted = Color.white;
	[SerializeField]
	private Color entryColorSubmitting = Color.yellow;
	[SerializeField]
	private Color entryColorSubmitted = Color.green;
	[SerializeField]
	private Color entryColorError = Color.red;
	[SerializeField]
	private Color entryColorIgnore = Color.grey;
	[SerializeField]
	private float fontSizeTitle = 0.12f;
	[SerializeField]
	private float fontSizeSectorTitle = 0.12f;
	[SerializeField]
	private float titlePositionY = 0.01f;
	[SerializeField]
	private float sectorTitlePositionY = 0.02f;
	[SerializeField]
	private float fontSizeMessage = 0.06f;
	[SerializeField]
	private float messagePositionY = 0.5f;
	[SerializeField]
	private float levelScoresPositionY = 0.5f;
	[SerializeField]
	private float levelScoresPaddingBetweenX = 0.05f;
	[SerializeField]
	private float levelScoresOffsetY = 0.05f;
	[SerializeField]
	private float fontSizeButtons = 0.045f;
	[SerializeField]
	private float buttonsOffsetFromBorder = 0.05f;
	[SerializeField]
	private float buttonsOffsetY = 0.1f;
	[SerializeField]
	private float fontSizeNextSectorButton = 0.1f;
	[SerializeField]
	private float noticeOffsetY = 0.025f;
	[SerializeField]
	private float fontSizeNotice = 0.025f;
	[SerializeField]
	private float nameTextFieldPositionOffsetX = 0.08f;
	[SerializeField]
	private float nameTextFieldPositionY = 0.35f;
	[SerializeField]
	private float nameTextFieldWidth = 0.5f;
	[SerializeField]
	private float nameTextFieldHeight = 0.05f;
	[SerializeField]
	private float fontSizeSubmissionStatus = 0.12f;
	[SerializeField]
	private float submissionStatusY = 0.6f;
	[SerializeField]
	private float submissionSubmitButtonOffsetX = 0.32f;
	[SerializeField]
	private float submissionSubmitButtonY = 0.65f;
	[SerializeField]
	private float submissionCancelButtonY = 0.8f;
	/// <summary>
	/// SubmitScores sets Submitted and then waits this many seconds before running the leave
	/// action, so the success message stays on screen for that long.
	/// </summary>
	[SerializeField]
	private float waitingTimeAfterSuccessfulSubmission = 0.5f;
	/// <summary>
	/// Period of the countdown that Update checks before calling RetryFailedPlacingLoading again.
	/// </summary>
	[SerializeField]
	private float retryFailedPlacingDelay = 1f;
	/// <summary>
	/// Seconds after each enable before the sector ranking sound may play.
	/// </summary>
	[SerializeField]
	private float sectorHighScoringSoundDelay = 2f;
	/// <summary>
	/// Vertical offset in UI units added to a score row's screen position before it is turned into
	/// a world position for the star icons.
	/// </summary>
	[SerializeField]
	private float scoreStarOffset = 0.01f;

	/// <summary>
	/// Stars taken from scoreStarPool in OnGUI and held until OnDisable returns them; a non-empty
	/// list tells OnGUI the icons are already placed.
	/// </summary>
	private List<ScoreStar> stars = new List<ScoreStar>();

	private IngameMenuManager ingameMenuManager;
	private LevelManager levelManager;
	private GameSettings gameSettings;
	private PersistentPlayerData persistentPlayerData;
	private SfxManager sfxManager;
	private GuiManager guiManager;
	private Constants constants;
	private ScoreStarPool scoreStarPool;
	private GuiButton buttonBackToMenu;
	private GuiButton buttonRestartSector;
	private GuiButton buttonRestartLevel;
	private GuiButton buttonNextSector;
	private GuiButton buttonSubmitScore;
	private GuiButton buttonCancelSubmission;
	/// <summary>
	/// The four navigation buttons that SubmitScores deactivates while a submission runs.
	/// </summary>
	private GuiButton[] buttonsLeaveScreen;
	/// <summary>
	/// Set on enable and on screen size changes, and consumed once in LateUpdate.
	/// </summary>
	private bool resetButtonPosition;
	private SubmissionStatus submissionStatus;
	private Coroutine scoreSubmissionCoroutine;
	/// <summary>
	/// True while a submission started by Leave is pending, so further Leave calls are ignored;
	/// cleared on error or cancel.
	/// </summary>
	private bool leaving;
	private bool sectorPlacingSoundPlayed;
	private Countdown sectorHighScoringSoundCountdown;
	private Countdown retryFailedPlacingCountdown;
	/// <summary>
	/// Computed in OnEnable; false means every entry is Ignore, so the name field and submit
	/// controls are not shown.
	/// </summary>
	private bool hasScoreSubmissions;

	#endregion

	//================================================================================
	// Properties
	//--------------------------------------------------------------------------------
	public bool SectorFinished { get { return levelManager.FinishedSector; } }
	public bool EndOfContent { get { return levelManager.FinishedGame; } }

	//================================================================================
	// Frame-cycle methods
	//--------------------------------------------------------------------------------
	protected override void Awake() {

		base.Awake();

		ingameMenuManager = SingletonMonoBehaviour<IngameMenuManager>.Instance;
		levelManager = SingletonMonoBehaviour<LevelManager>.Instance;
		gameSettings = PersistentSingletonMonoBehaviour<GameSettings>.Instance;
		persistentPlayerData = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance;
		sfxManager = SingletonMonoBehaviour<SfxManager>.Instance;
		guiManager = SingletonMonoBehaviour<GuiManager>.Instance;
		scoreStarPool = PersistentSingletonMonoBehaviour<ScoreStarPool>.Instance;
		constants = SingletonMonoBehaviour<Constants>.Instance;

		// Reset in OnEnable, so the delay restarts on every visit.
		sectorHighScoringSoundCountdown = new Countdown(sectorHighScoringSoundDelay);

		// Vertical step subtracted from a button position to stack the next button above it.
		var offsetButtonOffsetY = new Vector2(0f, buttonsOffsetY);

		buttonBackToMenu = AddButton("MenuSectorOver.BackToMenu",
			0,
			new Vector2(buttonsOffsetFromBorder, 1f - buttonsOffsetFromBorder),
			UnityHelper.AnchorLowerLeft,
			fontSizeButtons,
			OnBackToMenu);

		// Defaults to restart level:
		var buttonPositionFinished = new Vector2(0f, 1f - buttonsOffsetFromBorder);
		var buttonAnchorFinished = UnityHelper.AnchorLowerCenter;
		var buttonRelativeX = 0.5f;
		// SectorFinished is read only once here, so ResetManuallyPositionedButtons recomputes
		// these positions on each enable for the current result. Example: with
		// buttonsOffsetFromBorder 0.05 and buttonsOffsetY 0.1, back-to-menu sits at (0.05, 0.95),
		// restart sector at (0.05, 0.85) and restart level at (0.05, 0.75).
		if (SectorFinished) {
			buttonPositionFinished = buttonBackToMenu.PositionRelative - offsetButtonOffsetY;
			buttonAnchorFinished = UnityHelper.AnchorLowerLeft;
			buttonRelativeX = 0f;
		}

		buttonRestartSector = AddButton("MenuSectorOver.RestartSector",
			buttonRelativeX,
			buttonPositionFinished,
			buttonAnchorFinished,
			fontSizeButtons,
			OnRestartSector);

		buttonRestartLevel = AddButton("MenuSectorOver.RestartLevel",
			buttonRelativeX,
			buttonPositionFinished - offsetButtonOffsetY,
			buttonAnchorFinished,
			fontSizeButtons,
			OnRestartLevel);

		// Shown only after a cleared sector, as set in OnEnable, in a larger font centered at the
		// bottom.
		buttonNextSector = AddButton("MenuSectorOver.NextSector",
			0.5f,
			new Vector2(0, 1f - buttonsOffsetFromBorder),
			UnityHelper.AnchorLowerCenter,
			fontSizeNextSectorButton,
			OnNextSector);

		// Starts a submission without leaving the screen; OnEnable and OnGUI decide whether it is
		// drawn.
		buttonSubmitScore = AddButton("MenuSectorOver.SubmitScores",
			0.5f,
			new Vector2(submissionSubmitButtonOffsetX, submissionSubmitButtonY),
			UnityHelper.AnchorUpperCenter,
			fontSizeButtons,
			OnResubmitScore);
		buttonSubmitScore.Draw = false;

		buttonCancelSubmission = AddButton("MenuSectorOver.CancelScoreSubmission",
			0.5f,
			new Vector2(submissionSubmitButtonOffsetX, submissionCancelButtonY),
			UnityHelper.AnchorUpperCenter,
			fontSizeButtons,
			OnCancelScoreSubmission);
		buttonCancelSubmission.Draw = false;

		// Order is irrelevant; SubmitScores and OnCancelScoreSubmission toggle all four together.
		buttonsLeaveScreen = new[] { buttonBackToMenu, buttonRestartSector, buttonRestartLevel, buttonNextSector };

		retryFailedPlacingCountdown = new Countdown(retryFailedPlacingDelay);
	}

	private void OnEnable() {

		// OnEnable runs on every visit to this screen, so all per-visit state is reset here.
		SingletonMonoBehaviour<SfxManager>.Instance.PlayEventSectorFinished();

		persistentPlayerData.SaveChangedStarCount();

		// Example: a sector entry with status Ignore and one level entry Unsubmitted still yields
		// true.
		hasScoreSubmissions = levelManager.NewScoreEntrySector.Status != LevelManager.SavedScoreEntryStatus.Ignore ||
			levelManager.NewScoreEntriesLevel.Any(entry => entry.Status != LevelManager.SavedScoreEntryStatus.Ignore);

		PersistentSingletonMonoBehaviour<MusicPlayer>.Instance.PlaySectorOver();

		if (SectorFinished) {
			// Advances the saved sector selection to the index after the cleared sector.
			persistentPlayerData.SelectedSector = levelManager.CurrentLevelData.SectorIndex + 1;
		}

		buttonNextSector.Draw = SectorFinished;
		// At the end of content the button stays visible but inactive, and OnGUI draws a notice
		// next to it.
		buttonNextSector.Activated = !EndOfContent;
		buttonRestartLevel.Draw = !SectorFinished;
		buttonSubmitScore.Draw = hasScoreSubmissions;
		// Deferred to LateUpdate, which calls ResetManuallyPositionedButtons once.
		resetButtonPosition = true;

		// Paired with the removal in OnDisable, so repeated visits keep a single subscription.
		screenManager.EventScreenSizeChanged += OnScreenSizeChanged;

		submissionStatus = SubmissionStatus.Waiting;
		leaving = false;

		sectorHighScoringSoundCountdown.Reset();
		sectorPlacingSoundPlayed = false;
		// The first placing request happens right away; later retries come from the countdown in
		// Update.
		RetryFailedPlacingLoading();
	}

	private void OnDisable() {

		screenManager.EventScreenSizeChanged -= OnScreenSizeChanged;

		// Stars go back to the pool only while it exists, but the list is always cleared so OnGUI
		// places a fresh set on the next visit.
		if (scoreStarPool != null) {
			foreach (var star in stars) {
				scoreStarPool.ReleaseStar(star);
			}
		}
		stars.Clear();
	}

	private void OnScreenSizeChanged() {

		resetButtonPosition = true;
	}

	private void ResetManuallyPositionedButtons() {

		// As in Awake, for how this visit's game ended: after a cleared sector the restart buttons
		// stack above "back to menu" on the left, otherwise they are centered at the bottom.
		var buttonPosition = SectorFinished ? buttonBackToMenu.PositionRelative - new Vector2(0f, buttonsOffsetY) : new Vector2(0f, 1f - buttonsOffsetFromBorder);
		// Restart sector is placed first and restart level one step below it.
		foreach (var button in new[] { buttonRestartSector, buttonRestartLevel }) {

			button.PositionRelativeWidthX = SectorFinished ? 0f : 0.5f;
			button.RelativeAnchor = SectorFinished ? UnityHelper.AnchorLowerLeft : UnityHelper.AnchorLowerCenter;
			button.PositionRelative = buttonPosition;
			buttonPosition.y -= buttonsOffsetY;
		}
	}

	private void Update() {

		// Escape switches to the main menu directly, without going through Leave, so no submission
		// is started.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			ingameMenuManager.SwitchToMainMenu();
		}

		// Each time the retry countdown reports true, entries whose ShouldLoadPlacing is still set
		// are asked to load again.
		if (retryFailedPlacingCountdown.Update()) {
			RetryFailedPlacingLoading();
		}

		// The sound waits for the countdown to expire and then plays once, as soon as the sector
		// placing is known; until then the check repeats every frame.
		if (sectorHighScoringSoundCountdown.TimeLeft > 0) {

			sectorHighScoringSoundCountdown.Update();

		} else if (!sectorPlacingSoundPlayed) {

			if (levelManager.NewScoreEntrySector.PlacingTotal.HasValue) {

				sectorPlacingSoundPlayed = true;

				sfxManager.PlayEventScoreHighRankingSector(levelManager.NewScoreEntrySector.PlacingTotal.Value);
			}
		}
	}

	/// <summary>
	/// Requests placings for the sector entry and every level entry whose ShouldLoadPlacing is
	/// true.
	/// </summary>
	private void RetryFailedPlacingLoading() {

		if (levelManager.NewScoreEntrySector.ShouldLoadPlacing) {

			levelManager.NewScoreEntrySector.LoadPlacing();
		}

		foreach (var entry in levelManager.NewScoreEntriesLevel.Where(entry => entry.ShouldLoadPlacing)) {

			entry.LoadPlacing();
		}
	}


	private void LateUpdate() {

		if (resetButtonPosition) {

			ResetManuallyPositionedButtons();
			resetButtonPosition = false;
		}
	}

	private void OnGUI() {

		// The suffix selects the localization keys for both title and message, for example
		// "MenuSectorOver.TitleClear" and "MenuSectorOver.MessageClear".
		var statusString = SectorFinished ? "Clear" : "Quit";
		if (!SectorFinished && levelManager.FinishedDemo) {

			statusString = "DemoOver";
		}

		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
		ShowTextLocalized("MenuSectorOver.Title" + statusString,
			new Vector2(Screen.width / 2f, titlePositionY * screenManager.UIScaling),
			UnityHelper.AnchorUpperCenter,
			textColor,
			TextAlignment.Left);

		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeSectorTitle);
		UnityHelper.ShowText(levelManager.CurrentLevelData.SectorTitle,
			new Vector2(Screen.width / 2f, sectorTitlePositionY * screenManager.UIScaling),
			UnityHelper.AnchorUpperCenter,
			textColor,
			TextAlignment.Center,
			true);

		// Example: LevelIndex 7 and TargetLevelIndex 5 give 7 + 1 - 5 = 3, passed as the second
		// format argument after the score.
		var levelCount = levelManager.CurrentLevelData.LevelIndex + 1 - gameSettings.TargetLevelIndex;
		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeMessage);
		var color = GetScoreColor(levelManager.NewScoreEntrySector.Status);
		var message = Get("MenuSectorOver.Message" + statusString, levelManager.NewScoreEntrySector.Score, levelCount);

		// With no placing yet, a loading hint is added unless the sector entry is Ignore;
		// otherwise the total placing is shown.
		if (!levelManager.NewScoreEntrySector.PlacingTotal.HasValue) {

			if (levelManager.NewScoreEntrySector.Status != LevelManager.SavedScoreEntryStatus.Ignore) {

				message += "\n(" + languageManager.Get("MenuSectorOver.PlacingLoadingSector") + ")";
			}
		} else {
			message += "\n(" + languageManager.Get("MenuSectorOver.PlacingTotalSector", levelManager.NewScoreEntrySector.PlacingTotal.Value) + ")";
		}

		UnityHelper.ShowText(message, new Vector2(Screen.width / 2f, messagePositionY * screenManager.UIScaling), UnityHelper.AnchorCenter, color, TextAlignment.Center);

		// Level titles are right-aligned to the left of levelScoresX, and the stars and placing
		// text go to its right.
		var levelScoresX = Screen.width / 2f + levelScoresPositionOffsetX * screenManager.UIScaling;
		var iconWidth = 0f;
		var offset = new Vector2(levelScoresPaddingBetweenX * screenManager.UIScaling, 0f);
		for (var i = 0; i < levelManager.NewScoreEntriesLevel.Count; i++) {

			var entry = levelManager.NewScoreEntriesLevel[i];
			color = GetScoreColor(entry.Status);
			var levelTitle = entry.LevelData.Title;
			// Row i sits at (levelScoresPositionY + levelScoresOffsetY * i) * UIScaling; for
			// example 0.5 and 0.05 with i = 2 give 0.6 * UIScaling.
			var position = new Vector2(levelScoresX, (levelScoresPositionY + levelScoresOffsetY * i) * screenManager.UIScaling);
			UnityHelper.ShowText(levelTitle, position - offset / 2f, UnityHelper.AnchorUpperRight, color, TextAlignment.Left);

			// Determine size of star icons:
			if (iconWidth == 0) {
				if (entry.Stars.HasValue) {
					var iconWidthWorld = constants.StarsPerLevel * guiManager.SmallStarOffsetX;
					iconWidth = Camera.main.WorldToScreenPoint(new Vector3(iconWidthWorld, 0)).x - Camera.main.WorldToScreenPoint(Vector3.zero).x;
				}
			}
		}

		// Captured before the loop, so stars are spawned only by the first OnGUI call after
		// enable; later calls only redraw the text.
		var hasStars = stars.Count > 0;
		for (var i = 0; i < levelManager.NewScoreEntriesLevel.Count; i++) {

			var entry = levelManager.NewScoreEntriesLevel[i];
			color = GetScoreColor(entry.Status);
			var scoreString = " (" + languageManager.Get("MenuSectorOver.PlacingLoading") + ")";
			if (entry.PlacingTotal.HasValue) {
				scoreString = " (" + languageManager.Get("MenuSectorOver.PlacingTotal", entry.PlacingTotal.Value) + ")";
			} else if (entry.Status == LevelManager.SavedScoreEntryStatus.Ignore) {
				scoreString = string.Empty;
			}
			var position = new Vector2(levelScoresX, (levelScoresPositionY + levelScoresOffsetY * i) * screenManager.UIScaling);

			if (iconWidth > 0) {
				position.x += offset.x;
				if (!hasStars) {
					// Add little star icons:
					if (entry.Stars.HasValue) {
						// The GUI position counts Y down from the top, while ScreenToWorldPoint
						// treats Y as up from the bottom. The result's Y is negated to mirror it,
						// and half a star spacing is added so the first star is centered in its
						// slot.
						var worldPos = Camera.main.ScreenToWorldPoint(position + new Vector2(0f, scoreStarOffset * screenManager.UIScaling));
						worldPos.x += guiManager.SmallStarOffsetX / 2;
						worldPos.y *= -1;
						worldPos.z = 0;
						for (var starIndex = 0; starIndex < constants.StarsPerLevel; starIndex++) {

							// Example with three stars per level, Stars 1 and PreviousStars 2: the
							// stars become Active, Prefilled and Empty.
							var state = ScoreStar.State.Empty;
							if (entry.Stars != null && starIndex < entry.Stars.Value) {

								state = ScoreStar.State.Active;

							} else if (entry.PreviousStars != null && starIndex < entry.PreviousStars.Value) {

								state = ScoreStar.State.Prefilled;
							}

							var star = scoreStarPool.GetStar(state);
							stars.Add(star);
							var t = star.transform;
							t.localScale = Vector3.one * guiManager.SmallStarScale;
							t.position = worldPos;
							worldPos.x += guiManager.SmallStarOffsetX;
						}
					}
				}
				// Shifts the placing text past the star column, even for rows without stars, so
				// all rows line up.
				position.x += iconWidth;
			}

			// Ignore entries without a placing produce an empty string and draw nothing.
			if (scoreString.Length > 0)
				UnityHelper.ShowText(scoreString, position + offset, UnityHelper.AnchorUpperLeft, color, TextAlignment.Left);
		}

		// The notice sits just above the right edge of the next-sector button and tells the end of
		// the demo apart from the last sector.
		if (buttonNextSector.Draw && EndOfContent) {
			var messageID = "MenuSectorOver.NextSectorNotAvailable" + (levelManager.FinishedDemo ? "EndOfDemo" : "LastSector");
			UnityHelper.SetFont(visualSettings.FontDefault, fontSizeNotice);
			ShowTextLocalized(messageID,
				new Vector2(
					buttonNextSector.GuiRect.xMax,
					buttonNextSector.GuiRect.yMin - noticeOffsetY * screenManager.UIScaling),
				UnityHelper.AnchorLowerRight,
				textColor,
				TextAlignment.Right);
		}

		if (hasScoreSubmissions) {

			// Score name textfield

			UnityHelper.SetFont(visualSettings.FontDefault, fontSizeMessage);
			var nameFieldRect = new Rect();
			nameFieldRect.width = nameTextFieldWidth * screenManager.UIScaling;
			nameFieldRect.height = nameTextFieldHeight * screenManager.UIScaling;
			nameFieldRect.x = Screen.width / 2f + nameTextFieldPositionOffsetX * screenManager.UIScaling;
			nameFieldRect.y = nameTextFieldPositionY * screenManager.UIScaling;
			ShowTextLocalized("MenuSectorOver.PlayerNameFieldLabel",
				new Vector2(nameFieldRect.center.x, nameFieldRect.yMin),
				UnityHelper.AnchorLowerCenter,
				textColor,
				TextAlignment.Left);

			// Reset keyboard control on (Enter), so that the name's textfield doesn't get focused automatically.
			if (Event.current.keyCode == KeyCode.Return) {
				GUIUtility.keyboardControl = 0;
			}

			// Player Name Text field
			GUI.skin.textField.alignment = TextAnchor.MiddleCenter;
			GUI.SetNextControlName("PlayerNameTextField");
			// While submitting, the field is still drawn but its edits are discarded, so the name
			// being submitted cannot change.
			if (submissionStatus == SubmissionStatus.Submitting) {
				GUI.TextField(nameFieldRect, persistentPlayerData.PlayerName);
			} else {
				persistentPlayerData.PlayerName = GUI.TextField(nameFieldRect, persistentPlayerData.PlayerName);
			}

			// Submission Status
			var submissionMessage = languageManager.Get("MenuSectorOver.SubmissionStatus" + submissionStatus);
			var submissionColor = entryColorUnsubmitted;
			if (submissionMessage.Length > 0) {

				switch (submissionStatus) {

				case SubmissionStatus.Submitting:
					submissionColor = entryColorSubmitting;
					break;

				case SubmissionStatus.Submitted:
					submissionColor = entryColorSubmitted;
					break;

				case SubmissionStatus.Error:

					// The error text contains a format placeholder, filled with the submit
					// button's label.
					submissionMessage = string.Format(submissionMessage, languageManager.Get("MenuSectorOver.SubmitScores"));
					submissionColor = entryColorError;
					break;

				case SubmissionStatus.Cancelled:
					submissionColor = entryColorError;
					break;
				}
			}

			// Empty name warning
			if (persistentPlayerData.PlayerNameTrimmed.Length == 0) {

				// An empty trimmed name replaces any status message with a warning and keeps
				// keyboard focus on the name field.
				GUI.FocusControl("PlayerNameTextField");

				UnityHelper.SetFont(visualSettings.FontDefault, fontSizeNotice);
				submissionMessage = languageManager.Get("MenuSectorOver.PlayerNameFieldEmptyWarning");
				submissionColor = textColorWarning;
			}

			if (submissionMessage.Length > 0) {
				UnityHelper.SetFont(visualSettings.FontDefault, fontSizeSubmissionStatus);
				UnityHelper.ShowText(submissionMessage,
					new Vector2(nameFieldRect.center.x, submissionStatusY * screenManager.UIScaling),
					UnityHelper.AnchorUpperCenter,
					submissionColor,
					TextAlignment.Center);
			}

			// These settings override the Draw value from OnEnable: submit is active only in
			// Waiting, Cancelled or Error, and is drawn only with a non-empty trimmed name.
			buttonSubmitScore.Activated = submissionStatus == SubmissionStatus.Waiting ||
				submissionStatus == SubmissionStatus.Cancelled ||
				submissionStatus == SubmissionStatus.Error;
			buttonSubmitScore.Draw = persistentPlayerData.PlayerNameTrimmed.Length > 0;
			buttonCancelSubmission.Draw = submissionStatus == SubmissionStatus.Submitting;
		}
	}

	//================================================================================
	// Input events
	//--------------------------------------------------------------------------------
	private void OnBackToMenu(GuiButton button) {

		// Every navigation handler wraps its switch in Leave, which may submit the scores before
		// running it.
		Leave(() => {

			// Leave to main menu
			ingameMenuManager.SwitchToMainMenu();
		});
	}

	private void OnRestartLevel(GuiButton button) {

		Leave(() => {

			// Restart last level
			ingameMenuManager.SwitchToGameLevels(levelManager.CurrentLevelData.LevelIndex);
		});
	}

	private void OnRestartSector(GuiButton button) {

		Leave(() => {

			// Start first level of current sector
			ingameMenuManager.SwitchToGameLevels(levelManager.CurrentLevelData.SectorStartLevelIndex);
		});
	}

	private void OnNextSector(GuiButton button) {

		// Start first level of next sector
		Leave(() => {

			// The menu switches back to the game first, then the next sector starts.
			ingameMenuManager.SwitchBackToGame();
			levelManager.StartNextSector();
		});
	}

	/// <summary>
	/// Presses are ignored while submitting or after success; the null action keeps the screen open
	/// afterwards.
	/// </summary>
	private void OnResubmitScore(GuiButton button) {

		if (submissionStatus == SubmissionStatus.Submitting || submissionStatus == SubmissionStatus.Submitted) {
			return;
		}
		scoreSubmissionCoroutine = StartCoroutine(SubmitScores(null));
	}

	/// <summary>
	/// Returns early when no submission coroutine is stored.
	/// </summary>
	private void OnCancelScoreSubmission(GuiButton button) {

		if (scoreSubmissionCoroutine == null) {
			return;
		}

		StopCoroutine(scoreSubmissionCoroutine);
		// With status Cancelled, the next Leave runs its action at once instead of submitting
		// again.
		submissionStatus = SubmissionStatus.Cancelled;
		leaving = false;
		foreach (var leaveButton in buttonsLeaveScreen) {
			leaveButton.Activated = true;
		}
	}

	//================================================================================

	private void Leave(System.Action action) {

		// Example: with a non-empty name, at least one non-Ignore entry, one entry not StatusOkay
		// and status Waiting, all checks fail, so the action is deferred to SubmitScores.
		if (leaving) {
			return;
		}

		// Wait until score submission is finished
		if (submissionStatus == SubmissionStatus.Submitting) {
			return;
		}

		// Okay to leave if no score submission is in progress
		var noSubmissionInProgress = levelManager.NewScoreEntrySector.StatusOkay &&
			levelManager.NewScoreEntriesLevel.All(entry => entry.StatusOkay);

		// Leave if no name is entered, if there are no score submissions, if the scores were already 
		// submitted or if the user explicitly wants to cancel the submission
		if (persistentPlayerData.PlayerNameTrimmed == string.Empty ||
			!hasScoreSubmissions ||
			noSubmissionInProgress ||
			submissionStatus == SubmissionStatus.Error ||
			submissionStatus == SubmissionStatus.Cancelled) {

			action();

		} else {

			leaving = true;

			// Try to submit scores
			scoreSubmissionCoroutine = StartCoroutine(SubmitScores(action));
		}
	}

	/// <summary>
	/// Deactivates the leave buttons, submits every entry under the trimmed name, and polls once
	/// per frame until none is submitting. Success requires StatusOkay on all entries; then the
	/// optional action runs after a short wait.
	/// </summary>
	private IEnumerator SubmitScores(System.Action actionAfterSubmissionSuccess) {

		// Disable buttons to leave screen
		foreach (var button in buttonsLeaveScreen) {
			button.Activated = false;
		}

		submissionStatus = SubmissionStatus.Submitting;

		var username = persistentPlayerData.PlayerNameTrimmed;
		SubmitScoresNow(username);

		// Wait until submissions are done
		while (
			levelManager.NewScoreEntrySector.IsSubmitting ||
			levelManager.NewScoreEntriesLevel.Any(entry => entry.IsSubmitting)) {

			// Yields one frame per check, so the screen keeps drawing during the submission.
			yield return null;
		}

		var submissionSucceeded =
			levelManager.NewScoreEntrySector.StatusOkay &&
			levelManager.NewScoreEntriesLevel.All(entry => entry.StatusOkay);

		if (submissionSucceeded) {

			submissionStatus = SubmissionStatus.Submitted;

			// Leave
			if (actionAfterSubmissionSuccess != null) {
				// The leave buttons are reactivated even after the action runs, which matters only
				// when the action leaves the screen active.
				yield return new WaitForSeconds(waitingTimeAfterSuccessfulSubmission);
				actionAfterSubmissionSuccess();
			}

			// ...or, enable buttons to leave screen
			foreach (var button in buttonsLeaveScreen) {
				button.Activated = true;
			}

			scoreSubmissionCoroutine = null;

		} else {

			// Clearing leaving lets a later Leave call go straight to its action, because status
			// is now Error.
			submissionStatus = SubmissionStatus.Error;
			leaving = false;

			// Enable buttons to leave screen
			foreach (var button in buttonsLeaveScreen) {
				button.Activated = true;
			}

			scoreSubmissionCoroutine = null;
		}
	}

	/// <summary>
	/// Called only from SubmitScores after status is set to Submitting; Submit is called on the
	/// sector entry and on each level entry, whatever their status.
	/// </summary>
	private void SubmitScoresNow(string username) {

		levelManager.NewScoreEntrySector.Submit(username);
		foreach (var entry in levelManager.NewScoreEntriesLevel) {
			entry.Submit(username);
		}
	}

	//================================================================================

	private enum SubmissionStatus {
		Waiting,// All entries have status Unsubmitted 
		Submitting, // At least one entry has status Submitting
		Submitted, // No entry has status Submitting and all entries have status Submitted or Ignore
		Error, // No entry has status Submitting but at one entry has status Error, and none has status Unsubmitted
		Cancelled, // Submission was cancelled
	}

	/// <summary>
	/// Maps an entry status to its configured color; a status not listed here throws.
	/// </summary>
	private Color GetScoreColor(LevelManager.SavedScoreEntryStatus status) {
		switch (status) {
			case LevelManager.SavedScoreEntryStatus.Unsubmitted: return entryColorUnsubmitted;
			case LevelManager.SavedScoreEntryStatus.Submitting: return entryColorSubmitting;
			case LevelManager.SavedScoreEntryStatus.Submitted: return entryColorSubmitted;
			case LevelManager.SavedScoreEntryStatus.Error: return entryColorError;
			case LevelManager.SavedScoreEntryStatus.Ignore: return entryColorIgnore;
		}
		throw new System.NotImplementedException(status.ToString());
	}

}
