/*
 * Holds the play configuration that survives scene loads: the mode, campaign name, level text,
 * start and end level indices, extra lives, play time, and the life and help options. Each
 * Initialize method overwrites the whole set for its mode, while ReinitializeNormalLevel changes
 * only the level index and the help flag. Assigning TargetLevelData normalizes line endings and
 * raises EventTargetLevelDataChanged only when the text really differs. The mode, life and health
 * settings otherwise come from serialized fields, and no setter here changes the life mode.
 */
using System;
using UnityEngine;

public class GameSettings : PersistentSingletonMonoBehaviour<GameSettings> {
	
	public event Action<string> EventTargetLevelDataChanged;
	
	[SerializeField]
	Mode currentMode;
	
	[SerializeField]
	TextAsset defaultLevelFile;
	
	[SerializeField]
	int targetLevelIndex;
	
	public enum LifeMode {
		UnlimitedLives,
		LimitedLives,
		DontTakeDamage,
		UnlimitedLivesWithMalus
	};
	
	[SerializeField]
	LifeMode playerLifeMode;
	[SerializeField]
	int playerExtraLifes = 2;
	[SerializeField]
	int playerExtraLifesDefault = 2;
	
	[SerializeField]
	bool regenerateHealthOnLevelStart = true;
	
	[SerializeField]
	bool showIntroductionHelp;
	
	public string CampaignName { get; private set; }
	public string MenuAfterGame { get; set; }
	/// <summary>
	/// Null means no end level. Only InitializeShowcaseLevel can set a value here; the other two
	/// Initialize methods clear it.
	/// </summary>
	public int? EndLevelIndex { get; private set; }
	/// <summary>The first level of the showcase last initialized, where its restart all begins.</summary>
	public int ShowcaseStartLevelIndex { get; private set; }
	/// <summary>
	/// Only tournament mode sets a play time; the normal and showcase initializers reset it to
	/// null.
	/// </summary>
	public float? PlayTime { get; set; }

	string targetLevelData;
	
	protected override void OnFirstLoad()
	{
		base.OnFirstLoad();
		// Until an Initialize call replaces it, TargetLevelData holds the default level file's
		// text.
		targetLevelData = defaultLevelFile.text;
	}
	
	public void InitializeNormalLevel(string campaignName, string levelData, int levelIndex)
	{
		CurrentMode = Mode.Normal;
		CampaignName = campaignName;
		TargetLevelData = levelData;
		TargetLevelIndex = levelIndex;
		EndLevelIndex = null;
		PlayerExtraLifes = playerExtraLifesDefault;
		PlayTime = null;
		
		// Introduction help shows only when a normal run starts at the first level.
		showIntroductionHelp = levelIndex == 0;
	}

	public void ReinitializeNormalLevel(int levelIndex)
	{
		TargetLevelIndex = levelIndex;
		// This can only switch help off. For example, starting at 0 sets it true, moving to 2
		// clears it, and going back to 0 leaves it false.
		showIntroductionHelp = showIntroductionHelp && levelIndex == 0;
	}

	public void InitializeShowcaseLevel(string campaignName, string levelData, int levelIndex, int? showcaseEndLevelIndex, bool showIntroductionHelp)
	{
		CurrentMode = Mode.Showcase;
		CampaignName = campaignName;
		TargetLevelData = levelData;
		TargetLevelIndex = levelIndex;
		EndLevelIndex = showcaseEndLevelIndex;
		ShowcaseStartLevelIndex = levelIndex;
		PlayerExtraLifes = playerExtraLifesDefault;
		PlayTime = null;
		this.showIntroductionHelp = showIntroductionHelp;
	}
	
	public void InitializeTournament(string campaignName, string levelData, float playTime)
	{
		CurrentMode = Mode.Tournament;
		CampaignName = campaignName;
		TargetLevelData = levelData;
		TargetLevelIndex = 0;
		EndLevelIndex = null;
		// Tournament rounds always start at level 0 with no extra lives and the given play time
		// limit.
		PlayerExtraLifes = 0;
		PlayTime = playTime;
		showIntroductionHelp = false;
	}

	public string TargetLevelData
	{
		get {
			return targetLevelData;
		}
		set {
			// Line endings are normalized before the comparison, so text that differs only in
			// "\r\n" versus "\n" raises no event. A null value throws here.
			value = value.Replace("\r\n", "\n");
			if (TargetLevelData == value) {
				return;
			}
			targetLevelData = value;
            if (EventTargetLevelDataChanged != null) {
            	EventTargetLevelDataChanged(targetLevelData);
            }
		}
	}
	
    public int TargetLevelIndex {
        get {
			return targetLevelIndex;
        }
        private set {
			targetLevelIndex = value;
        }
	}
	
    public int PlayerExtraLifes {
        get {
			return playerExtraLifes;
        }
        private set {
			playerExtraLifes = value;
        }
	}
	
	public bool IsNormalMode { get { return CurrentMode == Mode.Normal; } }
	public bool IsShowcaseMode { get { return CurrentMode == Mode.Showcase; } }
	public bool IsTournamentMode { get { return CurrentMode == Mode.Tournament; } }
	/// <summary>
	/// Only DontTakeDamage turns damage off; the other three life modes all allow it.
	/// </summary>
	public bool PlayerCanTakeDamage { get { return playerLifeMode != LifeMode.DontTakeDamage; } }
	public LifeMode PlayerLifeMode { get { return playerLifeMode; } }
	public bool RegenerateHealthOnLevelStart { get { return regenerateHealthOnLevelStart; } private set { regenerateHealthOnLevelStart = value; } }
	public bool ShowIntroductionHelp { get { return showIntroductionHelp; } }
	
	public enum Mode {
		Normal,
		Showcase,
		Tournament
	};
	public Mode CurrentMode { get { return currentMode; } private set { currentMode = value; } }
}
