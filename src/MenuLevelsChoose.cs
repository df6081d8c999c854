/*
 * Level-selection menu that builds one button per sector and one per level, stopping at the first
 * level the player has not yet passed or, in a limited public build, at the last demo level.
 * Choosing a sector eases currentOffsetY toward that sector's index, and level entries plus a
 * shared star parent are moved with it. A leaderboard panel shows cached scores for the current
 * sector, or for the hovered level, and reloads them after an error or once reloadTime has passed.
 * OnEnable sets the selected sector and offset, Start and language changes rebuild the entries,
 * Update drives scrolling and reloads, and OnGUI draws the text and the player-name field.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public class MenuLevelsChoose : Menu
{
	[SerializeField]
	private TextAsset levelFile;

	[SerializeField]
	private Color titleColor;

	[SerializeField]
	private float fontSizeTitle = 0.12f;

	[SerializeField]
	private float titlePositionY = 0.01f;

	[SerializeField]
	private Color textColor = Color.white;

	[SerializeField]
	private Color textColorScoreOwn = Color.green;

	[SerializeField]
	private float entriesTitleY = 0.2f;

	[SerializeField]
	private float entriesStartOffsetY = 0.08f;

	[SerializeField]
	private float entriesOffsetY = 0.04f;

	[SerializeField]
	private float sectorEntriesOffsetX = 0.35f;

	[SerializeField]
	private float levelEntriesOffsetX = -0.35f;

	[SerializeField]
	private float fontSizeEntries = 0.03f;

	[SerializeField]
	private float fontSizeListTitles = 0.04f;

	[SerializeField]
	private float fontSizeListSubtitles = 0.02f;

	[SerializeField]
	private EaseType scrollingEase;

	[SerializeField]
	private float scrollingTime = 1;

	[SerializeField]
	private float fontSizeButtons = 0.045f;

	[SerializeField]
	private float buttonsOffsetFromBorder = 0.05f;

	[SerializeField]
	private float fontSizeMessage = 0.03f;

	[SerializeField]
	private float nameTextFieldPositionOffsetX = 0.08f;

	[SerializeField]
	private float nameTextFieldPositionY = 0.35f;

	[SerializeField]
	private float nameTextFieldWidth = 0.5f;

	[SerializeField]
	private float nameTextFieldHeight = 0.05f;

	[SerializeField]
	private float scoresTitleY = 0.2f;

	[SerializeField]
	private float scoresSubtitleOffsetY = 0.2f;

	[SerializeField]
	private float scoreEntriesStartOffsetY = 0.08f;

	[SerializeField]
	private int scoreCount = 5;

	[SerializeField]
	private float scoreSpacerPlacementX = 0.05F;

	[SerializeField]
	private float scoreSpacerScoreX = 0.05f;

	[SerializeField]
	private float scoresPlayerPlacementOffsetY = 0.2f;

	/// <summary>
	/// Added to a level entry's relative position to place that level's first star.
	/// </summary>
	[SerializeField]
	private Vector2 starsOffset = new Vector2(0.35f, 0.03f);

	/// <summary>
	/// Seconds after a successful load before Update requests the same score list again.
	/// </summary>
	[SerializeField]
	private float reloadTime = 60;

	[SerializeField]
	private bool showScoreInBoothMode;
	

	private MainMenuManager mainMenuManager;
	private EnemySpawnerPlannedXML enemySpawner;
	private GameSettings gameSettings;
	private PersistentPlayerData persistentPlayerData;
	private Settings settings;
	private BuildInfo buildInfo;
	private ScoreStarPool scoreStarPool;
	private GuiManager guiManager;
	private Constants constants;

	private List<GuiButton> sectorButtons;
	/// <summary>
	/// One list of level buttons per built sector, in sector order; UpdateLevelEntriesPositions
	/// walks it to reposition entries while scrolling.
	/// </summary>
	private List<List<GuiButton>> levelEntryButtonsBySector;
	/// <summary>
	/// Flat list of level buttons in global level order; on hover a button's index in it is used to
	/// look up enemySpawner.Levels.
	/// </summary>
	private List<GuiButton> levelEntryButtons;
	private List<string> sectorTitles;
	private int currentSectorIndex;
	/// <summary>
	/// One past the player's highest reached level: that level is highlighted and is the last one
	/// built.
	/// </summary>
	private int maxLevelIndex;
	private bool scrolling;
	private Countdown scrollingCountdown;
	/// <summary>
	/// Vertical scroll offset in sector units; each sector is one relative unit tall, so when not
	/// scrolling this equals currentSectorIndex.
	/// </summary>
	private float currentOffsetY;
	private float startPositionY;
	private float targetPositionY;

	/// <summary>
	/// Keyed by score id; a cache is created on first request and kept for the life of the menu.
	/// </summary>
	private Dictionary<int, ScoreCache> scoreCacheCollection;
	private ScoreCacheType scoreTargetType;
	private int scoreTargetIndex;
	/// <summary>
	/// Null when the player is not in the loaded list; it keeps its last value while the current
	/// cache is not loaded.
	/// </summary>
	private int? scorePlayerPlacement;
	private string scoreSubtitle;

	/// <summary>
	/// Common parent of all level stars, moved as a whole so the stars follow the scrolled level
	/// entries.
	/// </summary>
	Transform starsTransform;
	List<ScoreStar> stars;



	public TextAsset LevelFile
	{
		get { return levelFile; }
	}

	protected override void Awake()
	{
		base.Awake();

		mainMenuManager = SingletonMonoBehaviour<MainMenuManager>.Instance;
		enemySpawner = UnityHelper.FindFirstActiveInstance<EnemySpawnerPlannedXML>();
		gameSettings = PersistentSingletonMonoBehaviour<GameSettings>.Instance;
		persistentPlayerData = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance;
		settings = PersistentSingletonMonoBehaviour<Settings>.Instance;
		buildInfo = PersistentSingletonMonoBehaviour<BuildInfo>.Instance;
		scoreStarPool = PersistentSingletonMonoBehaviour<ScoreStarPool>.Instance;
		guiManager = SingletonMonoBehaviour<GuiManager>.Instance;
		constants = SingletonMonoBehaviour<Constants>.Instance;

		sectorButtons = new List<GuiButton>();
		levelEntryButtonsBySector = new List<List<GuiButton>>();
		levelEntryButtons = new List<GuiButton>();
		sectorTitles = new List<string>();
		stars = new List<ScoreStar>();
		scrollingCountdown = new Countdown(scrollingTime);

		scoreCacheCollection = new Dictionary<int, ScoreCache>();

		starsTransform = new GameObject("starsTransform").transform;
		starsTransform.parent = transform;
	}

	/// <summary>
	/// NormalModeMaxLevel of -1 gives maxLevelIndex 0, so only the first level is offered; the
	/// stored sector is clamped to the last sector, and the offset jumps straight to it so opening
	/// the menu does not scroll.
	/// </summary>
	void OnEnable()
	{
		gameSettings.TargetLevelData = levelFile.text;
		maxLevelIndex = persistentPlayerData.NormalModeMaxLevel + 1;
		currentSectorIndex = Mathf.Min(persistentPlayerData.SelectedSector, enemySpawner.Sectors.Count - 1);
		currentOffsetY = currentSectorIndex;

		// Runs before Start on the first enable, so on that first pass sectorTitles is still empty
		// and ShowSectorScore leaves the subtitle unset.
		SetStarTransformPosition();

		ShowSectorScore();

		// Stars are hidden in booth mode.
		starsTransform.gameObject.SetActive(!settings.BoothMode);
	}

	/// <summary>
	/// Stars come from a shared pool and are handed back here rather than destroyed with the menu.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		ClearStars();
	}


	void Start()
	{
		RefreshEntries();
		AddButton(
			"Menu.Back",
			0.5f,
			new Vector2(0, 1.0f - buttonsOffsetFromBorder),
			UnityHelper.AnchorLowerCenter,
			fontSizeButtons,
			OnBack);
	}

	/// <summary>
	/// Rebuilds every entry so button labels and sector titles are recreated for the new language.
	/// </summary>
	protected override void OnChangeLanguage(LanguageManager thislanguage)
	{
		RefreshEntries();
	}

	/// <summary>
	/// Destroys and recreates all sector and level buttons and their stars, walking sectors and
	/// levels in order until the last reachable level.
	/// </summary>
	void RefreshEntries()
	{
		ClearStars();

		// Level and sector buttons are destroyed before the rebuild.
		if (levelEntryButtonsBySector.Count > 0)
		{
			foreach (var levelEntryButtons in levelEntryButtonsBySector)
			{
				foreach (GuiButton button in levelEntryButtons)
				{
					Destroy(button.gameObject);
				}
			}
			levelEntryButtonsBySector.Clear();
		}

		foreach (GuiButton button in sectorButtons)
		{
			Destroy(button.gameObject);
		}
		sectorButtons.Clear();
		levelEntryButtons.Clear();
		sectorTitles.Clear();

		var sectors = enemySpawner.Sectors;

		// Global level index across all sectors; it is what JumpToLevel receives.
		int levelCounter = 0;
		bool showOnlyDemoVersion = buildInfo.LimitedPublicBuild;
		bool showOnlyDemoVersionReached = false;
		var mainCamera = Camera.main;

		for (int sectorIndex = 0; sectorIndex < sectors.Count; sectorIndex++)
		{
			var sector = sectors[sectorIndex];
			Vector2 sectorEntryRelativePosition = new Vector2(sectorEntriesOffsetX, entriesTitleY + entriesStartOffsetY + (entriesOffsetY * sectorIndex));

			// Copied per iteration because a lambda capturing the for-loop variable would see its
			// final value.
			int targetSectorIndex = sectorIndex;

			GuiButton sectorButton = AddEntry(sectorButtons, sector.Title, 0.5f, sectorEntryRelativePosition,
				(button) =>
				{
					SwitchSector(targetSectorIndex);
				});
			sectorButton.Marked = currentSectorIndex == sectorIndex;


			var levelEntryButtons = new List<GuiButton>();
			levelEntryButtonsBySector.Add(levelEntryButtons);
			sectorTitles.Add(sector.Title);

			var levels = sector.Levels;

			for (int levelIndex = 0; levelIndex < levels.Count; levelIndex++)
			{
				var level = levels[levelIndex];
				var levelEntryPosition = GetLevelEntryRelativePosition(sectorIndex, levelIndex);

				// Same per-iteration copy, so each button jumps to its own global level.
				int targetLevelIndex = levelCounter;
				GuiButton levelButton = AddEntry(levelEntryButtons, level.Title, 0.5f, levelEntryPosition,
					(button) =>
					{
						JumpToLevel(targetLevelIndex);
					});

				// this. is needed because the local list declared above shadows the field.
				this.levelEntryButtons.Add(levelButton);
				levelButton.EventButtonHoverStarted += OnLevelButtonHoverStarted;
				levelButton.EventButtonHoverEnded += OnLevelButtonHoverEnded;

				if (level.ScoreId.HasValue)
				{
					CreateStarsForEntry(sectorIndex, levelIndex, levelEntryPosition, mainCamera, level.ScoreId.Value);
				}


				if (levelCounter == maxLevelIndex)
				{
					levelButton.Highlighted = true;
				}

				if (showOnlyDemoVersion && level.LastLevelInDemo)
				{
					showOnlyDemoVersionReached = true;
				}


				levelCounter++;

				// Example: NormalModeMaxLevel 3 gives maxLevelIndex 4, so levels 0 to 4 are built
				// and the loop breaks once the counter reaches 5.
				if (levelCounter > maxLevelIndex || showOnlyDemoVersionReached)
				{
					break;
				}
			}

			// Ending the outer loop means later sectors get no button or title, so sectorTitles
			// can be shorter than enemySpawner.Sectors.
			if ((levelCounter > maxLevelIndex) || showOnlyDemoVersionReached)
			{
				// A selected sector past the last reachable one falls back to that one.
				if (currentSectorIndex > sectorIndex)
				{
					// A stored sector past the last built one is pulled back here, which also
					// starts a scroll and saves the new selection.
					SwitchSector(sectorIndex);
				}
				break;
			}
		}

		// Re-reads the subtitle so it matches the rebuilt, possibly relocalized, sector titles.
		if (scoreTargetType == ScoreCacheType.Sector)
		{
			scoreSubtitle = sectorTitles[currentSectorIndex];
		}
	}

	/// <summary>
	/// Places StarsPerLevel stars in a row to the side of a level entry, converting its
	/// GUI-relative position into a local position under starsTransform.
	/// </summary>
	void CreateStarsForEntry(int sectorIndex, int levelIndex, Vector2 positionRelativeLevel, Camera mainCamera, int scoreId)
	{
		// The entry position already subtracts currentOffsetY; adding it back gives the unscrolled
		// position, because starsTransform itself carries the scroll.
		positionRelativeLevel.y += currentOffsetY;
		positionRelativeLevel += starsOffset;
		Vector2 screenPosition = new Vector2(Screen.width / 2f, 0) + positionRelativeLevel * screenManager.UIScaling;
		var starPosition = mainCamera.ScreenToWorldPoint(screenPosition);
		// Flipped because GUI-style y grows downward while world y grows upward.
		starPosition.y *= -1;
		starPosition.z = 0;

		int starCount = persistentPlayerData.GetStarCount(scoreId);
		// The first starCount stars are active and the rest empty; with three stars per level and
		// two earned this gives Active, Active, Empty.
		for (int i = 0; i < constants.StarsPerLevel; i++)
		{
			ScoreStar.State starState = i < starCount ? ScoreStar.State.Active : ScoreStar.State.Empty;

			var star = scoreStarPool.GetStar(starState);
			stars.Add(star);

			var starTransform = star.transform;
			starTransform.parent = starsTransform;
			starTransform.localScale = Vector3.one * guiManager.SmallStarScale;
			starTransform.localPosition = starPosition;
			starPosition.x += guiManager.SmallStarOffsetX;
		}
	}

	/// <summary>
	/// Example: in sector 2 with currentOffsetY 2, level 1 sits at entriesTitleY +
	/// entriesStartOffsetY + entriesOffsetY; at offset 1 the same entry sits one full unit lower.
	/// </summary>
	Vector2 GetLevelEntryRelativePosition(int sectorIndex, int levelIndex)
	{
		return new Vector2(levelEntriesOffsetX, entriesTitleY + entriesStartOffsetY + sectorIndex - currentOffsetY + entriesOffsetY * levelIndex);
	}

	void OnGUI()
	{
		// Show title
		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
		ShowTextLocalized("MenuLevelsChoose.Title",
			new Vector2(Screen.width / 2.0f, titlePositionY * screenManager.UIScaling),
			UnityHelper.AnchorUpperCenter, titleColor, TextAlignment.Left);


		// Show title list titles/subtitles
		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeListTitles);
		ShowTextLocalized("MenuLevelsChoose.TitleSectors",
			new Vector2(Screen.width / 2.0f + (sectorEntriesOffsetX * screenManager.UIScaling), entriesTitleY * screenManager.UIScaling),
			UnityHelper.AnchorUpperCenter, titleColor, TextAlignment.Left);

		// Each sector heading sits in the level column one unit apart and scrolls with the levels,
		// so it stays above its own sector's entries.
		for (int i = 0; i < sectorTitles.Count; i++)
		{
			UnityHelper.ShowText(sectorTitles[i],
				new Vector2(Screen.width / 2.0f + (levelEntriesOffsetX * screenManager.UIScaling), (entriesTitleY - currentOffsetY + i) * screenManager.UIScaling),
				UnityHelper.AnchorUpperCenter, titleColor, TextAlignment.Center, visualSettings.FontTitleAllUpperCase
			);
		}

		// The leaderboard and name field appear only in internet mode, and not in booth mode
		// unless showScoreInBoothMode is set.
		if (settings.InternetActiveMode && (!settings.BoothMode || showScoreInBoothMode))
		{
			GuiScores();
			GuiHighscoreTextField();
		}
	}

	/// <summary>
	/// Draws the score panel for the current target: title, subtitle, then either up to scoreCount
	/// rows, an error text or a loading text, and finally the player's own placement.
	/// </summary>
	void GuiScores()
	{
		// Show title list titles/subtitles
		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeListTitles);

		// The key contains the enum name, giving for example MenuLevelsChoose.ScoresSectorTotal.
		string scoreTitle = languageManager.Get("MenuLevelsChoose.Scores" + scoreTargetType + "Total", scoreCount);
		UnityHelper.ShowText(scoreTitle,
			new Vector2(Screen.width / 2.0f + (sectorEntriesOffsetX * screenManager.UIScaling), scoresTitleY * screenManager.UIScaling),
			UnityHelper.AnchorUpperCenter, titleColor, TextAlignment.Center, visualSettings.FontTitleAllUpperCase
		);

		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeListSubtitles);

		UnityHelper.ShowText(scoreSubtitle,
			new Vector2(Screen.width / 2.0f + (sectorEntriesOffsetX * screenManager.UIScaling), (scoresTitleY + scoresSubtitleOffsetY) * screenManager.UIScaling),
			UnityHelper.AnchorUpperCenter, titleColor, TextAlignment.Center, visualSettings.FontTitleAllUpperCase
		);


		// Show scores
		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeEntries);

		Vector2 scorePositionOffset = new Vector2(Screen.width / 2.0f + (sectorEntriesOffsetX * screenManager.UIScaling), (scoresTitleY + scoresSubtitleOffsetY + scoreEntriesStartOffsetY) * screenManager.UIScaling);

		var scoreCache = GetScoreCache(scoreTargetIndex);
		if (scoreCache.Loaded)
		{
			var scoreEntries = scoreCache.ScoreEntries;
			float maxWidthPlacing = 0;
			float maxWidthUsername = 0;
			float maxWidthScore = 0;

			// First pass measures the widest placing, name and score so the three columns line up
			// and the whole block can be centered.
			int loopCount = Mathf.Min(scoreCount, scoreEntries.Count);
			
			for (int index = 0; index < loopCount; index++)
			{
				var score = scoreEntries[index];
				maxWidthPlacing = Mathf.Max(maxWidthPlacing, UnityHelper.GetTextSize(visualSettings.FontDefault, fontSizeEntries, score.Placing + ".").x);
				maxWidthUsername = Mathf.Max(maxWidthUsername, UnityHelper.GetTextSize(visualSettings.FontDefault, fontSizeEntries, score.Username).x);
				maxWidthScore = Mathf.Max(maxWidthScore, UnityHelper.GetTextSize(visualSettings.FontDefault, fontSizeEntries, score.Score.ToString()).x);
			}

			float spacerPlacement = scoreSpacerPlacementX * screenManager.UIScaling;
			float spacerScore = scoreSpacerScoreX * screenManager.UIScaling;

			float width = maxWidthPlacing + maxWidthUsername + maxWidthScore + spacerPlacement + spacerScore;
			
			Vector2 basePosition = scorePositionOffset - new Vector2(width / 2.0f, 0);
			// A placing equal to the previous row's is not drawn, so ties such as 1, 2, 2, 4 show
			// the second 2 blank.
			int lastPlacing = -1;

			for (int index = 0; index < loopCount; index++)
			{
				var score = scoreEntries[index];
				var color = persistentPlayerData.PlayerNameTrimmed == score.Username ? textColorScoreOwn : textColor;

				Vector2 position = basePosition + new Vector2(0, entriesOffsetY * index * screenManager.UIScaling);

				// Show placing
				if (lastPlacing != score.Placing)
				{
					UnityHelper.ShowText(score.Placing + ".", position, UnityHelper.AnchorUpperLeft, color);
				}
				position += Vector2.right * (maxWidthPlacing + spacerPlacement);

				// Show username
				UnityHelper.ShowText(score.Username, position, UnityHelper.AnchorUpperLeft, color);
				// Moves to the right edge of the score column; the score is anchored upper right,
				// so scores are right-aligned.
				position += Vector2.right * (maxWidthUsername + spacerScore + maxWidthScore);

				// Show score
				UnityHelper.ShowText(score.Score.ToString(), position, UnityHelper.AnchorUpperRight, color);

				lastPlacing = score.Placing;
			}
		}
		else if (scoreCache.Error)
		{
			ShowTextLocalized("MenuLevelsChoose.ScoresError", scorePositionOffset, UnityHelper.AnchorUpperCenter, textColor);
		}
		else
		{
			ShowTextLocalized("MenuLevelsChoose.ScoresLoading", scorePositionOffset, UnityHelper.AnchorUpperCenter, textColor);
		}

		// With a loaded list and a non-empty name, a placement line is drawn below the rows, in
		// the own-score color only when the player was found.
		if (scoreCache.Loaded && (persistentPlayerData.PlayerNameTrimmed.Length > 0))
		{
			var color = textColor;
			string placementText = string.Empty;

			if (scorePlayerPlacement == null)
			{
				placementText = languageManager.Get("MenuLevelsChoose.ScorePlayerNoPlacement");
			}
			else
			{
				color = textColorScoreOwn;
				placementText = languageManager.Get("MenuLevelsChoose.ScorePlayerPlacement", scorePlayerPlacement.Value);
			}

			// Show placement
			UnityHelper.ShowText(
				placementText,
				scorePositionOffset + Vector2.up * scoresPlayerPlacementOffsetY * screenManager.UIScaling,
				UnityHelper.AnchorUpperCenter, color);
		}
	}

	/// <summary>
	/// Edits PlayerName in place every GUI pass; pressing Return drops keyboard focus, and an empty
	/// trimmed name pulls focus back to the field.
	/// </summary>
	void GuiHighscoreTextField()
	{
		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeMessage);

		Rect textFieldRect;
		textFieldRect = new Rect();
		textFieldRect.width = nameTextFieldWidth * screenManager.UIScaling;
		textFieldRect.height = nameTextFieldHeight * screenManager.UIScaling;
		textFieldRect.x = Screen.width / 2f + nameTextFieldPositionOffsetX * screenManager.UIScaling;
		textFieldRect.y = nameTextFieldPositionY * screenManager.UIScaling;

		ShowTextLocalized("MenuLevelsChoose.PlayerNameFieldLabel",
			new Vector2(textFieldRect.center.x, textFieldRect.yMin), UnityHelper.AnchorLowerCenter, textColor);

		if (Event.current.keyCode == KeyCode.Return)
		{
			GUIUtility.keyboardControl = 0;
		}

		GUI.skin.textField.alignment = TextAnchor.MiddleCenter;
		GUI.SetNextControlName("PlayerNameTextField");
		persistentPlayerData.PlayerName = GUI.TextField(textFieldRect, persistentPlayerData.PlayerName);

		if (persistentPlayerData.PlayerNameTrimmed.Length == 0)
		{
			GUI.FocusControl("PlayerNameTextField");
		}
	}

	/// <summary>
	/// Creates a child GameObject holding a GuiButton; a null list simply skips recording it.
	/// </summary>
	GuiButton AddEntry(List<GuiButton> list, string label, float positionRelativeWidthX, Vector2 positionRelative, GuiButton.ButtonDelegate clickedEvent)
	{
		GameObject buttonGameObject = new GameObject("Button: " + label);
		buttonGameObject.transform.parent = this.transform;

		GuiButton button = buttonGameObject.AddComponent<GuiButton>();
		button.InitializeText(label, positionRelativeWidthX, positionRelative, UnityHelper.AnchorUpperCenter, fontSizeEntries, clickedEvent);

		if (list != null)
		{
			list.Add(button);
		}

		return button;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			mainMenuManager.SwitchToMainMenu();
		}


		// Process scrolling
		if (scrolling)
		{
			// On the final frame scrolling is switched off, but the code below still applies the
			// end position once.
			if (scrollingCountdown.Update())
			{
				scrolling = false;
			}

			float ratio = Ease.ChangeFloat(scrollingEase, scrollingCountdown.Percent, 0, 1, 1);
			currentOffsetY = Mathf.Lerp(startPositionY, targetPositionY, ratio);

			UpdateLevelEntriesPositions();
		}


		var currentScoreCache = GetScoreCache(scoreTargetIndex);

		if (!currentScoreCache.Loading)
		{
			// Parsed as Error || (Loaded && stale); an errored cache is requested again as soon as
			// it is found not loading.
			if (currentScoreCache.Error || (currentScoreCache.Loaded) && (Time.time - currentScoreCache.ScoreLoadedTime >= reloadTime))
			{
				currentScoreCache.Load();
			}
		}

		// Recomputed every frame so the placement follows newly loaded scores and name edits.
		UpdatePlayerPlacement();
	}

	void UpdateLevelEntriesPositions()
	{
		for (int sectorIndex = 0; sectorIndex < levelEntryButtonsBySector.Count; sectorIndex++)
		{
			var sectorEntries = levelEntryButtonsBySector[sectorIndex];
			for (int entryIndex = 0; entryIndex < sectorEntries.Count; entryIndex++)
			{
				var entry = sectorEntries[entryIndex];
				entry.PositionRelative = GetLevelEntryRelativePosition(sectorIndex, entryIndex);
			}
		}

		SetStarTransformPosition();
	}

	/// <summary>
	/// Converts the scroll offset from UI units to world units by taking the world distance between
	/// two screen points that far apart.
	/// </summary>
	void SetStarTransformPosition()
	{
		var mainCamera = Camera.main;
		float worldOffset = mainCamera.ScreenToWorldPoint(new Vector3(0, currentOffsetY * screenManager.UIScaling)).y - mainCamera.ScreenToWorldPoint(Vector3.zero).y;

		starsTransform.position = new Vector3(0, worldOffset);
	}


	/// <summary>
	/// Starts from the current offset, which may be mid-scroll, so changing sector during a scroll
	/// continues smoothly toward the new target.
	/// </summary>
	void SwitchSector(int sectorIndex)
	{
		// Ignore if current sector
		if (currentSectorIndex == sectorIndex)
		{
			return;
		}

		currentSectorIndex = sectorIndex;
		scrolling = true;
		scrollingCountdown.Reset();
		startPositionY = currentOffsetY;
		targetPositionY = sectorIndex;

		for (int index = 0; index < sectorButtons.Count; index++)
		{
			sectorButtons[index].Marked = currentSectorIndex == index;
		}

		// Stored so OnEnable can reopen the menu on this sector.
		persistentPlayerData.SelectedSector = sectorIndex;

		ShowSectorScore();
	}

	/// <summary>
	/// Receives the global level index counted across all sectors.
	/// </summary>
	void JumpToLevel(int levelIndex)
	{
		gameSettings.InitializeNormalLevel(levelFile.name, levelFile.text, levelIndex);
		mainMenuManager.SwitchToGame();
	}

	void OnBack(GuiButton button)
	{
		Back();
	}

	void Back()
	{
		mainMenuManager.SwitchToMainMenu();
	}

	/// <summary>
	/// Levels without a score id leave the current score target unchanged.
	/// </summary>
	void OnLevelButtonHoverStarted(GuiButton button)
	{
		var level = enemySpawner.Levels[levelEntryButtons.IndexOf(button)];
		if (level.ScoreId == null)
		{
			return;
		}

		scoreTargetType = ScoreCacheType.Level;
		scoreTargetIndex = level.ScoreId.Value;
		scoreSubtitle = level.Title;

		UpdatePlayerPlacement();
	}

	void OnLevelButtonHoverEnded(GuiButton button)
	{
		ShowSectorScore();
	}

	/// <summary>
	/// Switches the panel back to the current sector's scores; a sector without a score id keeps
	/// whatever target was shown before.
	/// </summary>
	void ShowSectorScore()
	{
		var sector = enemySpawner.Sectors[currentSectorIndex];
		if (sector.ScoreId == null)
		{
			return;
		}

		scoreTargetType = ScoreCacheType.Sector;
		scoreTargetIndex = sector.ScoreId.Value;
		// Guards the first call from OnEnable, when no titles are built yet.
		if (sectorTitles.Count > currentSectorIndex)
		{
			scoreSubtitle = sectorTitles[currentSectorIndex];
		}

		UpdatePlayerPlacement();
	}

	/// <summary>
	/// Constructing a ScoreCache starts its load, so asking for an unseen id immediately requests
	/// its scores.
	/// </summary>
	ScoreCache GetScoreCache(int index)
	{
		if (!scoreCacheCollection.ContainsKey(index))
		{
			var newCache = new ScoreCache(index);
			scoreCacheCollection[index] = newCache;
			return newCache;
		}

		return scoreCacheCollection[index];
	}

	void UpdatePlayerPlacement() 
	{
		var scoreCache = GetScoreCache(scoreTargetIndex);
		if (scoreCache.Loaded && (persistentPlayerData.PlayerNameTrimmed.Length > 0))
		{
			scorePlayerPlacement = GetPlayerPlacement(persistentPlayerData.PlayerNameTrimmed, scoreCache.ScoreEntries);
		}
	}

	/// <summary>
	/// Returns the placing of the first entry whose username matches exactly, or null when no entry
	/// matches.
	/// </summary>
	int? GetPlayerPlacement(string playerName, List<LeaderboardManager.ScoreEntry> scoreEntries)
	{
		var scoreEntry = scoreEntries.FirstOrDefault((entry) => entry.Username == playerName);
		if (scoreEntry != null)
		{
			return scoreEntry.Placing;
		}

		return null;
	}


	/// <summary>
	/// Resolves the singletons it needs itself rather than relying on Awake; outside booth mode, a
	/// player with NormalModeMaxLevel -1 is sent straight into level 0 and true is returned.
	/// </summary>
	public bool ImmediateStart()
	{
		mainMenuManager = SingletonMonoBehaviour<MainMenuManager>.Instance;
		gameSettings = PersistentSingletonMonoBehaviour<GameSettings>.Instance;
		persistentPlayerData = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance;

		bool immediateStart = PersistentSingletonMonoBehaviour<Settings>.Instance.BoothMode;

		if (!immediateStart)
		{
			if (persistentPlayerData.NormalModeMaxLevel == -1)
			{
				JumpToLevel(0);
				return true;
			}
		}

		return false;
	}

	void ClearStars()
	{
		// The pool may be absent, in which case the references are only dropped.
		if (scoreStarPool != null)
		{
			foreach (var star in stars)
			{
				scoreStarPool.ReleaseStar(star);
			}
		}
		stars.Clear();
	}

	private enum ScoreCacheType
	{
		Sector,
		Level
	}


	/// <summary>
	/// One leaderboard request per score id. Loaded depends only on ScoreEntries, so after a later
	/// failed reload the old entries stay visible while Error is also set.
	/// </summary>
	private class ScoreCache
	{
		public List<LeaderboardManager.ScoreEntry> ScoreEntries { get; private set; }
		public bool Loading { get; private set; }
		public bool Error { get; private set; }
		public bool Loaded { get { return ScoreEntries != null; } }
		public float ScoreLoadedTime { get; private set; }

		int index;

		public ScoreCache(int index)
		{
			this.index = index;
			Load();
		}

		public void Load()
		{
			// A second Load while a request is pending is ignored.
			if (Loading)
			{
				return;
			}
		
			Loading = true;
			// The scores callback stores the entries, and the status callback clears Loading and
			// records success.
			SingletonMonoBehaviour<LeaderboardManager>.Instance.GetScores(index, OnScoresReceived, OnSucessStatusUpdate);
		}

		void OnScoresReceived(int index, List<LeaderboardManager.ScoreEntry> scores)
		{
			ScoreEntries = scores;
			ScoreLoadedTime = Time.time;
		}

		void OnSucessStatusUpdate(bool success, int scoreId)
		{
			// Ends the request; a failure sets Error, which makes Update request again.
			Loading = false;
			Error = !success;
		}
	}
}
