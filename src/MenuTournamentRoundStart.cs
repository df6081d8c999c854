/*
 * Lets a player type a name and start a tournament round, or play an introduction level instead.
 * Start adds the back and start buttons and, if enabled, the introduction button. OnGUI draws the
 * texts and the name field, keeps focus on the field while it is empty, and shows the rules with
 * the current tournament's play time. OnStart trims the name and starts a round only when the name
 * is not empty. In a special showcase build, Left Shift plus Space starts a round with a null
 * name. Each game start stores this menu's name in MenuAfterGame before switching to the game.
 */
using System;
using UnityEngine;

/// <summary>
/// The main menu which is displayed before beginning a new tournament round.
/// </summary>
public class MenuTournamentRoundStart : Menu
{
    #region Fields
    [SerializeField]
    private Color textColor = Color.white;
    [SerializeField]
    private float fontSizeTitle = 0.12f;
    [SerializeField]
    private float titlePositionY = 0.01f;
    [SerializeField]
    private float fontSizeTextPart = 0.06f;
    [SerializeField]
    private float messagePositionY = 0.3f;
    [SerializeField]
    private float textFieldPositionY = 0.4f;
    [SerializeField]
    private float textFieldWidth = 0.5f;
    [SerializeField]
    private float textFieldHeight = 0.5f;
    [SerializeField]
    private float startButtonPositionY = 0.6f;
    [SerializeField]
    private float introductionButtonPositionY = 0.7f;
    [SerializeField]
    private float rulesPositionY = 0.7f;

    [SerializeField]
    private float fontSizeStartButton = 0.06f;
    [SerializeField]
    private float fontSizeIntroductionButton = 0.06f;
    [SerializeField]
    private float fontSizeButtons = 0.045f;
    [SerializeField]
    private float buttonsOffsetFromBorder = 0.05f;
    /// <summary>
    /// When false, the introduction button is never added and the introduction fields below go
    /// unused.
    /// </summary>
    [SerializeField]
    private bool showIntroductionButton = true;

    /// <summary>
    /// The text asset of the level which should be displayed when the player clicks on introduction.
    /// </summary>
    [SerializeField]
    private TextAsset introductionLevelFile;
    /// <summary>
    /// The start index of the levelFile.
    /// </summary>
    [SerializeField]
    private int introductionStartIndex;
    /// <summary>
    /// Whether to limit the levelFile to an ending index.
    /// </summary>
    [SerializeField]
    private bool introductionUseEndIndex;
    /// <summary>
    /// The end index of the levelFile.
    /// </summary>
    [SerializeField]
    private int introductionEndIndex;

    private MainMenuManager mainMenuManager;
    private TournamentManager tournamentManager;
    private GameSettings gameSettings;
    /// <summary>
    /// Bound to the text field in OnGUI and emptied each time the menu is enabled.
    /// </summary>
    private string playerName;
    #endregion

    #region Unity callbacks
    protected override void Awake()
    {
        base.Awake();
        mainMenuManager = MainMenuManager.Instance;
        tournamentManager = TournamentManager.Instance;
        gameSettings = GameSettings.Instance;
    }

    private void OnEnable()
    {
        // Clears any name typed during an earlier visit.
        playerName = string.Empty;
    }

    private void Start()
    {
        AddButton("MenuTournamentRoundStart.Back", 0.5f, new Vector2(0, 1 - buttonsOffsetFromBorder),
                  UnityHelper.AnchorLowerCenter, fontSizeButtons, OnBackToMenu);
        AddButton("MenuTournamentRoundStart.Start", 0.5f, new Vector2(0, startButtonPositionY),
                  UnityHelper.AnchorUpperCenter, fontSizeStartButton, OnStart);
        if (showIntroductionButton)
        {
            AddButton("MenuTournamentRoundStart.Introduction", 0.5f, new Vector2(0, introductionButtonPositionY),
                      UnityHelper.AnchorUpperCenter, fontSizeIntroductionButton, OnIntroductionFirst);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            mainMenuManager.SwitchToTournamentSelectionMenu();
        }
        // Works only in the special showcase build. GetKeyDown on Space fires once per press while
        // Left Shift is held.
        if (BuildInfo.Instance.SpecialShowcaseBuild &&
            Input.GetKey(KeyCode.LeftShift) &&
            Input.GetKeyDown(KeyCode.Space))
        {
            StartWithoutName();
        }
    }

