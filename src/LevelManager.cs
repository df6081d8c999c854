using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the level loop of the Game scene: loads levels, scores caught entities, ends levels,
/// handles deaths and the tournament play time, and keeps the score entries for the sector-over
/// screen.
/// </summary>
public class LevelManager : SingletonMonoBehaviour<LevelManager> {

	public enum SavedScoreEntryStatus {
		Unsubmitted,
		Submitting,
		Submitted,
		Error,
		Ignore
	}

	[SerializeField]
	private float levelBeginningTime = 3.0f;
	[SerializeField]
	private float levelEndTime = 3.0f;
	[SerializeField]
	private float gameOverDelay = 2.0f;
	[SerializeField]
	private float scoreBonusPerExtraEnemy = 0.15f;
	[SerializeField]
	private float homogeneousGroupMultiplier = 2.0f;
	[SerializeField]
	private int scoreMalusPerDeath = 100;
	/// <summary>
	/// Components start disabled; the one whose Type matches the level's special type is enabled.
	/// </summary>
	[SerializeField]
	private SpecialLevel[] specialLevels = new SpecialLevel[0];

	private GameManager gameManager;
	private EntityManager entityManager;
	private EnemyManager enemyManager;
	private GuiManager guiManager;
	private IngameMenuManager ingameMenuManager;
	private GameSettings gameSettings;
	private PersistentPlayerData persistentPlayerData;
	private Countdown playTimeCountdown;
	private bool levelRunning;
	private bool gameOver;
	private bool _paused;

	public event Action<int> EventBeforeLoadLevel;
	public event Action<int> EventLoadLevel;
	public event Action<int> EventLevelLoaded;
	public event Action<int, int> EventLevelFinished;
	public event Action<GameOverReason> EventGameOver;
	public event Action<Player> EventPlayerDied;
	public event Action<Player, int, int, List<ICatchableEntity>> EventPlayerCaughtEnemies;

	public int LevelCount { get; set; }
	public LevelData CurrentLevelData { get; private set; }
	public bool LevelIsBeginning { get; private set; }
	public bool TimeIsUp { get; private set; }
	public bool FinishedSector { get; private set; }
	public bool FinishedGame { get; private set; }
	public bool FinishedDemo { get; private set; }
	public SavedScoreEntry NewScoreEntrySector { get; private set; }
	public List<SavedScoreEntry> NewScoreEntriesLevel { get; private set; }

	public int EffectiveScoreMalusPerDeath {
		get { return gameSettings.PlayerLifeMode == GameSettings.LifeMode.UnlimitedLivesWithMalus ? scoreMalusPerDeath : 0; }
	}

	public bool Paused {
		get { return _paused; }
		set {
			_paused = value;
			foreach (Player player in entityManager.Players) {
				player.Paused = value;
			}
			Time.timeScale = value ? 0 : 1;
		}
	}

	void Awake()
	{
		gameManager = SingletonMonoBehaviour<GameManager>.Instance;
		entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
		guiManager = SingletonMonoBehaviour<GuiManager>.Instance;
		ingameMenuManager = SingletonMonoBehaviour<IngameMenuManager>.Instance;
		gameSettings = PersistentSingletonMonoBehaviour<GameSettings>.Instance;
		persistentPlayerData = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance;
		NewScoreEntriesLevel = new List<SavedScoreEntry>();
		// Counts as beginning until the first level's intro is over, so nothing moves before it.
		LevelIsBeginning = true;
	}

	void Start()
	{
		foreach (Player player in entityManager.Players) {
			player.Net.EventEntitiesCaught += OnEntitiesCaught;
			player.EventDied += OnPlayerDied;
		}
		guiManager.ScoreBonusPerExtraEnemy = scoreBonusPerExtraEnemy;
		guiManager.ShowExtraLifes = gameSettings.PlayerLifeMode == GameSettings.LifeMode.LimitedLives;
		guiManager.PlayTimeLeft = gameSettings.PlayTime;
		if (gameSettings.PlayTime.HasValue) {
			playTimeCountdown = new Countdown(gameSettings.PlayTime.Value);
		}
		SetLevelIsBeginning(true);
		StartCoroutine(LoadFirstLevel());
	}

