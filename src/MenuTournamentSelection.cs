/*
 * Lets the player browse the stored tournaments, create a new one, and go on to its results or to
 * a new round. A child object groups the buttons that act on the current tournament, and
 * SetTournament activates it only while a current tournament exists. Start lays out the rows from
 * the top down, adding contentOffsetY per row, and selects the last tournament if none is current.
 * OnGUI draws the name field to the left of the New button and two info lines for the current
 * tournament. Previous and Next wrap around the list, and Ctrl+Shift+Delete removes the current
 * tournament.
 */
using System;
using UnityEngine;

/// <summary>
/// The menu where the player can select the tournament.
/// </summary>
public class MenuTournamentSelection : Menu
{
    #region Fields
    /// <summary>
    /// levelFile, levelName and playTime are passed unchanged to each tournament created here.
    /// </summary>
    [SerializeField]
    private TextAsset levelFile;
    [SerializeField]
    private string levelName;
    [SerializeField]
    private float playTime = 300;
    [SerializeField]
    private float fontSizeTitle = 0.12f;
    [SerializeField]
    private float titlePositionY = 0.01f;
    [SerializeField]
    private Color color = Color.white;
    [SerializeField]
    private float contentStartY = 0.1f;
    [SerializeField]
    private float contentOffsetY = 0.1f;
    [SerializeField]
    private float contentSpaceOffsetY = 0.1f;

    [SerializeField]
    private float fontSizeButtons = 0.05f;
    [SerializeField]
    private float buttonsOffsetFromBorder = 0.05f;

    private MainMenuManager mainMenuManager;
    private TournamentManager tournamentManager;
    /// <summary>
    /// Parent of the start-round, previous, results and next buttons, so that SetTournament can
    /// hide or show them together.
    /// </summary>
    private Transform currentTournamentButtons;
    /// <summary>
    /// Pixel y positions of the two info lines, computed once in Start from UIScaling.
    /// </summary>
    private float infoLine1Y;
    private float infoLine2Y;
    private string newTournamentName;
    private GuiButton newTournamentButton;
    #endregion

    #region Unity callbacks
    protected override void Awake()
    {
        base.Awake();
        mainMenuManager = MainMenuManager.Instance;
        tournamentManager = TournamentManager.Instance;
        // Made in Awake so it exists before Start passes it as the parent of the tournament
        // buttons.
        currentTournamentButtons = new GameObject("currentTournamentButtons").transform;
        currentTournamentButtons.transform.parent = transform;
    }

    private void OnEnable()
    {
        newTournamentName = string.Empty;
    }

    private void Start()
    {
        AddButton("Menu.Back", 0.5f, new Vector2(0, 1 - buttonsOffsetFromBorder),
                  UnityHelper.AnchorLowerCenter, fontSizeButtons, OnBack);

        // With the defaults, rows sit at 0.1 and 0.2 (info lines), 0.3 (start round), 0.4
        // (previous, results, next) and 0.6 (new). The last gap adds contentSpaceOffsetY.
        float posY = contentStartY;
        infoLine1Y = posY * screenManager.UIScaling;
        posY += contentOffsetY;
        infoLine2Y = posY * screenManager.UIScaling;
        posY += contentOffsetY;
        AddButton("MenuTournamentSelection.StartRound",  0.5f, new Vector2(0, posY), UnityHelper.AnchorUpperCenter, fontSizeButtons, OnClickedStartRound, currentTournamentButtons);
        posY += contentOffsetY;
        AddButton("MenuTournamentSelection.Previous", 0, new Vector2(buttonsOffsetFromBorder, posY), UnityHelper.AnchorUpperLeft, fontSizeButtons, OnClickedPrevious, currentTournamentButtons);
        AddButton("MenuTournamentSelection.ShowResults", 0.5f, new Vector2(0, posY), UnityHelper.AnchorUpperCenter, fontSizeButtons, OnClickedShowResults, currentTournamentButtons);
        AddButton("MenuTournamentSelection.Next", 1, new Vector2(-buttonsOffsetFromBorder, posY), UnityHelper.AnchorUpperRight, fontSizeButtons, OnClickedNext, currentTournamentButtons);
        posY += contentOffsetY + contentSpaceOffsetY;
        newTournamentButton = AddButton("MenuTournamentSelection.New", 0.5f, new Vector2(buttonsOffsetFromBorder, posY), UnityHelper.AnchorCenterLeft, fontSizeButtons, OnClickedCreateNewTournament);

        // Runs only when nothing is current and picks the last index; with no tournaments, this
        // passes -1 to SetCurrentTournament.
        if (tournamentManager.CurrentTournament == null)
        {
            SetTournament(tournamentManager.TournamentCount - 1);
        }
    }

