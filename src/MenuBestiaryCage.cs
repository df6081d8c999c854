/*
 * Shows one bestiary cage. Initialize receives a CageData and a world-space rect, outlines the
 * rect with the shape polygon, and spawns each entry's enemies inside it in bestiary mode. Each
 * entry gets its own container under one common container, so its living count is read from
 * childCount. Entries with a respawn limit are checked every frame, and once any of them falls to
 * its limit, a shared countdown runs and then refills them all. Initialize must run before the
 * first draw or language change, since both rely on state taken from cageData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuBestiaryCage : MonoBehaviour {
	[SerializeField] Color colorTitle = Color.white;
	[SerializeField] float fontSizeTitle = 0.045f;
	[SerializeField] float fontSizeNotice = 0.03f;
	[SerializeField] Color colorNotice = Color.grey;
	[SerializeField] ShapePolygon shape;
	[SerializeField] float respawnDelay = 3;
	[SerializeField] float enemyContainerZ = -3.5f;
	[SerializeField] Vector2 titleOffset;

	ScreenManager screenManager;
	EnemyManager enemyManager;
	EntityManager entityManager;
	VisualSettings visualSettings;
	LanguageManager languageManager;

	MenuBestiary.CageData cageData;
	Rect _area;

	Vector2 titlePosition;
	Vector2 noticePosition;
	string notice;
	Countdown respawnCountdown;
	int respawningCount;
	
	Transform enemyContainerAll;
	/// <summary>
	/// Maps each entry to its own container. Update and RespawnEnemies count an entry's living
	/// enemies through that container's childCount.
	/// </summary>
	Dictionary<MenuBestiary.EnemyData, Transform> enemyContainersSpecific;

	/// <summary>
	/// Holds only entries that have a respawn limit; other entries are spawned once and never
	/// refilled.
	/// </summary>
	List<MenuBestiary.EnemyData> checkMinimalCount;

	string textRespawning;
	string textInhabitantSingular;
	string textInhabitantPlural;

	string title;

	void Awake() {
		screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
		enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
		entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
		languageManager = LanguageManager.Instance;

		languageManager.OnChangeLanguage += OnChangeLanguage;

		enemyContainerAll = new GameObject("EnemyContainer").transform;
		enemyContainerAll.transform.parent = transform;
		enemyContainerAll.transform.localPosition = new Vector3(0, 0, enemyContainerZ);
		enemyContainersSpecific = new Dictionary<MenuBestiary.EnemyData, Transform>();
		checkMinimalCount = new List<MenuBestiary.EnemyData>();

		respawnCountdown = new Countdown(respawnDelay);
		respawningCount = 0;
	}

	void OnDestroy() {
		languageManager.OnChangeLanguage -= OnChangeLanguage;
	}

	public void Initialize(MenuBestiary.CageData cageData, Rect area) {
		this.cageData = cageData;
		Area = area;

		foreach (MenuBestiary.EnemyData enemyData in cageData.EnemyData) {
			Transform container = new GameObject(enemyData.EnemyCreator.name).transform;
			container.transform.parent = enemyContainerAll;
			container.transform.localPosition = Vector3.zero;
			enemyContainersSpecific[enemyData] = container;

			if (enemyData.RespawnLimit != null) {
				checkMinimalCount.Add(enemyData);
			}
			
			float timeShiftOffset = enemyData.TimeShiftOffsetRandom ? Random.Range(0f, 1f) : enemyData.TimeShiftOffsetFrom;
			for (int i = 0; i < enemyData.Count; i++) {
				SpawnEnemy(enemyData.EnemyCreator, container, timeShiftOffset);
				// Offsets advance once per group. A count of 5 with group size 2 and step 0.2,
				// starting from 0, gives 0, 0, 0.2, 0.2 and 0.4. Group size must be at least 1,
				// since it is a divisor here.
				if ((i+1) % enemyData.TimeShiftOffsetGroupSize == 0) {
					if (enemyData.TimeShiftOffsetRandom) {
						timeShiftOffset = Random.Range(0f, 1f);
					} else {
						timeShiftOffset += enemyData.TimeShiftOffsetAdd;
					}
				}
			}
		}

		UpdateStrings();
	}

	void OnChangeLanguage(LanguageManager thisLanguage) {
		UpdateStrings();
	}

	void UpdateStrings() {
		title = languageManager.Get("MenuBestiary.Cage." + cageData.TitleKey);
		
		textRespawning = languageManager.Get("MenuBestiary.Respawning");
		textInhabitantSingular = languageManager.Get("MenuBestiary.InhabitantSingular");
		textInhabitantPlural = languageManager.Get("MenuBestiary.InhabitantPlural");
		if (cageData.Empty) {
			notice = languageManager.Get(cageData.MissingEnemiesCount == 1 ? "MenuBestiary.CageEmptySingular" : "MenuBestiary.CageEmptyPlural");
		} else if (cageData.Incomplete) {
			notice = languageManager.Get("MenuBestiary.CageIncomplete");
		} else {
			notice = string.Empty;
		}
	}

	void Update() {
		// The count is recomputed from scratch every frame, so OnGUI always shows the number
		// currently missing.
		respawningCount = 0;
		foreach (MenuBestiary.EnemyData enemyData in checkMinimalCount) {
			Transform container = enemyContainersSpecific[enemyData];
			// With a count of 6 and a limit of 2, three living enemies are skipped, while two
			// living enemies add 4 to respawningCount.
			if (container.childCount > enemyData.RespawnLimit) {
				continue;
			}
			// Less living enemies than the limit
			int missing = enemyData.Count - container.childCount;
			respawningCount += missing;
		}

		// Because of the short-circuit, the countdown is only advanced while something is missing,
		// so it pauses when nothing needs refilling.
		if (respawningCount > 0 && respawnCountdown.Update()) {
			RespawnEnemies();
		}
	}

	void RespawnEnemies() {
		foreach (MenuBestiary.EnemyData enemyData in checkMinimalCount) {
			Transform container = enemyContainersSpecific[enemyData];
			// Every watched entry below its full count is refilled, not only the one that reached
			// its limit, and each new enemy gets a fresh random time shift.
			while (container.childCount < enemyData.Count) {
				SpawnEnemy(enemyData.EnemyCreator, container, Random.Range(0f, 1f));
			}
		}
		respawningCount = 0;
		respawnCountdown.Reset();
	}

	void OnGUI() {
		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeTitle);
		UnityHelper.ShowText(title, titlePosition, UnityHelper.AnchorLowerLeft, colorTitle, TextAlignment.Left);
		
		string text = notice;
		if (respawningCount > 0) {
			if (text.Length > 0) {
				text += "\n";
			}
			// The format receives the singular or plural inhabitant word as {0} and the seconds
			// left, rounded up, as {1}.
			text += string.Format(textRespawning, (respawningCount > 1 ? textInhabitantPlural : textInhabitantSingular), Mathf.CeilToInt(respawnCountdown.TimeLeft));
		}
		if (text.Length > 0) {
			UnityHelper.SetFont(visualSettings.FontDefault, fontSizeNotice);
			UnityHelper.ShowText(text, noticePosition, UnityHelper.AnchorCenter, colorNotice, TextAlignment.Center);
		}
	}

	public Rect Area {
		get {
			return _area;
		}
		set {
			// Equal rects return early, so repeated layout passes do not rebuild the polygon or
			// move the entities again.
			if (_area == value) {
				return;
			}

			_area = value;
			shape.Point = MathUtil.GetCornerPoints(_area).Select(point => (Vector3)point).ToArray();
			shape.Refresh();

			titlePosition = Camera.main.WorldToScreenPoint(new Vector3(_area.xMin, _area.yMax)) + (Vector3)titleOffset * screenManager.UIScaling;
			noticePosition = Camera.main.WorldToScreenPoint(_area.center);
			// WorldToScreenPoint counts y from the bottom while OnGUI counts from the top, so y is
			// mirrored against screenManager.UIScaling.
			titlePosition.y = screenManager.UIScaling - titlePosition.y;
			noticePosition.y = screenManager.UIScaling - noticePosition.y;

			entityManager.UpdateAreaForEntities(enemyContainerAll, _area);
		}
	}

	void SpawnEnemy(EnemyCreator enemyCreator, Transform container, float timeShiftOffset) {
		// Points EnemyManager at this entry's container so the spawned objects become its
		// children, which the childCount checks rely on. The default group is restored afterwards.
		enemyManager.CurrentEnemyParent = container;
		List<GameObject> spawned = enemyCreator.SpawnEnemy(enemyManager, Area, 0, timeShiftOffset, Enemy.EnemyMode.Bestiary, SpawnPositionOkay, null);
		foreach (GameObject enemyGO in spawned) {
			ShapedIngameEntity entity = enemyGO.GetComponent<ShapedIngameEntity>();
			if (entity != null) {
				entity.BorderOffset = 0;
			}
		}
		enemyManager.CurrentEnemyParent = enemyManager.DefaultEnemyGroup;
	}

	/// <summary>
	/// Accepts any position inside the area.
	/// </summary>
	bool SpawnPositionOkay(Vector2 spawnPosition, float enemyRadius) {
		return true;
	}
}