	// The Game scene ends: a pause set here is lifted.
	void OnDestroy()
	{
		if (_paused) {
			Time.timeScale = 1;
		}
	}

	private IEnumerator LoadFirstLevel()
	{
		// One frame later, so every manager (e.g. CollisionManager) has run its Start.
		yield return null;
		LoadLevel(gameSettings.TargetLevelIndex, false);
	}

	void Update()
	{
		// Special levels end themselves through TransferScoreAndSwitchLevel.
		if (levelRunning && CurrentLevelData.SpecialType == null && entityManager.CatchableEntitiesCount == 0) {
			TransferScoreAndSwitchLevel(true);
		}
		if (playTimeCountdown != null && !TimeIsUp && gameManager.GameRunning) {
			if (playTimeCountdown.Update()) {
				OnTimeIsUp();
			} else {
				guiManager.PlayTimeLeft = playTimeCountdown.TimeLeft;
			}
		}
	}

	/// <summary>
	/// Called by the spawner from EventLoadLevel, before it spawns the level's enemies.
	/// </summary>
	public void BeginLevel(LevelData levelData)
	{
		CurrentLevelData = levelData;
	}

	private void LoadLevel(int levelIndex, bool restart)
	{
		levelRunning = false;
		foreach (SpecialLevel specialLevel in specialLevels) {
			specialLevel.enabled = false;
		}
		enemyManager.DestroyAllEnemies();
		// Only enemies seen in a level that gets finished are unlocked.
		persistentPlayerData.ClearSeenEnemies();
		if (restart || gameSettings.RegenerateHealthOnLevelStart) {
			// The bar animates from the value shown before the health is restored.
			guiManager.StartHealthBarInterpolation();
			foreach (Player player in entityManager.Players) {
				if (restart) {
					player.Renew();
				} else {
					player.HealthPercent = 1;
				}
			}
		}

		if (EventBeforeLoadLevel != null) {
			EventBeforeLoadLevel(levelIndex);
		}
		if (EventLoadLevel != null) {
			EventLoadLevel(levelIndex);
		}
		if (EventLevelLoaded != null) {
			EventLevelLoaded(levelIndex);
		}
		foreach (SpecialLevel specialLevel in specialLevels) {
			specialLevel.enabled = specialLevel.Type == CurrentLevelData.SpecialType;
		}
		StartCoroutine(PlayLevelIntro());
	}

	private IEnumerator PlayLevelIntro()
	{
		SetLevelIsBeginning(true);
		guiManager.ShowLevelTitle(CurrentLevelData.Title, levelBeginningTime, true);
		// A special level brings its own help.
		guiManager.LevelStarting(CurrentLevelData.LevelIndex, CurrentLevelData.SpecialType == null);
		yield return new WaitForSeconds(levelBeginningTime);
		SetLevelIsBeginning(false);
		levelRunning = true;
	}

	private void SetLevelIsBeginning(bool value)
	{
		LevelIsBeginning = value;
		foreach (Player player in entityManager.Players) {
			player.LevelIsBeginningFreeze = value;
		}
	}