    private void OnGUI()
    {
        UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
        ShowTextLocalized("MenuTournamentRoundStart.Title", new Vector2(Screen.width / 2.0f, titlePositionY * screenManager.UIScaling),
                          UnityHelper.AnchorUpperCenter, textColor, TextAlignment.Left);
        UnityHelper.SetFont(visualSettings.FontDefault, fontSizeTextPart);
        ShowTextLocalized("MenuTournamentRoundStart.Message", new Vector2(Screen.width/2.0f, messagePositionY * screenManager.UIScaling),
                          UnityHelper.AnchorUpperCenter, textColor, TextAlignment.Center);
        // Field size and vertical position scale with UIScaling, and x centres the field. For
        // example, a width of 400 on a 1200-pixel screen gives x = 400.
        Rect textRect = new Rect();
        textRect.width = textFieldWidth * screenManager.UIScaling;
        textRect.height = textFieldHeight * screenManager.UIScaling;
        textRect.x = Screen.width/2.0f - textRect.width/2.0f;
        textRect.y = textFieldPositionY * screenManager.UIScaling;

        // Pressing Return clears keyboard control, so the text field stops taking typed input.
        if (Event.current.keyCode == KeyCode.Return)
        {
            GUIUtility.keyboardControl = 0;
        }
        // This changes the shared skin's text field style, so it affects every text field drawn
        // with this skin.
        GUI.skin.textField.alignment = TextAnchor.MiddleCenter;
        // The name lets FocusControl below find this field.
        GUI.SetNextControlName("PlayerNameTextField");
        playerName = GUI.TextField(textRect, playerName);
        // While the name is empty, the field is refocused on every OnGUI call. This also takes
        // focus back right after Return cleared it.
        if (playerName.Length == 0)
        {
            GUI.FocusControl("PlayerNameTextField");
        }
        // The rules text is filled with the current tournament's play time string.
        string rulesText = Get("MenuTournamentRoundStart.Rules", tournamentManager.CurrentTournament.PlayTimeString);
        UnityHelper.ShowText(rulesText, new Vector2(Screen.width / 2.0f, rulesPositionY * screenManager.UIScaling),
                             UnityHelper.AnchorUpperCenter, textColor, TextAlignment.Center, false, false);
    }
    #endregion

    #region Menu events
    private void OnStart(GuiButton button)
    {
        // The trimmed value is stored back, so a name of only spaces becomes empty and nothing
        // starts.
        playerName = playerName.Trim();
        if (playerName == string.Empty)
        {
            return;
        }
        gameSettings.MenuAfterGame = name;
        tournamentManager.StartTournamentRound(playerName);
        mainMenuManager.SwitchToGame();
    }

    private void StartWithoutName()
    {
        gameSettings.MenuAfterGame = name;
        // Starts the round with a null player name, skipping the name field and its empty check.
        tournamentManager.StartTournamentRound(null);
        mainMenuManager.SwitchToGame();
    }

    private void OnIntroductionFirst(GuiButton button)
    {
        // A null end is passed when introductionUseEndIndex is off; otherwise introductionEndIndex
        // is passed.
        int? end = introductionUseEndIndex ? new int?(introductionEndIndex) : null;
        gameSettings.MenuAfterGame = name;
        // The last argument is passed as true here, whereas MenuShowcase passes each entry's
        // showIntroductionHelp in that position.
        gameSettings.InitializeShowcaseLevel(introductionLevelFile.name, introductionLevelFile.text,
                                             introductionStartIndex, end, true);
        gameSettings.MenuAfterGame = name;
        mainMenuManager.SwitchToGame();
    }

    private void OnBackToMenu(GuiButton button)
    {
        mainMenuManager.SwitchToTournamentSelectionMenu();
    }
    #endregion
}
