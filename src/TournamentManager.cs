/*
 * Keeps a list of tournaments, each holding a fixed level setup, a random seed and player scores,
 * and stores the whole list in PlayerPrefs as XML under playerPrefsKey. A round runs as
 * SetCurrentTournament, then StartTournamentRound with a player name, then EndTournamentRound with
 * the score or EndTournamentRoundWithoutSubmission. In tournament mode, the current tournament's
 * seed is applied to UnityEngine.Random before each level load, so every round starts from the
 * same seed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using System.Linq;

public class TournamentManager : PersistentSingletonMonoBehaviour<TournamentManager>
{
	#region Editor data

	[SerializeField] private string playerPrefsKey = "Tournaments";

	#endregion

	private LevelManager levelManager;
	private List<Tournament> tournaments;
	private GameSettings gameSettings;

	public string CurrentPlayerName { get; private set; }

	public Tournament CurrentTournament { get; private set; }

	public IEnumerable<Tournament> Tournaments
	{
		get { return tournaments; }
	}

	public int TournamentCount
	{
		get { return tournaments.Count; }
	}

	protected override void OnFirstLoad()
	{
		base.OnFirstLoad();
		LoadOrInitialize();
	}

	protected override void OnFirstLoadOrSwitch()
	{
		base.OnFirstLoadOrSwitch();
		gameSettings = PersistentSingletonMonoBehaviour<GameSettings>.Instance;

		// The seed hook is registered only in tournament mode. OnBeforeLoadLevel reads
		// CurrentTournament, so a tournament must be selected before a level loads.
		if (!gameSettings.IsTournamentMode) { return; }

		levelManager = SingletonMonoBehaviour<LevelManager>.Instance;
		if (levelManager != null) { levelManager.EventBeforeLoadLevel += OnBeforeLoadLevel; }
	}

	public int CreateTournament(string title, string campaignName, string levelData, string levelName, float playTime)
	{
		// A tournament's index is its position in the list, and RemoveTournament keeps the two in
		// step. The int overload of Random.Range excludes its upper bound.
		int index = tournaments.Count;
		Tournament tournament = new Tournament(index, title, DateTime.Now, levelData, campaignName, levelName, UnityEngine.Random.Range(int.MinValue, int.MaxValue), playTime);
		tournaments.Add(tournament);
		Save();
		return index;
	}

	public void SetCurrentTournament(int index)
	{
		// Any negative index clears the selection; an index past the end leaves the current
		// selection unchanged.
		if (index <= -1)
		{
			CurrentTournament = null;
			return;
		}
		if (index >= tournaments.Count) { return; }
		CurrentTournament = tournaments[index];
	}

	public void RemoveTournament(int index)
	{
		if (index < 0 || index >= tournaments.Count) { return; }
		if (CurrentTournament != null && CurrentTournament.Index == index)
		{
			CurrentTournament = null;
		}
		tournaments.RemoveAt(index);

		// Update stored indices
		for (int i = 0; i < tournaments.Count; i++)
		{
			// For example, removing index 1 of three tournaments renumbers the old index 2 to 1.
			tournaments[i].Index = i;
		}
		Save();
	}

	public void StartTournamentRound(string playerName)
	{
		CurrentPlayerName = playerName;
		gameSettings.InitializeTournament(CurrentTournament.CampaignName, CurrentTournament.LevelData, CurrentTournament.PlayTime);
	}

	public void EndTournamentRound(int score)
	{
		// A score is recorded only when StartTournamentRound has set a name. The name is cleared
		// either way, so a repeated call adds no second entry.
		if (CurrentPlayerName != null)
		{
			CurrentTournament.AddEntry(CurrentPlayerName, score);
			Save();
		}
		CurrentPlayerName = null;
	}

	public void EndTournamentRoundWithoutSubmission()
	{
		CurrentPlayerName = null;
	}

	private void OnBeforeLoadLevel(int levelIndex)
	{
		if (CurrentTournament.Seed.HasValue)
		{
			UnityEngine.Random.seed = CurrentTournament.Seed.Value;
		}
	}

	private void LoadOrInitialize()
	{
		if (!Load()) { Initialize(); }
	}

	private void Initialize()
	{
		tournaments = new List<Tournament>();
	}

	private bool Load()
	{
		if (!PlayerPrefs.HasKey(playerPrefsKey)) { return false; }
		string serializedObject = PlayerPrefs.GetString(playerPrefsKey);
		XmlSerializer serializer = new XmlSerializer(typeof(List<Tournament>));
		try
		{
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.XmlResolver = null;
			using (StringReader sr = new StringReader(serializedObject))
			using (XmlReader reader = XmlReader.Create(sr, readerSettings))
			{
				tournaments = (List<Tournament>)serializer.Deserialize(reader);
			}
			// Deserializing builds new Tournament objects, so the selection is pointed at the new
			// object with the same index.
			if (CurrentTournament != null)
			{
				CurrentTournament = tournaments[CurrentTournament.Index];
			}
			return true;
		}
		catch (Exception e)
		{
			// Unreadable data is logged and replaced by an empty list; returning false makes
			// LoadOrInitialize assign another empty list.
			Debug.LogException(e);
			tournaments = new List<Tournament>();
			return false;
		}
	}

	private void Save()
	{
		XmlSerializer serializer = new XmlSerializer(typeof(List<Tournament>));
		using (StringWriter sw = new StringWriter())
		{
			serializer.Serialize(sw, tournaments);
			PlayerPrefs.SetString(playerPrefsKey, sw.ToString());
		}
	}

	public class TournamentEntry
	{
		public TournamentEntry() { }

		public TournamentEntry(string playerName, int score)
		{
			PlayerName = playerName;
			Score = score;
		}

		public string PlayerName { get; set; }
		public int Score { get; set; }
	}

	public class Tournament
	{
		/// <summary>
		/// XmlSerializer uses the parameterless constructors to create instances on load.
		/// </summary>
		public Tournament()
		{
			Entries = new List<TournamentEntry>();
		}

		public Tournament(int index, string title, DateTime date, string levelData, string campaignName, string levelName, int? seed, float playTime)
		{
			Index = index;
			Title = title;
			Date = date;
			LevelData = levelData;
			CampaignName = campaignName;
			LevelName = levelName;
			Seed = seed;
			PlayTime = playTime;
			Entries = new List<TournamentEntry>();
		}

		public int Index { get; set; }
		public string Title { get; set; }
		public DateTime Date { get; set; }
		public string CampaignName { get; set; }
		public string LevelData { get; set; }
		public string LevelName { get; set; }
		public int? Seed { get; set; }
		public float PlayTime { get; set; }
		public List<TournamentEntry> Entries { get; set; }
		/// <summary>
		/// XmlIgnore keeps these derived views out of the stored XML. EntriesOrderedByScore keeps
		/// creation order for equal scores.
		/// </summary>
		[XmlIgnore]
		public IEnumerable<TournamentEntry> EntriesOrderedByCreation { get { return Entries; } }
		[XmlIgnore]
		public IEnumerable<TournamentEntry> EntriesOrderedByScore { get { return Entries.OrderByDescending(entry => entry.Score); } }
		[XmlIgnore]
		public int EntriesCount { get { return Entries.Count; } }
		public string PlayTimeString
		{
			get
			{
				DateTime time = new DateTime();
				// The time is rounded up to whole seconds and read back as the minutes and seconds
				// of a DateTime: 89.2 becomes 90 and shows "1:30". Only the Minute part is used,
				// so 3661 seconds shows "1:01".
				time = time.AddSeconds(Mathf.CeilToInt(PlayTime)); // Uses seconds and rounds it to the upper second value
				return time.Minute + ":" + time.Second.ToString("00");
			}
		}

		public void AddEntry(string playerName, int score)
		{
			Entries.Add(new TournamentEntry(playerName, score));
		}
	}
}