	private void OnEntitiesCaught(Player player, List<ICatchableEntity> caughtEntities)
	{
		if (!levelRunning) {
			return;
		}
		int comboBefore = player.CurrentCombo;
		// A group (e.g. a snake's parts) counts once; entities worth nothing do not count.
		int scoringUniqueEntitiesCount = caughtEntities.Where(entity => entity.Points > 0).Select(entity => entity.GroupId).Distinct().Count();
		bool homogeneousGroup = caughtEntities.Count > 1 && caughtEntities.All(entity => entity.GroupId == caughtEntities[0].GroupId);
		Color? color = homogeneousGroup ? caughtEntities[0].MainColor : (Color?) null;

		int points = 0;
		foreach (ICatchableEntity entity in caughtEntities) {
			// Read before Caught, which removes the entity.
			Vector2 position = entity.transform.position;
			int entityPoints = entity.Caught();
			guiManager.ShowEntityPoints(position, entityPoints);
			points += entityPoints;
		}

		if (scoringUniqueEntitiesCount > 0) {
			player.ProlongCombo(scoringUniqueEntitiesCount);
		}
		// The first enemy of a combo earns no bonus, as in the HUD's combo display.
		float bonusMultiplier = Mathf.Max(0, player.CurrentCombo - 1) * scoreBonusPerExtraEnemy;
		float groupMultiplier = homogeneousGroup ? homogeneousGroupMultiplier : 1;
		int total = Mathf.RoundToInt(points * (1 + bonusMultiplier) * groupMultiplier);
		guiManager.ShowTotalPoints(total, bonusMultiplier, groupMultiplier, comboBefore > 0, color);
		player.GainPoints(total);

		if (EventPlayerCaughtEnemies != null) {
			EventPlayerCaughtEnemies(player, scoringUniqueEntitiesCount, comboBefore, caughtEntities);
		}
	}

	/// <summary>
	/// Ends the running level: shows the result, records the level as done (stars, score entry,
	/// saved progress and EventLevelFinished), moves the level score into the total, then loads the
	/// next level or ends the game. Every caller passes levelCleared true.
	/// </summary>
	public void TransferScoreAndSwitchLevel(bool levelCleared)
	{
		if (!levelRunning) {
			return;
		}
		levelRunning = false;
		StartCoroutine(FinishLevel());
	}

	private IEnumerator FinishLevel()
	{
		LevelData levelData = CurrentLevelData;
		Player[] players = entityManager.Players;
		int score = players[0].ScoreLevel;
		foreach (Player player in players) {
			player.LevelIsEnding = true;
			player.ClearComboWithoutMessage();
		}
		guiManager.LevelIsEnding = true;
		guiManager.LevelOver();

		int? stars = null;
		int? previousStars = null;
		if (levelData.BestRatingScore.HasValue && levelData.BestRatingScore.Value > 0) {
			int starsPerLevel = SingletonMonoBehaviour<Constants>.Instance.StarsPerLevel;
			// bestRatingScore earns every star; e.g. 5 stars for 5000 means one star per 1000.
			stars = Math.Max(0, Math.Min(starsPerLevel, score * starsPerLevel / levelData.BestRatingScore.Value));
			if (levelData.ScoreId.HasValue) {
				previousStars = persistentPlayerData.UpdateStarCount(levelData.ScoreId.Value, stars.Value);
			}
		}
		guiManager.ShowLevelDone(previousStars, stars);
		SavedScoreEntry entry = new SavedScoreEntry(LeaderboardManager.ScoreType.Level, levelData.ScoreId, score, levelData, stars, previousStars);
		NewScoreEntriesLevel.Add(entry);
		if (entry.ShouldLoadPlacing) {
			entry.LoadPlacing();
		}

		// The HUD moves the level score into the total over the whole end phase.
		Countdown countdown = new Countdown(levelEndTime);
		bool placingShown = false;
		while (!countdown.Update()) {
			guiManager.ScoreLevelToTotalTransfer = countdown.Percent;
			if (!placingShown && entry.PlacingTotal.HasValue) {
				placingShown = true;
				guiManager.ShowLevelPlacement(entry.PlacingTotal.Value);
			}
			yield return null;
		}
		foreach (Player player in players) {
			player.TransferScoreLevelToTotal();
			player.LevelIsEnding = false;
		}
		guiManager.ScoreLevelToTotalTransfer = 0;
		guiManager.LevelIsEnding = false;

		if (gameSettings.IsNormalMode) {
			persistentPlayerData.FinishedNormalLevel(levelData.LevelIndex);
		}
		persistentPlayerData.ApproveSeenEnemies();
		if (EventLevelFinished != null) {
			EventLevelFinished(levelData.LevelIndex, score);
		}

		bool lastLevel = levelData.LevelIndex >= LevelCount - 1;
		FinishedSector = levelData.LastLevelInSector || lastLevel;
		FinishedDemo = levelData.LastLevelInDemo && PersistentSingletonMonoBehaviour<BuildInfo>.Instance.LimitedPublicBuild;
		FinishedGame = lastLevel || FinishedDemo ||
			(gameSettings.IsShowcaseMode && gameSettings.EndLevelIndex.HasValue && levelData.LevelIndex >= gameSettings.EndLevelIndex.Value);

		if (FinishedGame || (gameSettings.IsNormalMode && FinishedSector)) {
			if (gameSettings.IsNormalMode) {
				RefreshNewScoreEntrySector(FinishedSector);
				if (FinishedSector && levelData.SectorScoreId.HasValue) {
					PersistentSingletonMonoBehaviour<Kongregate>.Instance.SubmitSectorFinishedScore(levelData.SectorScoreId.Value, players[0].ScoreTotal);
				}
			}
			gameManager.GameOver(GameOverReason.Finished);
		} else {
			LoadLevel(levelData.LevelIndex + 1, false);
		}
	}

