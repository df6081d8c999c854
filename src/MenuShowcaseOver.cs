/*
 * Shows the screen at the end of a showcase run: a title, a score message, and buttons to go back
 * to the main menu, replay the current level, or restart from the showcase's start index. Awake
 * caches the manager singletons, OnEnable starts the game-over music and subscribes to screen size
 * changes, and Start creates the buttons. The restart-level button exists only when the game is
 * not finished, and it is placed by hand between the two corner buttons. A screen size change only
 * raises a flag, and LateUpdate recomputes that position once for the flagged frame. Score is only
 * read here, in OnGUI.
 */
using UnityEngine;

/// <summary>
/// Menu which displays score and other information when a showcase is finished.
/// </summary>
public class MenuShowcaseOver : Menu
{
    #region Fields
    [SerializeField]
    private Color textColor = Color.white;
    [SerializeField]
    private float fontSizeTitle = 0.12f;
    [SerializeField]
    private float titlePositionY = 0.01f;
    [SerializeField]
    private float fontSizeMessage = 0.06f;
    [SerializeField]
    private float messagePositionY = 0.5f;

    [SerializeField]
    private float fontSizeButtons = 0.045f;
    [SerializeField]
    private float buttonsOffsetFromBorder = 0.05f;

    /// <summary>
    /// Gets or sets the score.
    /// </summary>
    /// <value>The score.</value>
    public int Score { get; set; }

    private IngameMenuManager ingameMenuManager;
    private LevelManager levelManager;
    private GameSettings gameSettings;
    /// <summary>
    /// Kept so the restart-level button can be placed from the other two buttons' rects;
    /// buttonRestartLevel stays null when the game was finished.
    /// </summary>
    private GuiButton buttonBackToMenu;
    private GuiButton buttonRestartLevel;
    private GuiButton buttonRestartAll;
    /// <summary>
    /// Set by screen size change events and cleared in LateUpdate after the restart-level button
    /// has been moved.
    /// </summary>
    private bool resetButtonPosition;
    #endregion

    #region Unity callbacks
    protected override void Awake()
    {
        base.Awake();
        ingameMenuManager = IngameMenuManager.Instance;
        levelManager = LevelManager.Instance;
        gameSettings = GameSettings.Instance;
    }

    private void OnEnable()
    {
        MusicPlayer.Instance.PlayGameOver();
        // Subscribed here and removed in OnDisable, so the handler runs only while the menu is
        // enabled and each enable adds one subscription.
        screenManager.EventScreenSizeChanged += OnScreenSizeChanged;
    }

    private void OnDisable()
    {
        screenManager.EventScreenSizeChanged -= OnScreenSizeChanged;
    }

    private void Start()
    {
        buttonBackToMenu = AddButton("MenuShowcaseOver.BackToMenu", 0, new Vector2(buttonsOffsetFromBorder, 1 - buttonsOffsetFromBorder), UnityHelper.AnchorLowerLeft, fontSizeButtons, OnBackToMenu);
        if (!levelManager.FinishedGame)
        {
            // Created at zero because ResetManuallyPositionedButtons sets its absolute position
            // once both corner buttons exist.
            buttonRestartLevel = AddButton("MenuShowcaseOver.RestartLevel", 0, Vector2.zero, UnityHelper.AnchorLowerCenter, fontSizeButtons, OnRestartLevel);
        }
        buttonRestartAll = AddButton("MenuShowcaseOver.RestartAll", 1, new Vector2(-buttonsOffsetFromBorder, 1 - buttonsOffsetFromBorder), UnityHelper.AnchorLowerRight, fontSizeButtons, OnRestartAll);
        // Must run after both corner buttons are added, since it reads their rects.
        ResetManuallyPositionedButtons();
    }

    private void OnScreenSizeChanged()
    {
        resetButtonPosition = true;
    }

    private void ResetManuallyPositionedButtons()
    {
        // There is nothing to place when the game was finished and no restart-level button was
        // made.
        if (buttonRestartLevel == null)
        {
            return;
        }
        // The button is anchored lower centre, so it goes at the midpoint of the gap, level with
        // the back button's bottom. For example, a back button ending at x 200 and a restart-all
        // button starting at x 600 put it at x 400.
        float y = buttonBackToMenu.GuiRect.yMax;
        float left = buttonBackToMenu.GuiRect.xMax;
        float right = buttonRestartAll.GuiRect.xMin;
        buttonRestartLevel.PositionAbsolute = new Vector2((left + right) / 2, y);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ingameMenuManager.SwitchToMainMenu();
        }
    }

    private void LateUpdate()
    {
        // The move is deferred to here so that it runs once per frame after a size change was
        // flagged, however many events came in.
        if (resetButtonPosition)
        {
            ResetManuallyPositionedButtons();
            resetButtonPosition = false;
        }
    }

    private void OnGUI()
    {
        UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
        ShowTextLocalized("MenuShowcaseOver.Title", new Vector2(Screen.width / 2.0f, titlePositionY * screenManager.UIScaling),
                          UnityHelper.AnchorUpperCenter, textColor, TextAlignment.Left);
        // Levels played in this run: current level index minus TargetLevelIndex, plus one. For
        // example, TargetLevelIndex 2 and current index 4 give 3. It is only used in the
        // unfinished message.
        int levelCount = levelManager.CurrentLevelData.LevelIndex + 1 - gameSettings.TargetLevelIndex;
        UnityHelper.SetFont(visualSettings.FontDefault, fontSizeMessage);
        string message;
        if (levelManager.FinishedGame)
        {
            message = Get("MenuShowcaseOver.MessageFinished", Score);
        }
        else
        {
            message = Get("MenuShowcaseOver.MessageNormal", Score, levelCount);
        }
        UnityHelper.ShowText(message, new Vector2(Screen.width / 2.0f, messagePositionY * screenManager.UIScaling),
                             UnityHelper.AnchorCenter, textColor, TextAlignment.Center, false, false);
    }
    #endregion

    #region Menu methods
    private void OnBackToMenu(GuiButton button)
    {
        ingameMenuManager.SwitchToMainMenu();
    }
    private void OnRestartLevel(GuiButton button)
    {
        // Reloads the game at the level index being played when the run ended.
        ingameMenuManager.SwitchToGameLevels(levelManager.CurrentLevelData.LevelIndex);
    }
    private void OnRestartAll(GuiButton button)
    {
        // Restarts from the showcase's start index.
        ingameMenuManager.SwitchToGameLevels(gameSettings.ShowcaseStartLevelIndex);
    }
    #endregion
}
