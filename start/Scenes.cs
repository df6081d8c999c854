using UnityEngine;

/// <summary>
/// Registers the scene set-ups with the engine: "Menu" (the main menu over a backdrop of enemies) and "Game" (a level
/// plays). Awake runs for the created objects in creation order once a set-up returns, so each set-up creates the
/// objects whose Awake others rely on first: the camera before the player's controls, the player before GuiManager,
/// EntityManager and the round's managers.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Menu", CreateMenu);
		Engine.RegisterScene("Game", CreateGame);
	}

	static void CreateMenu()
	{
		SceneCommon.CreatePersistentSingletons();
		SceneCommon.CreateCamera();
		SceneCommon.CreateSettingsAndServices();
		SceneMenu.CreateBackdrop();
		GuiObjects.Create(false);
		SceneCommon.CreateEntityManagers();
		SceneCommon.CreateServerManagers();
		SceneMenu.CreateMenus();
		Backgrounds.Create("Menu");
	}

	static void CreateGame()
	{
		SceneCommon.CreatePersistentSingletons();
		SceneCommon.CreateCamera();
		SceneCommon.CreateSettingsAndServices();
		PlayerObjects.Create();
		GuiObjects.Create(true);
		SceneCommon.CreateEntityManagers();
		SceneCommon.CreateServerManagers();
		SceneGame.CreateRoundManagers();
		SceneGame.CreateMenus();
		Backgrounds.Create("Game");
	}
}