	/// <summary>
	/// Builds the sector entry from the total score. Only a sector finished in a run that began at
	/// its first level is submittable; otherwise the entry is ignored.
	/// </summary>
	public void RefreshNewScoreEntrySector(bool sectorFinished)
	{
		bool wholeSector = sectorFinished && gameSettings.TargetLevelIndex == CurrentLevelData.SectorStartLevelIndex;
		NewScoreEntrySector = new SavedScoreEntry(LeaderboardManager.ScoreType.Sector, wholeSector ? CurrentLevelData.SectorScoreId : null, entityManager.Players[0].ScoreTotal, null, null, null);
	}

	/// <summary>
	/// Reloads the Game scene at the first level of the next sector, since the game over has ended
	/// this scene's run.
	/// </summary>
	public void StartNextSector()
	{
		ingameMenuManager.SwitchToGameLevels(CurrentLevelData.LevelIndex + 1);
	}

	private void OnPlayerDied(Player player)
	{
		if (gameOver || TimeIsUp) {
			return;
		}
		if (EventPlayerDied != null) {
			EventPlayerDied(player);
		}
		levelRunning = false;
		StopAllCoroutines();
		if (EffectiveScoreMalusPerDeath > 0) {
			player.AddDeathMalus(EffectiveScoreMalusPerDeath);
		}
		if (gameSettings.PlayerLifeMode == GameSettings.LifeMode.LimitedLives) {
			if (player.LifesLeft <= 0) {
				StartCoroutine(EndGameAfter(gameOverDelay, GameOverReason.Death));
				return;
			}
			player.LifesLeft--;
		}
		StartCoroutine(RestartLevel());
	}

	private IEnumerator RestartLevel()
	{
		// Leaves the physics step that reported the death before the enemies are destroyed.
		yield return null;
		LoadLevel(CurrentLevelData.LevelIndex, true);
	}

	private void OnTimeIsUp()
	{
		levelRunning = false;
		StopAllCoroutines();
		TimeIsUp = true;
		foreach (Player player in entityManager.Players) {
			player.TimeIsUp = true;
		}
		// Exactly 0 shows the "time is up" title until the game over.
		guiManager.PlayTimeLeft = 0;
		StartCoroutine(EndGameAfter(gameOverDelay, GameOverReason.TimeIsUp));
	}

	private IEnumerator EndGameAfter(float delay, GameOverReason reason)
	{
		yield return new WaitForSeconds(delay);
		gameManager.GameOver(reason);
	}

	/// <summary>
	/// Called by GameManager.GameOver.
	/// </summary>
	public void GameOver(GameOverReason reason)
	{
		gameOver = true;
		levelRunning = false;
		StopAllCoroutines();
		foreach (SpecialLevel specialLevel in specialLevels) {
			specialLevel.enabled = false;
		}
		guiManager.HideIntroductionHelp();
		if (EventGameOver != null) {
			EventGameOver(reason);
		}
	}

	public class LevelData {

		public LevelData(int levelIndex, string title)
			: this(levelIndex, null, title, null, null, 0, null, string.Empty, 0, false, false)
		{
		}

