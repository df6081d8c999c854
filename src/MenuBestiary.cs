/*
 * Builds the bestiary screen: Awake parses bestiaryDataFile as XML into rooms, each a grid of
 * cages that list enemies, then adds the back and paging buttons. Only one room exists in the
 * scene at a time. SetRoom destroys the previous room object and creates one MenuBestiaryCage per
 * cage, each placed in a world-space rect from GetCageRects. Enemies the player has not unlocked
 * are counted as missing rather than spawned. currentRoomIndex is shared by paging, button
 * visibility and layout, and is -1 while no room is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class MenuBestiary : Menu {
	[SerializeField] float fontSizeTitle = 0.12f;
	[SerializeField] float titlePositionY = 0.01f;
	[SerializeField] Color titleColor = Color.white;
	[SerializeField] float fontSizeButtons = 0.045f;
	[SerializeField] float buttonsOffsetFromBorder = 0.05f;
	[SerializeField] MenuBestiaryCage cagePrefab;
	[SerializeField] TextAsset bestiaryDataFile;
	[SerializeField] EnemyCreator[] ignoreEnemies;
	/// <summary>
	/// The cage area fields are in UI units; they are multiplied by screenManager.UIScaling to get
	/// pixels, and GetCageRects then turns those pixels into world units.
	/// </summary>
	[SerializeField] float cageAreaScreenCenterY;
	[SerializeField] float cageAreaScreenHeight;
	[SerializeField] float cageAreaWidthOffset;
	[SerializeField] Vector2 cageAreaOffset;
	[SerializeField] int startRoomIndex;
	
	MainMenuManager mainMenuManager;
	EnemyManager enemyManager;
	PersistentPlayerData persistentPlayerData;
	
	List<RoomData> roomDataList;
	int maxLevel;

	/// <summary>
	/// These lists are filled during loading and used only for logging. One holds names requested
	/// by unlocked entries that EnemyManager lacks. The other holds creator names that no entry and
	/// no ignoreEnemies item refers to.
	/// </summary>
	List<string> debugNotFoundEnemies;
	List<string> debugUnusedEnemies;

	GameObject currentRoomObject;
	int currentRoomIndex;

	GuiButton previousPageButton;
	GuiButton nextPageButton;

	protected override void Awake() {
		base.Awake();

		mainMenuManager = SingletonMonoBehaviour<MainMenuManager>.Instance;
		enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
		persistentPlayerData = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance;

		// SetRoom returns early when the index is unchanged, so starting from -1 guarantees that
		// the first SetRoom call builds a room.
		currentRoomIndex = -1;

		LoadXML();

		// MENU
		AddButton("Menu.Back", 0.5f, new Vector2(0, 1-buttonsOffsetFromBorder), UnityHelper.AnchorLowerCenter, fontSizeButtons, OnBack);
		previousPageButton = AddButton("MenuBestiary.PreviousPage", 0, new Vector2(buttonsOffsetFromBorder, 1-buttonsOffsetFromBorder), UnityHelper.AnchorLowerLeft, fontSizeButtons, OnPreviousPage);
		nextPageButton = AddButton("MenuBestiary.NextPage", 1, new Vector2(-buttonsOffsetFromBorder, 1-buttonsOffsetFromBorder), UnityHelper.AnchorLowerRight, fontSizeButtons, OnNextPage);
	}

	void LoadXML() {
		roomDataList = new List<RoomData>();
		debugNotFoundEnemies = new List<string>();
		debugUnusedEnemies = enemyManager.AllEnemyCreators.Select(enemy => enemy.name).ToList();

		foreach (EnemyCreator ignoreEnemy in ignoreEnemies) {
			debugUnusedEnemies.Remove(ignoreEnemy.name);
		}

		XmlDocument xmlFile = new XmlDocument();
		xmlFile.LoadXml(bestiaryDataFile.text);

		// The root element is read; a leading declaration or comment node is passed over.
		XmlNode rootNode = xmlFile.DocumentElement;
		XmlNodeList roomNodeList = rootNode.ChildNodes;
		foreach (XmlNode roomNode in roomNodeList) {
			if (roomNode.Name != "room") {
				continue;
			}
			int rows = GeneralHelper.GetAttributeInt(roomNode, "rows", 1);
			int cols = GeneralHelper.GetAttributeInt(roomNode, "cols", 1);

			RoomData roomData = new RoomData(rows, cols);

			XmlNodeList cageNodeList = roomNode.ChildNodes;
			foreach (XmlNode cageNode in cageNodeList) {
				if (cageNode.Name != "cage") {
					continue;
				}

				string cageTitle = GeneralHelper.GetElementString(cageNode, "title", string.Empty);
				CageData cageData = new CageData(cageTitle);

				// The indexer returns the first child element named enemies, or null. A cage
				// without that element is still added and shows as empty.
				XmlElement enemiesElement = cageNode["enemies"];
				if (enemiesElement != null) {
					foreach (XmlNode enemyNode in enemiesElement) {
						if (enemyNode.Name != "enemy") {
							continue;
						}
						AddEnemy(cageData, enemyNode);
					}
				}

				roomData.AddCageData(cageData);
			}

			roomDataList.Add(roomData);
		}

		if (debugNotFoundEnemies.Count > 0) {
			Debug.LogWarning("[" + name + "] Enemies not found: " + GeneralHelper.ToOneLineString(debugNotFoundEnemies, ", ", "\""));
		}
		if (debugUnusedEnemies.Count > 0) {
			Debug.Log("[" + name + "] Unused enemies: " + GeneralHelper.ToOneLineString(debugUnusedEnemies, ", ", "\""));
		}
	}

	void AddEnemy(CageData cageData, XmlNode enemyNode) {
		string enemyName = GeneralHelper.GetAttributeString(enemyNode, "id", string.Empty);
		int count = GeneralHelper.GetAttributeInt(enemyNode, "count", 1);

		// The name is removed from the unused list before the unlock check, so locked enemies
		// still count as used. Locked entries only raise the cage's missing count and are never
		// looked up, so a misspelled locked id is never reported as not found.
		debugUnusedEnemies.Remove(enemyName);
		if (!persistentPlayerData.UnlockedEnemies.Contains(enemyName)) {
			cageData.EnemiesMissing(count);
			return;
		}
		
		float timeShiftOffset = GeneralHelper.GetAttributeFloat(enemyNode, "timeShiftOffset", float.NaN);
		float timeShiftOffsetAdd = GeneralHelper.GetAttributeFloat(enemyNode, "timeShiftOffsetAdd", float.NaN);
		// Random offsets are the default only when neither timeShiftOffset nor timeShiftOffsetAdd
		// is given. Giving either one switches to a fixed start plus steps, unless
		// timeShiftOffsetRandom is set explicitly.
		bool timeShiftOffsetRandom = GeneralHelper.GetAttributeBool(enemyNode, "timeShiftOffsetRandom", float.IsNaN(timeShiftOffsetAdd) && float.IsNaN(timeShiftOffset));
		int timeShiftOffsetGroupSize = GeneralHelper.GetAttributeInt(enemyNode, "timeShiftOffsetGroupSize", 1);

		if (float.IsNaN(timeShiftOffset)) {
			timeShiftOffset = 0;
		}
		if (float.IsNaN(timeShiftOffsetAdd)) {
			// The default step spreads the offsets evenly. A count of 4 gives steps of 0.25, so
			// with group size 1 the offsets are 0, 0.25, 0.5 and 0.75.
			timeShiftOffsetAdd = 1f / count;
		}

		EnemyCreator enemyCreator = enemyManager.GetEnemyCreatorByName(enemyName);
		if (enemyCreator == null) {
			if (!debugNotFoundEnemies.Contains(enemyName)) {
				debugNotFoundEnemies.Add(enemyName);
			}
			return;
		}
		EnemyData enemyData = new EnemyData(enemyCreator, count, timeShiftOffset, timeShiftOffsetAdd, timeShiftOffsetRandom, timeShiftOffsetGroupSize);
		// The limit stays null when the attribute is absent, and the cage then never respawns this
		// entry.
		enemyData.RespawnLimit = GeneralHelper.GetAttributeIntNullable(enemyNode, "respawnLimit", null);

		cageData.AddEnemyData(enemyData);
	}

	void OnEnable() {
		// Awake has already filled roomDataList, so startRoomIndex must be a valid index into it.
		// OnDisable resets the index, so the room is rebuilt on every enable.
		SetRoom(startRoomIndex);
		screenManager.EventAspectRatioChanged += OnAspectRatioChanged;
	}

	void OnDisable() {
		screenManager.EventAspectRatioChanged -= OnAspectRatioChanged;
		if (currentRoomObject != null) {
			Destroy(currentRoomObject);
			currentRoomObject = null;
		}
		currentRoomIndex = -1;
	}

	void OnGUI() {
		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
		ShowTextLocalized("MenuBestiary.Title", new Vector2(Screen.width/2f, titlePositionY * screenManager.UIScaling), UnityHelper.AnchorUpperCenter, titleColor);
	}

	void OnAspectRatioChanged() {
		if (currentRoomObject == null) {
			return;
		}
		Rect[] cageRects = GetCageRects();
		// Cages are paired with rects by array position, which relies on the children coming back
		// in the order SetRoom created them.
		MenuBestiaryCage[] cages = currentRoomObject.GetComponentsInChildren<MenuBestiaryCage>();
		for (int i = 0; i < cages.Length; i++) {
			cages[i].Area = cageRects[i];
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			mainMenuManager.SwitchToMainMenu();
		}
	}

	void OnBack(GuiButton button) {
		mainMenuManager.SwitchToMainMenu();
	}

	void RefreshButtonVisibility() {
		previousPageButton.Draw = currentRoomIndex > 0;
		// With three rooms, index 0 hides the previous button and index 2 hides the next button,
		// so paging can never step outside roomDataList.
		nextPageButton.Draw = currentRoomIndex < roomDataList.Count-1;
	}
	
	void OnPreviousPage(GuiButton button) {
		SetRoom(currentRoomIndex-1);
	}

	void OnNextPage(GuiButton button) {
		SetRoom(currentRoomIndex+1);
	}

	void SetRoom(int roomIndex) {
		if (currentRoomIndex == roomIndex) {
			return;
		}

		if (currentRoomObject != null) {
			Destroy(currentRoomObject);
			currentRoomObject = null;
		}

		// The index must be set before GetCageRects runs, because that method reads the room
		// through currentRoomIndex.
		currentRoomIndex = roomIndex;
		RefreshButtonVisibility();

		RoomData roomData = roomDataList[currentRoomIndex];

		currentRoomObject = new GameObject("Current Room");
		currentRoomObject.transform.parent = transform;

		Rect[] cageRects = GetCageRects();
		for (int i = 0; i < roomData.CageDataList.Count; i++) {
			MenuBestiaryCage cage = UnityHelper.InstantiateGameObject(cagePrefab, Vector3.zero, default(Quaternion));
			// Each cage becomes a child of the room object, so destroying that one object removes
			// all cages and their enemies.
			cage.transform.parent = currentRoomObject.transform;
			cage.Initialize(roomData.CageDataList[i], cageRects[i]);
		}
	}

	Rect[] GetCageRects() {
		RoomData roomData = roomDataList[currentRoomIndex];
		Rect[] result = new Rect[roomData.CageDataList.Count];

		Vector2 fullSize = new Vector2(Screen.width - cageAreaWidthOffset * screenManager.UIScaling * 2, cageAreaScreenHeight * screenManager.UIScaling);
		Vector2 center = new Vector2(Screen.width/2f, cageAreaScreenCenterY * screenManager.UIScaling);
		Vector2 fullAreaPosition = center - fullSize/2;
		Vector2 areaOffset = cageAreaOffset * screenManager.UIScaling;
		
		Camera camera = Camera.main;
		// This converts pixels to world units. An orthographic camera shows orthographicSize*2
		// units over Screen.height pixels, so with size 5 on a 1000-pixel screen one pixel is 0.01
		// units.
		float screenScalingFactor = 1 / (float)Screen.height * camera.orthographicSize * 2;
		Vector2 roomCornerStart = camera.ScreenToWorldPoint(fullAreaPosition);
		roomCornerStart.y *= -1;
		Vector2 roomSize = fullSize * screenScalingFactor;
		Vector2 roomOffset = areaOffset * screenScalingFactor;

		int cols = roomData.Columns;
		int rows = roomData.Rows;
		// The width left after the gaps is split evenly. A roomSize.x of 10, an offset of 1 and 2
		// columns give cages 4.5 wide, with the second cage starting 5.5 to the right of the
		// first.
		Vector2 cageSize = new Vector2((roomSize.x - (cols-1) * roomOffset.x) / cols, (roomSize.y - (rows-1) * roomOffset.y) / rows);

		for (int i = 0; i < roomData.CageDataList.Count; i++) {
			// Cages fill the grid row by row. If there are more cages than rows*cols, the extra
			// rows are placed below the area.
			int col = i % cols;
			int row = i / cols;
			float x = roomCornerStart.x + col * (cageSize.x + roomOffset.x);
			// Rows go down from the top corner; subtracting one cage height makes y the cage's
			// lower edge, since Rect grows upward in world space.
			float y = roomCornerStart.y - row * (cageSize.y + roomOffset.y) - cageSize.y;
			result[i] = new Rect(x, y, cageSize.x, cageSize.y);
		}

		return result;
	}

	public class EnemyData {
        public EnemyData(EnemyCreator enemyCreator, int count, float timeShiftOffsetFrom, float timeShiftOffsetAdd, bool timeShiftOffsetRandom, int timeShiftOffsetGroupSize) {
			EnemyCreator = enemyCreator;
			Count = count;
			TimeShiftOffsetFrom = timeShiftOffsetFrom;
			TimeShiftOffsetAdd = timeShiftOffsetAdd;
			TimeShiftOffsetRandom = timeShiftOffsetRandom;
			TimeShiftOffsetGroupSize = timeShiftOffsetGroupSize;
			RespawnLimit = null;
		}

		public EnemyCreator EnemyCreator { get; private set; }
		public int Count { get; private set; }
		public int? RespawnLimit { get; set; }
		public float TimeShiftOffsetFrom { get; private set; }
		public float TimeShiftOffsetAdd { get; private set; }
		public bool TimeShiftOffsetRandom { get; private set; }
		public int TimeShiftOffsetGroupSize { get; private set; }
	}

	public class CageData {
		public CageData(string titleKey) {
			TitleKey = titleKey;
			EnemyData = new List<EnemyData>();
			MissingEnemiesCount = 0;
		}

		public string TitleKey { get; private set; }
		public List<EnemyData> EnemyData { get; private set; }
		/// <summary>
		/// Empty means no entry had an unlocked, existing creator; Incomplete means at least one
		/// entry was locked. Both can be true at once, and UpdateStrings checks Empty first.
		/// </summary>
		public bool Empty { get { return EnemyData.Count == 0; } }
		public bool Incomplete { get { return MissingEnemiesCount > 0; } }
		public int MissingEnemiesCount { get; private set; }

		public void AddEnemyData(EnemyData enemyData) {
			EnemyData.Add(enemyData);
		}

		public void EnemiesMissing(int count) {
			MissingEnemiesCount += count;
		}
	}

	/// <summary>
	/// A room holds the grid size and its cages in XML order, which is also the order in which they
	/// fill the grid.
	/// </summary>
	class RoomData {
		public RoomData(int rows, int columns) {
			Rows = rows;
			Columns = columns;
			CageDataList = new List<CageData>();
		}

		public int Rows { get; private set; }
		public int Columns { get; private set; }
		public List<CageData> CageDataList { get; private set; }

		public void AddCageData(CageData cageData) {
			CageDataList.Add(cageData);
		}
	}
}
