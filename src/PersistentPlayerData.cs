/*
 * Keeps the player's progress in memory and mirrors it to PlayerPrefs under keys prefixed with the
 * current profile number, such as "0_MaxLevel". OnFirstLoad picks the profile, copies the
 * unprefixed keys into profile 0 the first time no profile is stored, and then LoadData fills the
 * fields and lists from the prefixed keys. Most setters write through to PlayerPrefs at once.
 * Enemies seen during play wait in a separate list until approved, and star counts are held in a
 * dictionary that is written only when SaveChangedStarCount is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class PersistentPlayerData : PersistentSingletonMonoBehaviour<PersistentPlayerData>
{
    private const string PrefCurrentProfile = "CurrentProfile";
    private const string PrefNormalModeMaxLevel = "MaxLevel";
    private const string PrefSeenEnemies = "SeenEnemies";
    private const string PrefSelectedSector = "SelectedSector";
    private const string PrefPlayerName = "PrefPlayerName";
    private const string PrefPlayerNameSet = "PrefPlayerNameSet";
    private const string PrefFeedbackText = "PrefFeedbackText";
    private const string PrefFeedbackMail = "PrefFeedbackMail";
    private const string PrefStarCount = "PrefStarCount";
    private const string PrefProfileVersion = "PrefProfileVersion";

    /// <summary>
    /// Version stamped into each profile and set in the inspector; LoadData raises any stored
    /// version below it to this value.
    /// </summary>
    [SerializeField] private int currentProfileVersion;
    /// <summary>
    /// Profile number plus an underscore; every profile key is built as currentPrefix plus one of
    /// the Pref constants, so it must be set before MigrateOldProfile or LoadData run.
    /// </summary>
    private string currentPrefix;
    private int currentProfile;

    private int _normalModeMaxLevel;
    /// <summary>
    /// Enemy names stored in the profile, saved as one '|'-joined string.
    /// </summary>
    private List<string> unlockedEnemies;
    /// <summary>
    /// Names seen since the last approve or clear; kept apart from unlockedEnemies and never saved
    /// directly.
    /// </summary>
    private List<string> newlySeenEnemies;
    private int _selectedSector;
    private string _playerName;
    private bool _playerNameSet;
    private string _feedbackText;
    private string _feedbackMail;

    /// <summary>
    /// Best star count per level id; totalStarCount is kept equal to the sum of its values, and
    /// starCountChanged marks that it differs from the saved string.
    /// </summary>
    private Dictionary<int, int> starCountByLevel;
    private int totalStarCount;
    private bool starCountChanged;
    
    protected override void OnFirstLoad()
    {
        base.OnFirstLoad();

        // Created here because LoadData only clears them.
        newlySeenEnemies = new List<string>();
        unlockedEnemies = new List<string>();
        starCountByLevel = new Dictionary<int, int>();

        // -1 means no profile key was ever written, which is the only case that runs the
        // migration.
        currentProfile = PlayerPrefs.GetInt(PrefCurrentProfile, -1);
        if (currentProfile == -1)
        {
            currentProfile = 0;
            PlayerPrefs.SetInt(PrefCurrentProfile, currentProfile);
            currentPrefix = currentProfile + "_";

            // Runs after currentPrefix is set, since it writes to the prefixed keys.
            MigrateOldProfile();
        }
        else
        {
            currentPrefix = currentProfile + "_";
        }

        LoadData();
    }

    private void MigrateOldProfile()
    {
        Debug.Log("Found old profile... migrating to #" + currentProfile);
        // A missing max level reads as -1 (none finished), as in LoadData.
        PlayerPrefs.SetInt(currentPrefix + PrefNormalModeMaxLevel, PlayerPrefs.GetInt(PrefNormalModeMaxLevel, -1));
        PlayerPrefs.SetInt(currentPrefix + PrefSelectedSector, PlayerPrefs.GetInt(PrefSelectedSector));
        PlayerPrefs.SetString(currentPrefix + PrefPlayerName, PlayerPrefs.GetString(PrefPlayerName));
        UnityHelper.PlayerPrefsSetBool(currentPrefix + PrefPlayerNameSet, UnityHelper.PlayerPrefsGetBool(PrefPlayerNameSet));
        PlayerPrefs.SetString(currentPrefix + PrefFeedbackText, PlayerPrefs.GetString(PrefFeedbackText));
        PlayerPrefs.SetString(currentPrefix + PrefFeedbackMail, PlayerPrefs.GetString(PrefFeedbackMail));
        PlayerPrefs.SetString(currentPrefix + PrefSeenEnemies, PlayerPrefs.GetString(PrefSeenEnemies));

        // With the version stamped here, LoadData reads it back equal to currentProfileVersion and
        // does not restamp it.
        PlayerPrefs.SetInt(currentPrefix + PrefProfileVersion, currentProfileVersion);
    }

    private void LoadData()
    {
        // Cleared so entries from any earlier load are not kept alongside the new ones.
        newlySeenEnemies.Clear();
        unlockedEnemies.Clear();
        starCountByLevel.Clear();

        // Upgrade data if needed
        int loadedVersion = PlayerPrefs.GetInt(currentPrefix + PrefProfileVersion, -1);
        // Only the version number is raised; no stored values change. A missing version reads as
        // -1, so a new profile is stamped on its first load.
        if (loadedVersion < currentProfileVersion)
        {
            PlayerPrefs.SetInt(currentPrefix + PrefProfileVersion, currentProfileVersion);
        }

        _normalModeMaxLevel = PlayerPrefs.GetInt(currentPrefix + PrefNormalModeMaxLevel, -1);
        _selectedSector = PlayerPrefs.GetInt(currentPrefix + PrefSelectedSector, 0);
        _playerName = PlayerPrefs.GetString(currentPrefix + PrefPlayerName, string.Empty);
        // When the flag was never stored, the name counts as set if it is non-empty.
        _playerNameSet = UnityHelper.PlayerPrefsGetBool(currentPrefix + PrefPlayerNameSet, _playerName.Length > 0);
        _feedbackText = PlayerPrefs.GetString(currentPrefix + PrefFeedbackText, string.Empty);
        _feedbackMail = PlayerPrefs.GetString(currentPrefix + PrefFeedbackMail, string.Empty);

        // Names are stored joined by '|'; an empty stored string splits into one empty piece,
        // which the loop skips.
        string[] allEnemies = PlayerPrefs.GetString(currentPrefix + PrefSeenEnemies, string.Empty).Split(new char[] { '|' });
        foreach (var enemyName in allEnemies)
        {
            if (enemyName.Length == 0)
            {
                continue;
            }

            unlockedEnemies.Add(enemyName);
        }

        totalStarCount = 0;
        // Stored as levelId|count| pairs with a trailing '|', e.g. "3|2|5|1|" splits into five
        // items, the last empty; the loop reads (3,2) and (5,1) and the total becomes 3. A missing
        // key yields one empty item, so the loop does not run.
        string[] starCountData = PlayerPrefs.GetString(currentPrefix + PrefStarCount).Split(new char[] { '|' });
        for (int i = 0; i < starCountData.Length - 1; i = i + 2)
        {
            int levelId = int.Parse(starCountData[i]);
            int count = int.Parse(starCountData[i + 1]);
            starCountByLevel[levelId] = count;
            totalStarCount += count;
        }

        // The fields now match storage, so nothing is pending to save.
        starCountChanged = false;
    }

    /// <summary>
    /// Only raises the stored max; finishing a lower or equal level leaves it unchanged.
    /// </summary>
    public void FinishedNormalLevel(int level)
    {
        if (level > NormalModeMaxLevel)
        {
            NormalModeMaxLevel = level;
        }
    }

    public int NormalModeMaxLevel
    {
        get
        {
            return _normalModeMaxLevel;
        }

        // Writes to PlayerPrefs only when the value changes; reached only through
        // FinishedNormalLevel.
        private set
        {
            if (_normalModeMaxLevel == value)
            {
                return;
            }

            _normalModeMaxLevel = value;
            PlayerPrefs.SetInt(currentPrefix + PrefNormalModeMaxLevel, _normalModeMaxLevel);
        }
    }

    public int SelectedSector
    {
        get
        {
            return _selectedSector;
        }

        set
        {
            if (_selectedSector == value)
            {
                return;
            }

            _selectedSector = value;
            PlayerPrefs.SetInt(currentPrefix + PrefSelectedSector, _selectedSector);
        }
    }

    public bool PlayerNameSet
    {
        get
        {
            return _playerNameSet;
        }
    }

    public string PlayerName
    {
        get
        {
            return _playerName;
        }

        set
        {
            if (_playerName == value)
            {
                return;
            }

            _playerName = value;
            PlayerPrefs.SetString(currentPrefix + PrefPlayerName, _playerName);
            // Any new name, even an empty one, marks the name as set; nothing here clears the flag
            // again.
            if (!_playerNameSet)
            {
                _playerNameSet = true;
                UnityHelper.PlayerPrefsSetBool(currentPrefix + PrefPlayerNameSet, true);
            }
        }
    }

    public string PlayerNameTrimmed
    {
        get
        {
            return _playerName.Trim();
        }
    }

    public string FeedbackText
    {
        get
        {
            return _feedbackText;
        }

        set
        {
            if (_feedbackText == value)
            {
                return;
            }

            _feedbackText = value;
            PlayerPrefs.SetString(currentPrefix + PrefFeedbackText, _feedbackText);
        }
    }

    public string FeedbackTextTrimmed
    {
        get
        {
            return _feedbackText.Trim();
        }
    }

    public string FeedbackMail
    {
        get
        {
            return _feedbackMail;
        }

        set
        {
            if (_feedbackMail == value)
            {
                return;
            }

            _feedbackMail = value;
            PlayerPrefs.SetString(currentPrefix + PrefFeedbackMail, _feedbackMail);
        }
    }

    public string FeedbackMailTrimmed
    {
        get
        {
            return _feedbackMail.Trim();
        }
    }

    public void ClearSeenEnemies()
    {
        newlySeenEnemies.Clear();
    }

    /// <summary>
    /// Moves the names gathered by EnemyInstantiated into the saved list, writes it, then empties
    /// the pending list; since EnemyInstantiated skips names already in either list, no duplicates
    /// are added.
    /// </summary>
    public void ApproveSeenEnemies()
    {
        foreach (string unlockedEnemyName in newlySeenEnemies)
        {
            unlockedEnemies.Add(unlockedEnemyName);
        }

        SaveUnlockedEnemies();
        ClearSeenEnemies();
    }

    private void SaveUnlockedEnemies()
    {
        // Joined with '|' so LoadData can split it back into names.
        string unlockedEnemiesString = GeneralHelper.ToOneLineString(unlockedEnemies, "|", string.Empty);
        PlayerPrefs.SetString(currentPrefix + PrefSeenEnemies, unlockedEnemiesString);
    }

    public void EnemyInstantiated(string enemyName)
    {
        // A name is queued once and only if not yet unlocked; it stays pending until
        // ApproveSeenEnemies or ClearSeenEnemies.
        if (!unlockedEnemies.Contains(enemyName) && !newlySeenEnemies.Contains(enemyName))
        {
            newlySeenEnemies.Add(enemyName);
        }
    }

    /// <summary>
    /// Returns the live list, so changes made by callers alter the in-memory profile without saving
    /// it.
    /// </summary>
    public List<string> UnlockedEnemies
    {
        get
        {
            return unlockedEnemies;
        }
    }

    public void UnlockEverything()
    {
        // Raises the stored max level to int.MaxValue - 1 through FinishedNormalLevel, which also
        // writes it to PlayerPrefs.
        FinishedNormalLevel(int.MaxValue - 1);
        // Adds each enemy creator's name directly to the unlocked list, bypassing the pending list
        // and skipping names already present.
        foreach (var enemyCreator in SingletonMonoBehaviour<EnemyManager>.Instance.AllEnemyCreators)
        {
            if (!unlockedEnemies.Contains(enemyCreator.name))
            {
                unlockedEnemies.Add(enemyCreator.name);
            }
        }

        SaveUnlockedEnemies();
    }

    /// <summary>
    /// Keeps the highest count per level: stored value and total change only when newCount is
    /// larger, e.g. old 2, new 3 adds 1 to the total, while old 3, new 1 changes neither. Returns
    /// the previous count and marks the data for saving in every case.
    /// </summary>
    public int UpdateStarCount(int levelId, int newCount)
    {
        int oldCount = GetStarCount(levelId);
        int diff = newCount - oldCount;
        if (diff > 0)
        {
            starCountByLevel[levelId] = newCount;
            totalStarCount += diff;
        }
        starCountChanged = true;
        return oldCount;
    }

    public int GetStarCount(int levelId)
    {
        int count;
        // Levels never scored report 0.
        if (!starCountByLevel.TryGetValue(levelId, out count))
        {
            return 0;
        }

        return count;
    }

    /// <summary>
    /// Rewrites the whole dictionary as levelId|count| pairs, only when UpdateStarCount ran since
    /// the last load or save.
    /// </summary>
    public void SaveChangedStarCount()
    {
        if (!starCountChanged)
        {
            return;
        }

        starCountChanged = false;
        // Capacity is just an initial size estimate of six characters per entry.
        System.Text.StringBuilder builder = new System.Text.StringBuilder(starCountByLevel.Count * 6);
        foreach (var pair in starCountByLevel)
        {
            builder.AppendFormat("{0}|{1}|", pair.Key, pair.Value);
        }
        PlayerPrefs.SetString(currentPrefix + PrefStarCount, builder.ToString());
    }
}
