/*
 * Runs the in-game menus, keeping at most one of them active and showing the mouse cursor exactly
 * while one is up. Pause and quit confirmation stop the GUI and show the overlay. The game-over
 * menus instead clear the GUI, hide the overlay and set the distance-blocking flag on every
 * Player. SwitchBackToGame undoes the stop, the overlay and the flag and hides all menus, while
 * the remaining actions leave the scene by loading another level.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameMenuManager : SingletonMonoBehaviour<IngameMenuManager>
{
    [SerializeField]
    private GameObject overlay;

    [SerializeField]
    private Menu menuPause;

    [SerializeField]
    private Menu menuQuitConfirmation;

    [SerializeField]
    private MenuShowcaseOver menuShowcaseOver;

    [SerializeField]
    private MenuSectorOver menuSectorOver;

    [SerializeField]
    private MenuGameOverTournament menuGameOverTournament;

    private List<Menu> menues;
    private GuiManager guiManager;

    /// <summary>
    /// Written only by SwitchToMenu; RefreshMouseCursorState reads it.
    /// </summary>
    public bool AnyMenuShowing { get; private set; }

    private void Awake()
    {
        guiManager = GuiManager.Instance;
        menues = new List<Menu> { menuPause,
                                  menuQuitConfirmation,
                                  menuShowcaseOver,
                                  menuSectorOver,
                                  menuGameOverTournament, };
        // The scene starts with every menu hidden and the cursor hidden.
        SwitchToMenu(null);
    }

    private void SwitchToMenu(Menu targetMenu)
    {
        foreach (Menu menu in menues) {
            // Only the target stays active; passing null deactivates every listed menu.
            menu.gameObject.SetActive(menu == targetMenu);
        }
        AnyMenuShowing = targetMenu != null;
        RefreshMouseCursorState();
    }

    #region Queries

    public bool PauseShowing {
        // Uses activeInHierarchy, so this also reads false while a parent object is inactive.
        get { return menuPause.gameObject.activeInHierarchy; }
    }

    public bool QuitConfirmationShowing {
        get { return menuQuitConfirmation.gameObject.activeInHierarchy; }
    }

    #endregion Queries

    #region Actions

    public void SwitchToPause()
    {
        guiManager.Stopped = true;
        ShowOverlay = true;
        // Unlocks the cursor so the cursor that SwitchToMenu shows can move over the menu.
        Screen.lockCursor = false;
        SwitchToMenu(menuPause);
    }

    public void SwitchToQuitConfirmation()
    {
        guiManager.Stopped = true;
        ShowOverlay = true;
        Screen.lockCursor = false;
        SwitchToMenu(menuQuitConfirmation);
    }

    public void SwitchToShowcaseOver(int score)
    {
        PrepareForGameOverMenu();
        menuShowcaseOver.Score = score;
        SwitchToMenu(menuShowcaseOver);
    }

    public void SwitchToSectorOver()
    {
        PrepareForGameOverMenu();
        SwitchToMenu(menuSectorOver);
    }

    public void SwitchToGameOverTournament(string playerName, int score, GameOverReason reason)
    {
        PrepareForGameOverMenu();
        menuGameOverTournament.PlayerName = playerName;
        menuGameOverTournament.Score = score;
        menuGameOverTournament.EndingReason = reason;
        SwitchToMenu(menuGameOverTournament);
    }

    private void PrepareForGameOverMenu()
    {
        // Clears the GUI before stopping it, so no in-game GUI stays behind the game-over menu.
        guiManager.Clear();
        guiManager.Stopped = true;

        ShowOverlay = false;
        Screen.lockCursor = false;

        // Only Players that exist at this moment get the flag; Players created later keep their
        // own value.
        SetDistanceBlockingMenuOpen(true);
    }

    public void SwitchBackToGame()
    {
        // Clears the flag set by PrepareForGameOverMenu; the cursor is not locked again here.
        SetDistanceBlockingMenuOpen(false);

        guiManager.Stopped = false;

        ShowOverlay = false;
        SwitchToMenu(null);
    }

    public void SwitchToMainMenu()
    {
        Application.LoadLevel("Menu");
    }

    public void SwitchToGameLevels(int levelIndex)
    {
        // The level index is stored on GameSettings before the "Game" scene is loaded.
        PersistentSingletonMonoBehaviour<GameSettings>.Instance.ReinitializeNormalLevel(levelIndex);
        Application.LoadLevel("Game");
    }

    public bool ShowOverlay {
        get { return overlay.activeSelf; }
        set { overlay.SetActive(value); }
    }

    #endregion Actions

    /// <summary>
    /// Public so other code can reapply the rule after changing the cursor itself.
    /// </summary>
    public void RefreshMouseCursorState()
    {
        Screen.showCursor = AnyMenuShowing;
    }

    private void SetDistanceBlockingMenuOpen(bool status)
    {
        // FindObjectsOfType searches the whole scene on every call and returns only active
        // objects.
        foreach (Player player in FindObjectsOfType<Player>()) {
            player.DistanceBlockingMenuOpen = status;
        }
    }
}
