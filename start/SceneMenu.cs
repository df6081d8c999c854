using System.Reflection;
using System.Xml;
using UnityEngine;
using static SceneCommon;

/// <summary>
/// The Menu scene's own parts: the enemy backdrop with its invisible player, MainMenuManager and every menu it switches
/// between. Each menu sits inactive on a GameObject named after its class (GameSettings.MenuAfterGame names them) and
/// wakes when MainMenuManager first shows it.
/// </summary>
public static class SceneMenu
{
	/// <summary>
	/// Its Awake spawns the player that GuiManager and EntityManager cache in theirs, so it comes before them.
	/// </summary>
	public static EnemyBackdrop CreateBackdrop()
	{
		GameObject backdrop = Build.Object("EnemyBackdrop");
		// Dims the backdrop behind the menus' buttons: booth mode hides it in its attract loop and shows it again with
		// its buttons and when it leaves for the main menu.
		GameObject overlay = GuiObjects.Overlay(backdrop.transform, -8);
		return Build.Add<EnemyBackdrop>(backdrop,
			"playerPrefab", PlayerObjects.CreatePrefab(),
			"overlay", overlay.GetComponent<Renderer>());
	}

	public static MainMenuManager CreateMenus()
	{
		TextAsset campaign = Build.Data("Campaign.xml");
		// The update button sits between the menu's buttons and the mouse speed button (centred as they are), and the
		// feedback status above the feedback buttons, clear of them.
		Menu menuMain = Menu<MenuMain>("updateButtonOffsetYFromBottom", 0.28f, "feedbackStatusY", 0.755f,
			// The feedback title and its info line above the mail field, one over the other (their defaults share a line).
			"feedbackTitleOffsetY", 0.12f, "feedbackInfoOffsetY", 0.05f);
		return Build.Add<MainMenuManager>(Build.Object("MainMenuManager"),
			"menuMain", menuMain,
			// The leaderboard goes under the sector list (room for all 7 sectors), the name field top right.
			"menuLevelsChoose", Menu<MenuLevelsChoose>("levelFile", campaign, "titleColor", Color.white,
				"scoresTitleY", 0.58f, "scoresSubtitleOffsetY", 0.05f, "scoreEntriesStartOffsetY", 0.025f,
				"scoresPlayerPlacementOffsetY", 0.21f,
				"nameTextFieldPositionOffsetX", 0.2f, "nameTextFieldWidth", 0.4f, "nameTextFieldPositionY", 0.08f),
			"menuShowcase", Menu<MenuShowcase>("entriesData", ShowcaseEntries(campaign), "titleColor", Color.white),
			// A round is timed: it leaves the tutorial out, which the round start's [Introduction] plays (its level 0).
			"menuTournamentSelection", Menu<MenuTournamentSelection>("levelFile", WithoutTutorial(campaign), "levelName", "Campaign"),
			// A one-line name field, the rules between it and [Start]; a page of ten results between the tournament's
			// title and the page buttons.
			"menuTournamentRoundStart", Menu<MenuTournamentRoundStart>(
				"introductionLevelFile", campaign, "introductionUseEndIndex", true, "introductionEndIndex", 0,
				"textFieldHeight", 0.07f, "rulesPositionY", 0.49f),
			"menuTournamentResults", Menu<MenuTournamentResults>(
				"namePosition", 0.16f, "fontSizeTextPart", 0.045f, "scoreStartY", 0.25f, "scoreOffsetY", 0.055f),
			"menuBestiary", Menu<MenuBestiary>(
				"cagePrefab", CreateCagePrefab(),
				"bestiaryDataFile", Build.Data("Bestiary.xml"),
				"ignoreEnemies", new EnemyCreator[0],
				"cageAreaScreenCenterY", 0.5f,
				"cageAreaScreenHeight", 0.66f,
				"cageAreaWidthOffset", 0.05f,
				"cageAreaOffset", new Vector2(0.04f, 0.08f)),
			"menuCalibrateMouseSpeed", Menu<MenuCalibrateMouseSpeed>(),
			"menuBoothModeConfig", Menu<MenuBoothModeConfig>(),
			"menuBoothMode", Menu<MenuBoothMode>(),
			"startingMenu", menuMain);
	}

	/// <summary>
	/// The campaign without its special (tutorial) levels, under the campaign's name.
	/// </summary>
	static TextAsset WithoutTutorial(TextAsset campaign)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(campaign.text);
		XmlNode level;
		while ((level = document.SelectSingleNode("//level[@special]")) != null) {
			level.ParentNode.RemoveChild(level);
		}
		TextAsset levels = new TextAsset(document.OuterXml);
		levels.name = campaign.name;
		return levels;
	}

	/// <summary>
	/// Two entries over the campaign: its first sector with the introduction help, and the rest from the second sector.
	/// </summary>
	static System.Array ShowcaseEntries(TextAsset campaign)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(campaign.text);
		int firstSectorLevels = document.DocumentElement.SelectNodes("sector")[0].SelectNodes("level").Count;
		System.Type entry = typeof(MenuShowcase).GetNestedType("Entry", BindingFlags.NonPublic);
		return Build.Items(entry,
			ShowcaseEntry(entry, "MenuShowcase.FirstSector", campaign, 0, firstSectorLevels - 1, true),
			ShowcaseEntry(entry, "MenuShowcase.SecondSector", campaign, firstSectorLevels, null, false));
	}

	static object ShowcaseEntry(System.Type entryType, string labelKey, TextAsset levelFile, int startIndex, int? endIndex, bool showIntroductionHelp)
	{
		return Build.New(entryType,
			"visibility", System.Enum.Parse(entryType.GetField("visibility").FieldType, "AllBuilds"),
			"labelKey", labelKey,
			"levelFile", levelFile,
			"startIndex", startIndex,
			"useEndIndex", endIndex.HasValue,
			"endIndex", endIndex ?? 0,
			"showIntroductionHelp", showIntroductionHelp);
	}

	/// <summary>
	/// A cage: its frame is reshaped to the area it gets, its enemies live inside.
	/// </summary>
	static MenuBestiaryCage CreateCagePrefab()
	{
		GameObject cage = Build.Prefab("MenuBestiaryCage");
		GameObject frame = GuiObjects.Child("Frame", cage.transform);
		ShapePolygon shape = Build.Polygon(frame, GuiObjects.Rectangle(0, 0, 1, 1), Color.white, new Color(1, 1, 1, 0.05f), PointType.Ignore, true);
		return Build.Add<MenuBestiaryCage>(cage, "shape", shape, "titleOffset", new Vector2(0, -0.005f));
	}
}