		public LevelData(int levelIndex, int? scoreId, string title, int? bestRatingScore, SpecialLevel.SpecialLevelType? specialType, int sectorIndex, int? sectorScoreId, string sectorTitle, int sectorStartLevelIndex, bool lastLevelInSector, bool lastLevelInDemo)
		{
			LevelIndex = levelIndex;
			ScoreId = scoreId;
			Title = title;
			BestRatingScore = bestRatingScore;
			SpecialType = specialType;
			SectorIndex = sectorIndex;
			SectorScoreId = sectorScoreId;
			SectorTitle = sectorTitle;
			SectorStartLevelIndex = sectorStartLevelIndex;
			LastLevelInSector = lastLevelInSector;
			LastLevelInDemo = lastLevelInDemo;
		}

		public int LevelIndex { get; private set; }
		public int? ScoreId { get; private set; }
		public string Title { get; private set; }
		public int? BestRatingScore { get; private set; }
		public SpecialLevel.SpecialLevelType? SpecialType { get; private set; }
		public int SectorIndex { get; private set; }
		public int? SectorScoreId { get; private set; }
		public string SectorTitle { get; private set; }
		public int SectorStartLevelIndex { get; private set; }
		public bool LastLevelInSector { get; private set; }
		public bool LastLevelInDemo { get; private set; }
	}

	/// <summary>
	/// A score of this run for one leaderboard (a level's or a sector's). Without a score id or
	/// with the internet off it is ignored: never submitted, no placing.
	/// </summary>
	public class SavedScoreEntry {

		private LeaderboardManager.ScoreType type;
		private int? scoreId;
		private bool loadingPlacing;

		public SavedScoreEntry(LeaderboardManager.ScoreType type, int? scoreId, int score, LevelData levelData, int? stars, int? previousStars)
		{
			this.type = type;
			this.scoreId = scoreId;
			Score = score;
			LevelData = levelData;
			Stars = stars;
			PreviousStars = previousStars;
			bool online = PersistentSingletonMonoBehaviour<Settings>.Instance.InternetActiveMode;
			Status = scoreId.HasValue && online ? SavedScoreEntryStatus.Unsubmitted : SavedScoreEntryStatus.Ignore;
		}

		public SavedScoreEntryStatus Status { get; private set; }
		public int Score { get; private set; }
		public LevelData LevelData { get; private set; }
		public int? Stars { get; private set; }
		public int? PreviousStars { get; private set; }
		/// <summary>
		/// The placing this score takes on the leaderboard, once loaded.
		/// </summary>
		public int? PlacingTotal { get; private set; }

		public bool StatusOkay {
			get { return Status == SavedScoreEntryStatus.Submitted || Status == SavedScoreEntryStatus.Ignore; }
		}

		public bool IsSubmitting {
			get { return Status == SavedScoreEntryStatus.Submitting; }
		}

		public bool ShouldLoadPlacing {
			get { return Status != SavedScoreEntryStatus.Ignore && !PlacingTotal.HasValue && !loadingPlacing; }
		}

		public void LoadPlacing()
		{
			LeaderboardManager leaderboardManager = SingletonMonoBehaviour<LeaderboardManager>.Instance;
			loadingPlacing = true;
			leaderboardManager.GetScores(scoreId.Value,
				(id, scores) => { PlacingTotal = leaderboardManager.CalculateNewPlacing(Score, scores); },
				(success, id) => { loadingPlacing = false; });
		}

		/// <summary>
		/// Submits an unsubmitted or failed entry; any other is left as it is.
		/// </summary>
		public void Submit(string username)
		{
			if (Status != SavedScoreEntryStatus.Unsubmitted && Status != SavedScoreEntryStatus.Error) {
				return;
			}
			Status = SavedScoreEntryStatus.Submitting;
			SingletonMonoBehaviour<LeaderboardManager>.Instance.SubmitScore(type, scoreId.Value, username, Score,
				(success, id) => { Status = success ? SavedScoreEntryStatus.Submitted : SavedScoreEntryStatus.Error; });
		}
	}
}
