/*
 * Parses the level plan held as XML text in the game settings into an ordered list of levels
 * grouped into sectors. Each level carries the enemies it spawns, and the plan is rebuilt whenever
 * that text changes. LoadLevels clears all state and walks the root's children through
 * TraverseLevelList, which passes each level element to AddLevel, which passes each enemy element
 * to AddEnemy. A playlist name is carried forward in document order through a ref string. After
 * parsing, it logs enemy ids it could not resolve and creators the plan never used, and it checks
 * score ids and best rating scores for consistency. When the level manager signals a level index,
 * OnLoadLevel reports that level's and sector's data, switches music and spawns every enemy entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml;

public class EnemySpawnerPlannedXML : MonoBehaviour
{
	public List<Level> Levels
	{
		get;
		private set;
	}

	public List<Sector> Sectors
	{
		get;
		private set;
	}

	private LevelManager levelManager;
	private EnemyManager enemyManager;
	private MusicPlayer musicPlayer;
	private GameSettings gameSettings;

	/// <summary>
	/// Ids referenced in the XML that have no matching enemy creator; each is recorded once.
	/// </summary>
	private List<string> debugNotFoundEnemies;
	/// <summary>
	/// Starts with every creator name and loses a name once an enemy element resolves to it, so
	/// what remains was never used.
	/// </summary>
	private List<string> debugUnusedEnemies;

	private void Awake()
	{
		// The level manager is optional here. Without it no load event is subscribed and
		// LevelCount is not published, but levels are still parsed.
		this.levelManager = LevelManager.InstanceOptional;
		if (this.levelManager != null)
		{
			this.levelManager.EventLoadLevel += OnLoadLevel;
		}

		this.enemyManager = EnemyManager.Instance;
		this.musicPlayer = MusicPlayer.Instance;
		this.gameSettings = GameSettings.Instance;

		this.gameSettings.EventTargetLevelDataChanged += OnTargetLevelDataChanged;

		LoadLevels();
	}

	private void OnDestroy()
	{
		this.gameSettings.EventTargetLevelDataChanged -= OnTargetLevelDataChanged;
	}

	/// <summary>
	/// The passed text is ignored; LoadLevels rereads TargetLevelData from the settings.
	/// </summary>
	private void OnTargetLevelDataChanged(string levelData)
	{
		LoadLevels();
	}

	private void LoadLevels()
	{
		// Fresh lists on every load make a reload replace the previous plan rather than append to
		// it.
		Levels = new List<Level>();
		Sectors = new List<Sector>();
		this.debugNotFoundEnemies = new List<string>();
		this.debugUnusedEnemies = enemyManager.AllEnemyCreators.Select(enemy => enemy.name).ToList();

		XmlDocument xmlDocument = new XmlDocument();
		// A null resolver stops the parser from fetching external DTDs or entities.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(this.gameSettings.TargetLevelData);
		// Only the root element is read; a leading XML declaration or comment is passed over.
		XmlNode xmlDocumentNode = xmlDocument.DocumentElement;

		XmlNodeList levelNodeList = xmlDocumentNode.ChildNodes;
		// The keyBase prefix is prepended to every non-empty titleKey on sectors and levels, e.g.
		// keyBase "lv_" with titleKey "intro" gives "lv_intro".
		string localizationKeyBase = GeneralHelper.GetAttributeString(xmlDocumentNode, "keyBase", string.Empty);

		// Starts empty, so levels before the first playlist attribute get an empty playlist, which
		// OnLoadLevel treats as "keep the current music".
		string previousPlaylist = string.Empty;
		TraverseLevelList(localizationKeyBase, levelNodeList, ref previousPlaylist);

		if (debugNotFoundEnemies.Count > 0)
		{
			Debug.LogWarning("[" + this.name + "] Enemies not found: " + GeneralHelper.ToOneLineString(debugNotFoundEnemies, ", ", "\""));
		}

		if (debugUnusedEnemies.Count > 0)
		{
			Debug.Log("[" + this.name + "] Unused enemies: " + GeneralHelper.ToOneLineString(debugUnusedEnemies, ", ", "\""));
		}

		// Special levels are exempt from the score id and rating checks below.
		List<Level> nonSpecialLevelList = this.Levels.Where(level => !level.IsSpecial).ToList();

		// All-or-none rule: once any non-special level has a score id, every non-special level and
		// every sector must have one, and ids must be unique among levels and among sectors. The
		// untitled sector made for loose levels has no id and is reported here.
		if (nonSpecialLevelList.Any(level => level.ScoreId != null))
		{
			List<string> levelWithoutScoreIdList = nonSpecialLevelList.Where(level => level.ScoreId == null).Select(level => level.Title).ToList();
			if (levelWithoutScoreIdList.Count > 0)
			{
				Debug.LogError("[" + this.name + "] Levels without scoring id: " + GeneralHelper.ToOneLineString(levelWithoutScoreIdList, ", ", "\""));
			}

			// For example, levels with ids 1, 2, 2 form a group for 2 with two members, so "2" is
			// reported.
			List<int?> duplicateLevelScoreIdList = nonSpecialLevelList
				.Where(level => level.ScoreId != null)
				.GroupBy(level => level.ScoreId)
				.Where(levelsByScoreIdGroup => levelsByScoreIdGroup.Count() > 1)
				.Select(levelsByScoreIdGroup => levelsByScoreIdGroup.Key)
				.ToList();
			if (duplicateLevelScoreIdList.Count > 0)
			{
				Debug.LogError("[" + this.name + "] Duplicate level scoring ids: " + GeneralHelper.ToOneLineString(duplicateLevelScoreIdList, ", ", "\""));
			}

			List<string> sectorWithoutScoreIdList = this.Sectors.Where(sector => sector.ScoreId == null).Select(sector => sector.Title).ToList();
			if (sectorWithoutScoreIdList.Count > 0)
			{
				Debug.LogError("[" + this.name + "] Sectors without scoring id: " + GeneralHelper.ToOneLineString(sectorWithoutScoreIdList, ", ", "\""));
			}

			List<int?> duplicateSectorScoreIdList = this.Sectors
				.Where(sector => sector.ScoreId != null)
				.GroupBy(sector => sector.ScoreId)
				.Where(sectorsByScoreIdGroup => sectorsByScoreIdGroup.Count() > 1)
				.Select(sectorsByScoreIdGroup => sectorsByScoreIdGroup.Key)
				.ToList();
			if (duplicateSectorScoreIdList.Count > 0)
			{
				Debug.LogError("[" + this.name + "] Duplicate sector scoring ids: " + GeneralHelper.ToOneLineString(duplicateSectorScoreIdList, ", ", "\""));
			}
		}

		// The same all-or-none rule applies to best rating scores. A zero counts as missing
		// because AddLevel turns it into null.
		if (nonSpecialLevelList.Any(level => level.BestRatingScore != null))
		{
			List<string> levelWithoutBestRatingScoreList = nonSpecialLevelList.Where(level => level.BestRatingScore == null).Select(level => level.Title).ToList();
			if (levelWithoutBestRatingScoreList.Count > 0)
			{
				Debug.LogError("[" + this.name + "] Levels without best rating score: " + GeneralHelper.ToOneLineString(levelWithoutBestRatingScoreList, ", ", "\""));
			}
		}

		if (this.levelManager != null)
		{
			// Counts only the levels kept, since AddLevel drops non-special levels that end up
			// with no enemies.
			this.levelManager.LevelCount = this.Levels.Count;
		}
	}

	/// <summary>
	/// A sector element creates a titled sector holding its level children. Loose level elements
	/// all share one untitled sector, created at the first loose level, even when sector elements
	/// come between them. Other node names at this depth are ignored without error.
	/// </summary>
	private void TraverseLevelList(string localizationKeyBase, XmlNodeList levelNodeList, ref string previousPlaylist)
	{
		Sector sector = null;
		foreach (XmlNode levelNode in levelNodeList)
		{
			switch (levelNode.Name)
			{
				case "sector":
					string sectorTitleFixed = GeneralHelper.GetAttributeString(levelNode, "title", string.Empty);
					string sectorTitleKey = GeneralHelper.GetAttributeString(levelNode, "titleKey", string.Empty);
					if (sectorTitleKey.Length > 0)
					{
						sectorTitleKey = localizationKeyBase + sectorTitleKey;
					}
					int? sectorScoreId = GeneralHelper.GetAttributeIntNullable(levelNode, "scoreId", null);

					Sector currentSector = new Sector(sectorTitleFixed, sectorTitleKey, sectorScoreId);
					// Sectors are added even if every one of their levels is later dropped.
					this.Sectors.Add(currentSector);
					foreach (XmlNode sectorLevelNode in levelNode.ChildNodes)
					{
						switch (sectorLevelNode.Name)
						{
							case "level":
								AddLevel(currentSector, sectorLevelNode, localizationKeyBase, ref previousPlaylist);
								break;
						}
					}
					break;

				case "level":
					if (sector == null)
					{
						sector = new Sector(string.Empty, string.Empty, null);
						this.Sectors.Add(sector);
					}
					AddLevel(sector, levelNode, localizationKeyBase, ref previousPlaylist);
					break;
			}
		}
	}

	private void AddLevel(Sector sector, XmlNode levelNode, string localizationKeyBase, ref string previousPlaylist)
	{
		string levelTitleFixed = GeneralHelper.GetAttributeString(levelNode, "title", string.Empty);
		string levelTitleKey = GeneralHelper.GetAttributeString(levelNode, "titleKey", string.Empty);
		if (levelTitleKey.Length > 0)
		{
			levelTitleKey = localizationKeyBase + levelTitleKey;
		}
		string levelPlaylist = GeneralHelper.GetAttributeString(levelNode, "playlist", string.Empty);
		// An omitted playlist inherits the last one seen. For example, A="calm", B unset and
		// C="boss" give B "calm", and levels after C get "boss".
		if (levelPlaylist.Length == 0)
		{
			levelPlaylist = previousPlaylist;
		}
		int? levelScoreId = GeneralHelper.GetAttributeIntNullable(levelNode, "scoreId", null);
		int? levelBestRatingScore = GeneralHelper.GetAttributeIntNullable(levelNode, "bestRatingScore", null);
		// A best rating score of 0 is treated the same as no attribute.
		if (levelBestRatingScore == 0)
		{
			levelBestRatingScore = null;
		}
		bool levelLastLevelInDemo = GeneralHelper.GetAttributeBool(levelNode, "endOfDemo", false);
		string levelSpecialRaw = GeneralHelper.GetAttributeString(levelNode, "special", string.Empty);
		SpecialLevel.SpecialLevelType? levelSpecialType = null;
		if (levelSpecialRaw.Length > 0)
		{
			// Enum.Parse is case-sensitive here and throws for a name not in SpecialLevelType,
			// which aborts the whole load.
			levelSpecialType = (SpecialLevel.SpecialLevelType)(Enum.Parse(typeof(SpecialLevel.SpecialLevelType), levelSpecialRaw));
		}

		Level level = new Level(sector, levelTitleFixed, levelTitleKey, levelPlaylist, levelScoreId, levelBestRatingScore, levelLastLevelInDemo, levelSpecialType);
		// Updated before the empty-level check below, so even a dropped level still passes its
		// playlist on.
		previousPlaylist = levelPlaylist;

		// Only enemy elements and comments are accepted; any other child, text included, throws
		// and aborts the load.
		foreach (XmlNode levelChildNode in levelNode.ChildNodes)
		{
			switch (levelChildNode.Name)
			{
				case "enemy":
					AddEnemy(level, levelChildNode);
					break;

				case "#comment":
					break;

				default:
					throw new Exception("Unknown level child node: '" + levelChildNode.Name + "'");
			}
		}


		// A non-special level whose enemy ids all failed to resolve is discarded entirely. Special
		// levels are kept even when empty.
		if ((level.EnemyDataList.Count == 0) && (!level.IsSpecial))
		{
			return;
		}

		// The position in Levels is the index OnLoadLevel later receives.
		this.Levels.Add(level);
		sector.AddLevel(level);
	}

	private void AddEnemy(Level level, XmlNode enemyNode)
	{
		string enemyId = GeneralHelper.GetAttributeString(enemyNode, "id", string.Empty);
		// A missing count means a single enemy.
		int enemyCount = GeneralHelper.GetAttributeInt(enemyNode, "count", 1);

		EnemyCreator enemyCreator = this.enemyManager.GetEnemyCreatorByName(enemyId);

		// An unresolved id skips the whole entry, so its child elements are not validated either.
		if (enemyCreator == null)
		{
			if (!debugNotFoundEnemies.Contains(enemyId))
			{
				debugNotFoundEnemies.Add(enemyId);
			}
			return;
		}
		debugUnusedEnemies.Remove(enemyId);

		// These defaults, used when there is no timeShiftOffset child, give random offsets with a
		// group size of 1, so each enemy draws its own offset.
		float enemyTimeShiftOffsetFrom = 0.0f;
		float enemyTimeShiftOffsetAdd = 0.0f;
		bool enemyTimeShiftOffsetRandom = true;
		int enemyTimeShiftOffsetGroupSize = 1;

		List<EnemyPostCreationAction> postCreationActionList = new List<EnemyPostCreationAction>();

		foreach (XmlNode enemyChildNode in enemyNode.ChildNodes)
		{
			switch (enemyChildNode.Name)
			{
				case "protectionByCount":
					postCreationActionList.Add(new EnemyPostCreationActionProtectionByCount(GeneralHelper.GetAttributeInt(enemyChildNode, "remainingEnemiesAllowed", 0)));
					break;

				case "protectionById":
					// The list defaults to the enemy's own id. It is comma separated and trimmed,
					// so "a, b" yields "a" and "b".
					string[] remainingEnemiesAllowedArray = GeneralHelper.GetAttributeString(enemyChildNode, "remainingEnemiesAllowed", enemyId).Split(',').Select(name => name.Trim()).ToArray();
					postCreationActionList.Add(new EnemyPostCreationActionProtectionByNames(remainingEnemiesAllowedArray));
					break;

				case "timeShiftOffset":
					// NaN marks an absent attribute so the line below can tell "not given" from an
					// explicit 0.
					enemyTimeShiftOffsetFrom = GeneralHelper.GetAttributeFloat(enemyChildNode, "start", float.NaN);
					enemyTimeShiftOffsetAdd = GeneralHelper.GetAttributeFloat(enemyChildNode, "step", float.NaN);
					// Random offsets are used only when neither start nor step is given. Either
					// attribute alone switches to a fixed sequence.
					enemyTimeShiftOffsetRandom = float.IsNaN(enemyTimeShiftOffsetAdd) && float.IsNaN(enemyTimeShiftOffsetFrom);
					enemyTimeShiftOffsetGroupSize = GeneralHelper.GetAttributeInt(enemyChildNode, "groupSize", 1);

					if (float.IsNaN(enemyTimeShiftOffsetFrom))
					{
						enemyTimeShiftOffsetFrom = 0.0f;
					}
					if (float.IsNaN(enemyTimeShiftOffsetAdd))
					{
						// A missing step spreads the enemies evenly. For example, count 4 gives a
						// step of 0.25 and offsets 0, 0.25, 0.5 and 0.75 from start 0 with group
						// size 1.
						enemyTimeShiftOffsetAdd = 1.0f / enemyCount;
					}
					break;

				case "#comment":
					break;

				default:
					throw new Exception("Unknown enemy child node: '" + enemyChildNode.Name + "'");
			}
		}

		EnemyData enemyData = new EnemyData(enemyCreator, enemyCount, enemyTimeShiftOffsetFrom, enemyTimeShiftOffsetAdd, enemyTimeShiftOffsetRandom, enemyTimeShiftOffsetGroupSize, postCreationActionList);
		level.AddEnemy(enemyData);
	}

	/// <summary>
	/// Indexes Levels directly, so the index must lie within the parsed level count.
	/// </summary>
	void OnLoadLevel(int currentLevelIndex)
	{
		Level currentLevel = Levels[currentLevelIndex];

		int currentLevelSectorIndex = Sectors.IndexOf(currentLevel.Sector);

		// This is the global index of the sector's first kept level, which lets the level manager
		// express a position within the sector.
		int sectorStartingLevelIndex = Levels.IndexOf(currentLevel.Sector.Levels.First());

		bool lastLevelInSector = currentLevel.Sector.Levels.Last() == currentLevel;

		this.levelManager.BeginLevel(new LevelManager.LevelData(currentLevelIndex, currentLevel.ScoreId, currentLevel.Title, currentLevel.BestRatingScore, currentLevel.SpecialType, currentLevelSectorIndex, currentLevel.Sector.ScoreId, currentLevel.Sector.Title, sectorStartingLevelIndex, lastLevelInSector, currentLevel.LastLevelInDemo));
		// An empty playlist leaves whatever music is already playing.
		if (currentLevel.Playlist.Length > 0)
		{
			this.musicPlayer.SwitchToPlaylist(currentLevel.Playlist);
		}

		foreach (EnemyData enemyData in currentLevel.EnemyDataList)
		{
			float timeShiftOffset = enemyData.TimeShiftOffsetRandom ? UnityEngine.Random.Range(0.0f, 1.0f) : enemyData.TimeShiftOffsetFrom;

			for (int i = 0; i < enemyData.Count; i++)
			{
				this.enemyManager.SpawnEnemyNormally(enemyData.EnemyCreator, timeShiftOffset, Enemy.EnemyMode.Normal, enemyData.PostCreationActions);

				// The offset advances after every full group. For example, count 5, group size 2,
				// start 0 and step 0.2 give 0, 0, 0.2, 0.2, 0.4. In random mode each group draws a
				// fresh value instead. This code does not wrap the offset back into 0 to 1.
				if (((i + 1) % enemyData.TimeShiftOffsetGroupSize) == 0)
				{
					if (enemyData.TimeShiftOffsetRandom)
					{
						timeShiftOffset = UnityEngine.Random.Range(0.0f, 1.0f);
					}
					else
					{
						timeShiftOffset += enemyData.TimeShiftOffsetAdd;
					}
				}
			}
		}
	}

	/// <summary>
	/// One enemy element's resolved creator, spawn count, time shift settings and post-creation
	/// actions, fixed at construction.
	/// </summary>
	public class EnemyData
	{
		public EnemyCreator EnemyCreator { get; private set; }
		public int Count { get; private set; }
		public float TimeShiftOffsetFrom { get; private set; }
		public float TimeShiftOffsetAdd { get; private set; }
		public bool TimeShiftOffsetRandom { get; private set; }
		public int TimeShiftOffsetGroupSize { get; private set; }
		public List<EnemyPostCreationAction> PostCreationActions { get; private set; }

		public EnemyData(EnemyCreator enemyCreator, int count, float timeShiftOffsetFrom, float timeShiftOffsetAdd, bool timeShiftOffsetRandom, int timeShiftOffsetGroupSize, List<EnemyPostCreationAction> postCreationActions)
		{
			this.EnemyCreator = enemyCreator;
			this.Count = count;
			this.TimeShiftOffsetFrom = timeShiftOffsetFrom;
			this.TimeShiftOffsetAdd = timeShiftOffsetAdd;
			this.TimeShiftOffsetRandom = timeShiftOffsetRandom;
			this.TimeShiftOffsetGroupSize = timeShiftOffsetGroupSize;
			this.PostCreationActions = postCreationActions;
		}
	}

	/// <summary>
	/// One parsed level. It counts as special when a SpecialType is set.
	/// </summary>
	public class Level
	{
		private string titleFixed;
		private string titleKey;

		public List<EnemyData> EnemyDataList { get; private set; }
		public string Playlist { get; private set; }
		public Sector Sector { get; private set; }
		public int? ScoreId { get; private set; }
		public int? BestRatingScore { get; private set; }
		public bool LastLevelInDemo { get; private set; }
		public SpecialLevel.SpecialLevelType? SpecialType { get; private set; }

		public bool IsSpecial
		{
			get
			{
				return SpecialType != null;
			}
		}

		public Level(Sector sector, string titleFixed, string titleKey, string playlist, int? scoreId, int? bestRatingScore, bool lastLevelInDemo, SpecialLevel.SpecialLevelType? specialType)
		{
			this.Sector = sector;
			this.titleFixed = titleFixed;
			this.titleKey = titleKey;
			this.Playlist = playlist;
			this.ScoreId = scoreId;
			this.BestRatingScore = bestRatingScore;
			this.LastLevelInDemo = lastLevelInDemo;
			this.SpecialType = specialType;

			this.EnemyDataList = new List<EnemyData>();
		}

		public void AddEnemy(EnemyData enemyData)
		{
			EnemyDataList.Add(enemyData);
		}

		/// <summary>
		/// When a key is present it is looked up through LanguageManager on every read, so the
		/// title follows the current language. The fixed title is used only when no key is set.
		/// </summary>
		public string Title
		{
			get
			{
				if (titleKey.Length > 0)
				{
					return LanguageManager.Instance.Get(titleKey);
				}
				else
				{
					return titleFixed;
				}
			}
		}
	}

	/// <summary>
	/// A group of levels in the order they were kept. Its title resolves the same way as a level
	/// title.
	/// </summary>
	public class Sector
	{
		private string titleFixed;
		private string titleKey;

		public List<Level> Levels { get; private set; }
		public int? ScoreId { get; private set; }

		public Sector(string titleFixed, string titleKey, int? scoreId)
		{
			this.titleFixed = titleFixed;
			this.titleKey = titleKey;
			this.ScoreId = scoreId;

			Levels = new List<Level>();
		}

		public void AddLevel(Level level)
		{
			Levels.Add(level);
		}

		public string Title
		{
			get
			{
				if (titleKey.Length > 0)
				{
					return LanguageManager.Instance.Get(titleKey);
				}
				else
				{
					return titleFixed;
				}
			}
		}
	}
}
