/*
 * Shows the game-over screen for a tournament run. Score, EndingReason and PlayerName are read on
 * every OnGUI pass, so the caller has to set them for the message to be right. OnEnable starts the
 * tournament-over music. The Back button and Escape both return to the main menu through the
 * ingame menu manager.
 */
using UnityEngine;

  public class MenuGameOverTournament : Menu
  {
    #region Fields

    [SerializeField] private Color textColor = Color.white;

    [SerializeField] private float fontSizeTitle = .12f;
    [SerializeField] private float titlePositionY = .01f;

    [SerializeField] private float fontSizeMessage = .06f;
    [SerializeField] private float messagePositionY = .5f;

    [SerializeField] private float fontSizeButtons = .045f;
    [SerializeField] private float buttonsOffsetFromBorder = .05f;

    private IngameMenuManager ingameMenuManager;
    private LevelManager levelManager;

    #endregion

    #region Properties

    public int Score { get; set; }
    public GameOverReason EndingReason { get; set; }
    public string PlayerName { get; set; }

    #endregion

    #region Methods

    protected override void Awake()
    {
      base.Awake();

      ingameMenuManager = IngameMenuManager.Instance;
      levelManager = LevelManager.Instance;
    }

    void OnEnable()
    {
      MusicPlayer.Instance.PlayTournamentOver();
    }

    void Start()
    {
      AddButton("MenuGameOverTournament.BackToMenu", .5f, new Vector2(0, 1 - buttonsOffsetFromBorder),
          UnityHelper.AnchorLowerCenter, fontSizeButtons, OnBackToMenu);
    }

    void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
        ingameMenuManager.SwitchToMainMenu();
    }

    void OnGUI()
    {
      UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
      ShowTextLocalized("MenuGameOverTournament.Title", new Vector2(Screen.width / 2f, titlePositionY * screenManager.UIScaling),
        UnityHelper.AnchorUpperCenter, textColor, TextAlignment.Left);

      // LevelIndex is zero-based; the current level counts as completed only when the game was finished.
      var completedLevelCount = levelManager.CurrentLevelData.LevelIndex + (EndingReason == GameOverReason.Finished ? 1 : 0);
      var levelCount = levelManager.LevelCount;

      UnityHelper.SetFont(visualSettings.FontDefault, fontSizeMessage);
      // The localization key is built from the enum name, so Finished gives
      // "MenuGameOverTournament.MessageFinished". With LevelIndex 2 and Finished, the text
      // receives the name, the score, 3 and the level count.
      string msg = Get("MenuGameOverTournament.Message" + EndingReason,
        PlayerName, Score, completedLevelCount, levelCount);
      // A Quit ending leaves out the come-back-later paragraph, while every other reason appends
      // it after a blank line.
      if (EndingReason != GameOverReason.Quit)
        msg += "\n\n" + Get("MenuGameOverTournament.ComeBackLater");

      // Centered both ways at y = .5 × UIScaling, so the whole message grows around the middle of
      // the screen.
      UnityHelper.ShowText(msg, new Vector2(Screen.width / 2f, messagePositionY * screenManager.UIScaling),
          UnityHelper.AnchorCenter, textColor, TextAlignment.Center, shadow: false);
    }

    private void OnBackToMenu(GuiButton button)
    {
      ingameMenuManager.SwitchToMainMenu();
    }

    #endregion
  }
