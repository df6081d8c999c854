/*
 * Shows a menu that starts booth mode either with or without internet. Awake fetches the main menu
 * manager and its booth-mode object and adds a Back button at the bottom. Start then stacks the
 * two start buttons under menuButtonsStartY, and OnGUI draws the title and an info line that
 * includes the booth mode's exit click count. Picking either button unlocks everything in the
 * persistent player data, writes the booth-mode flags into Settings and only then switches the
 * main menu into booth mode.
 */
using System;
using UnityEngine;

public class MenuBoothModeConfig : Menu
  {
    #region Fields

    [SerializeField] private float fontSizeTitle = .12f;
    [SerializeField] private float titlePositionY = .01f;
    [SerializeField] private Color titleColor = Color.white;

    [SerializeField] private float menuButtonsStartY = .4f;
    [SerializeField] private float menuButtonsOffsetY = .1f;
    [SerializeField] private float fontSizeButtons = .045f;
    [SerializeField] private float buttonsOffsetFromBorder = .05f;

    private MainMenuManager mainMenuManager;
    private MenuBoothMode menuBoothMode;

    #endregion

    #region Properties

    public Action AfterMenuAction
    { get; set; }

    #endregion

    #region Methods

    protected override void Awake()
    {
      base.Awake();

      mainMenuManager = MainMenuManager.Instance;
      menuBoothMode = mainMenuManager.MenuBoothMode;

      // With the default offset of .05 this is y = .95, anchored at the button's lower center, so
      // the button sits just above the bottom border.
      AddButton("Menu.Back", .5f, new Vector2(0, 1 - buttonsOffsetFromBorder), UnityHelper.AnchorLowerCenter,
        fontSizeButtons, OnBack);
    }

    void Start()
    {
      // Counting starts at 1, so the first button is one step below the start: .4 + .1 × 1 = .5,
      // and the second is at .6.
      int index = 1;

      AddButton("MenuBoothModeConfig.WithInternet", .5f, new Vector2(0, menuButtonsStartY + menuButtonsOffsetY * index),
          UnityHelper.AnchorUpperCenter, fontSizeButtons, button => { StartBoothMode(true); });
      index++;

      AddButton("MenuBoothModeConfig.WithoutInternet", .5f, new Vector2(0, menuButtonsStartY + menuButtonsOffsetY * index),
          UnityHelper.AnchorUpperCenter, fontSizeButtons, button => { StartBoothMode(false); });
    }

    void OnGUI()
    {
      UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
      ShowTextLocalized("MenuBoothModeConfig.Title", new Vector2(Screen.width / 2f, titlePositionY * screenManager.UIScaling),
        UnityHelper.AnchorUpperCenter, titleColor, TextAlignment.Left);

      UnityHelper.SetFont(visualSettings.FontDefault, fontSizeButtons);
      // Uses slot 3 (.4 + .1 × 3 = .7), the next free position under the two buttons, and scales
      // it by UIScaling just like the title.
      UnityHelper.ShowText(languageManager.Get("MenuBoothModeConfig.Info", menuBoothMode.ExitClickCountNeeded),
          new Vector2(Screen.width / 2f, (menuButtonsStartY + menuButtonsOffsetY * 3) * screenManager.UIScaling),
          UnityHelper.AnchorUpperCenter, Color.white, TextAlignment.Center, shadow: false);
    }

    private void OnBack(GuiButton button)
    {
      mainMenuManager.SwitchToMainMenu();
    }

    /// <summary>
    /// Both Settings flags are written before SwitchToBoothMode is called, so they already hold the
    /// chosen values when the switch runs.
    /// </summary>
    private void StartBoothMode(bool internetActive)
    {
      PersistentPlayerData persistentPlayerData = PersistentPlayerData.Instance;
      persistentPlayerData.UnlockEverything();

      Settings settings = Settings.Instance;
      settings.BoothMode = true;
      settings.InternetActiveMode = internetActive;

      mainMenuManager.SwitchToBoothMode();
    }

    #endregion
  }
