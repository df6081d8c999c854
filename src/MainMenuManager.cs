/*
 * Drives the main menu scene: holds every menu, shows one at a time and always shows the cursor.
 * Awake stops the GUI and picks the first menu. That is the menu named in
 * GameSettings.MenuAfterGame, which is read once and cleared; failing that, the booth config menu
 * in booth builds, or else startingMenu. The public Switch methods change the visible menu,
 * SwitchToGame loads the "Game" scene, and Quit keeps calling Application.Quit every frame until
 * the application exits.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainMenuManager : SingletonMonoBehaviour<MainMenuManager>
{
    [SerializeField]
    private Menu menuMain;

    [SerializeField]
    private MenuLevelsChoose menuLevelsChoose;

    [SerializeField]
    private MenuShowcase menuShowcase;

    [SerializeField]
    private Menu menuTournamentSelection;

    [SerializeField]
    private Menu menuTournamentRoundStart;

    [SerializeField]
    private Menu menuTournamentResults;

    [SerializeField]
    private Menu menuBestiary;

    [SerializeField]
    private MenuCalibrateMouseSpeed menuCalibrateMouseSpeed;

    [SerializeField]
    private Menu menuBoothModeConfig;

    [SerializeField]
    private MenuBoothMode menuBoothMode;

    /// <summary>
    /// Not part of menues itself, so it must reference one of the listed menus, or Awake leaves
    /// every menu hidden.
    /// </summary>
    [SerializeField]
    private Menu startingMenu;

    private List<Menu> menues;
    private Settings settings;

    private void Awake()
    {
        settings = PersistentSingletonMonoBehaviour<Settings>.Instance;

        SingletonMonoBehaviour<GuiManager>.Instance.Stopped = true;
        menues = new List<Menu> { menuMain,
                                  menuLevelsChoose,
                                  menuShowcase,
                                  menuTournamentSelection,
                                  menuTournamentRoundStart,
                                  menuTournamentResults,
                                  menuBestiary,
                                  menuCalibrateMouseSpeed,
                                  menuBoothModeConfig,
                                  menuBoothMode, };

        GameSettings gameSettings = PersistentSingletonMonoBehaviour<GameSettings>.Instance;
        string targetMenu = gameSettings.MenuAfterGame;
        // Cleared right after reading, so the requested menu is used once and a later load of this
        // scene falls back to the default.
        gameSettings.MenuAfterGame = null;
        if (targetMenu == null) {
            SwitchToMenu(PersistentSingletonMonoBehaviour<BuildInfo>.Instance.BoothBuild ? menuBoothModeConfig : startingMenu);
        }
        else {
            // Matches on the menu's GameObject name; First throws InvalidOperationException if no
            // listed menu has that name.
            SwitchToMenu(menues.First(menu => menu.name == targetMenu));
        }

        //required to get the concentric cursor crosshair back after player died
        Screen.lockCursor = false;
    }

    private void SwitchToMenu(Menu targetMenu)
    {
        foreach (Menu menu in menues) {
            menu.gameObject.SetActive(menu == targetMenu);
        }
        Screen.showCursor = true;
    }
    
    public void SwitchToMainMenu()
    {
        // While the BoothMode setting is on, going "back to main" lands on the booth mode menu
        // instead.
        if (settings.BoothMode) {
            SwitchToBoothMode();
        }
        else {
            SwitchToMenu(menuMain);
        }
    }

    public void SwitchToLevelsChooseMenu()
    {
        // When ImmediateStart returns true the levels menu is not shown and the current menu stays
        // visible.
        if (!menuLevelsChoose.ImmediateStart()) {
            SwitchToMenu(menuLevelsChoose);
        }
    }

    public void SwitchToShowcaseMenu()
    {
        SwitchToMenu(menuShowcase);
    }

    public void SwitchToTournamentSelectionMenu()
    {
        SwitchToMenu(menuTournamentSelection);
    }

    public void SwitchToTournamentRoundStartMenu()
    {
        SwitchToMenu(menuTournamentRoundStart);
    }

    public void SwitchToTournamentResults()
    {
        SwitchToMenu(menuTournamentResults);
    }

    public void SwitchToBestiaryMenu()
    {
        SwitchToMenu(menuBestiary);
    }

    public void SwitchToCalibrateMouseSpeed(Action afterMenuAction = null)
    {
        // Passing nothing stores null, which replaces any callback left by an earlier call.
        menuCalibrateMouseSpeed.AfterMenuAction = afterMenuAction;
        SwitchToMenu(menuCalibrateMouseSpeed);
    }

    public void SwitchToBoothModeConfig()
    {
        SwitchToMenu(menuBoothModeConfig);
    }

    public void SwitchToBoothMode()
    {
        SwitchToMenu(menuBoothMode);
    }

    public void SwitchToGame()
    {
        Application.LoadLevel("Game");
    }

    public void Quit()
    {
        StartCoroutine(QuitCoroutine());
    }

    private IEnumerator QuitCoroutine()
    {
        // Application.Quit is ignored in the Unity editor, so there this loop keeps running every
        // frame.
        while (true) {
            Application.Quit();
            yield return null;
        }
    }

    public bool ShowcaseMenuHasOptions {
        get { return menuShowcase.HasOptions; }
    }

    public MenuLevelsChoose MenuLevelsChoose {
        get { return menuLevelsChoose; }
    }

    public MenuBoothMode MenuBoothMode {
        get { return menuBoothMode; }
    }
}