    private void OnGUI()
    {
        UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
        ShowTextLocalized("MenuTournamentSelection.Title", new Vector2(Screen.width / 2.0f, titlePositionY * screenManager.UIScaling),
                          UnityHelper.AnchorUpperCenter, color, TextAlignment.Left);
        UnityHelper.SetFont(visualSettings.FontDefault, fontSizeButtons);
        // The field spans from the left margin to one margin before the New button, at the
        // button's height. For example, margin 0.05 at UIScaling 800 is 40 px, so a button
        // starting at x 500 gives a field from 40 to 460.
        Rect buttonRect = newTournamentButton.GuiRect;
        Rect textRect = new Rect();
        float offset = buttonsOffsetFromBorder*screenManager.UIScaling;
        textRect.xMin = offset;
        textRect.xMax = buttonRect.xMin - offset;
        textRect.yMin = buttonRect.yMin;
        textRect.yMax = buttonRect.yMax;
        GUI.skin.textField.alignment = TextAnchor.MiddleCenter;
        newTournamentName = GUI.TextField(textRect, newTournamentName);

        TournamentManager.Tournament tournament = tournamentManager.CurrentTournament;
        if (tournament != null)
        {
            string countText = Get("MenuTournamentSelection.ParticipantCount", tournament.EntriesCount);
            // The shown number is the 1-based index.
            string infoLine1 = string.Format("#{0} {1} ({2}), {3}", tournament.Index + 1, tournament.Title ,tournament.Date.ToShortDateString(), countText);
            UnityHelper.ShowText(infoLine1, new Vector2(Screen.width / 2.0f, infoLine1Y),
                                 UnityHelper.AnchorUpperCenter, color, TextAlignment.Left, false, false);
            string infoLine2 = string.Format("{0} ({1})", tournament.LevelName, tournament.PlayTimeString);
            UnityHelper.ShowText(infoLine2, new Vector2(Screen.width / 2.0f, infoLine2Y),
                                 UnityHelper.AnchorUpperCenter, color, TextAlignment.Left, false, false);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            mainMenuManager.SwitchToMainMenu();
        }
        // Ctrl+Shift+Delete selects the tournament before the removed one, or index 0 if the first
        // was removed. The index is taken before removal, and the entry below the removed one
        // keeps its index.
        if (Input.GetKeyDown(KeyCode.Delete) &&
            Input.GetKey(KeyCode.LeftShift) &&
            Input.GetKey(KeyCode.LeftControl) &&
            tournamentManager.CurrentTournament != null)
        {
            int index = Mathf.Max(0, tournamentManager.CurrentTournament.Index - 1);
            tournamentManager.RemoveTournament(tournamentManager.CurrentTournament.Index);
            SetTournament(index);
        }
    }

    private void OnClickedPrevious(GuiButton button)
    {
        // Moving back from index 0 wraps to the last tournament; with 5 tournaments, -1 becomes 4.
        int index = tournamentManager.CurrentTournament.Index - 1;
        if (index < 0)
        {
            index += tournamentManager.TournamentCount;
        }
        SetTournament(index);
    }
    private void OnClickedNext(GuiButton button)
    {
        int index = tournamentManager.CurrentTournament.Index + 1;
        // Moving past the last index wraps to 0; with 5 tournaments, 5 becomes 0.
        if (index >= tournamentManager.TournamentCount)
        {
            index -= tournamentManager.TournamentCount;
        }
        SetTournament(index);
    }
    private void OnClickedShowResults(GuiButton button)
    {
        mainMenuManager.SwitchToTournamentResults();
    }
    private void OnClickedStartRound(GuiButton button)
    {
        mainMenuManager.SwitchToTournamentRoundStartMenu();
    }
    private void OnClickedCreateNewTournament(GuiButton button)
    {
        // An empty name creates nothing. The name is not trimmed, so a name of spaces passes this
        // check.
        if (newTournamentName.Length == 0)
        {
            return;
        }
        // CreateTournament returns the new tournament's index, which becomes current before the
        // field is cleared.
        int index = tournamentManager.CreateTournament(newTournamentName, levelFile.name, levelFile.text, levelName, playTime);
        SetTournament(index);
        newTournamentName = string.Empty;
    }
    #endregion

    #region Menu methods
    
    private void OnBack(GuiButton button)
    {
        mainMenuManager.SwitchToMainMenu();
    }

    private void SetTournament(int index)
    {
        tournamentManager.SetCurrentTournament(index);
        // The current-tournament buttons are shown only when SetCurrentTournament left a current
        // tournament.
        currentTournamentButtons.gameObject.SetActive(tournamentManager.CurrentTournament != null);
    }
    #endregion
}
