/*
 * Shows the current tournament's ranking page by page and reveals a page's rows one at a time.
 * OnEnable turns the tournament's score-ordered entries into PlacedEntry items, giving equal
 * scores a shared place. It also computes the page count and resets both the page and the number
 * of revealed rows. OnGUI draws the title, the tournament title and the revealed rows of the
 * current page. Space reveals one more row, while Return and the next-page button reveal a whole
 * page. The page buttons are made in Awake and are shown or hidden by RefreshButtonVisibility
 * whenever the page changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The menu to show the tournament results.
/// </summary>
public class MenuTournamentResults : Menu
{
    #region Nested type: PlacedEntry
    /// <summary>
    /// An entry in the tournament.
    /// </summary>
    public class PlacedEntry
    {
        /// <summary>
        /// The entry
        /// </summary>
        public TournamentManager.TournamentEntry entry;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlacedEntry"/> class.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="place">The place.</param>
        public PlacedEntry(TournamentManager.TournamentEntry entry, int place)
        {
            this.entry = entry;
            Place = place;
        }

        /// <summary>
        /// Gets the index of the placement.
        /// </summary>
        /// <value>The index of the placement.</value>
        public int Place { get; private set; }
        /// <summary>
        /// Gets the name of the player.
        /// </summary>
        /// <value>The name of the player.</value>
        public string PlayerName
        {
            // Reads through to the wrapped entry on each access, so it reflects that entry's
            // current value.
            get { return entry.PlayerName; }
        }
        /// <summary>
        /// Gets the score.
        /// </summary>
        /// <value>The score.</value>
        public int Score
        {
            get { return entry.Score; }
        }
    }
    #endregion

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
    private float namePosition = 0.3f;
    [SerializeField]
    private float scoreStartY = 0.3f;
    [SerializeField]
    private float scoreLeftX = 0.2f;
    [SerializeField]
    private float scoreRightOffsetX = 0.1f;
    [SerializeField]
    private float scoreScoreOffsetX = 0.3f;
    [SerializeField]
    private float scoreOffsetY = 0.2f;
    /// <summary>
    /// Rows per page; it also caps the number of revealed rows, so a page never shows more than
    /// this.
    /// </summary>
    [SerializeField]
    private int entriesPerPage = 10;

    [SerializeField]
    private float fontSizeButtons = 0.045f;
    [SerializeField]
    private float buttonsOffsetFromBorder = 0.05f;
    [SerializeField]
    private float buttonsOffset = 0.1f;

    private MainMenuManager mainMenuManager;
    private TournamentManager tournamentManager;

    /// <summary>
    /// Zero-based page index. Page p covers entries from p * entriesPerPage up to, but not
    /// including, (p + 1) * entriesPerPage.
    /// </summary>
    private int pageIndex;
    private int pageCount;

    private GuiButton previousPageButton;
    private GuiButton nextPageButton;

    /// <summary>
    /// How many rows of the current page are revealed. It is reset to zero on enable and capped at
    /// entriesPerPage when drawn.
    /// </summary>
    private int showEntriesCount;

    /// <summary>
    /// Null until OnEnable runs while a current tournament exists.
    /// </summary>
    private List<PlacedEntry> entries;
    #endregion

    #region Unity callbacks
    protected override void Awake()
    {
        base.Awake();
        mainMenuManager = MainMenuManager.Instance;
        tournamentManager = TournamentManager.Instance;

        // The buttons are made in Awake so that RefreshButtonVisibility, which OnEnable also
        // calls, has them ready. Unity runs Awake before OnEnable on the same object.
        AddButton("MenuTournamentResults.Back", 0.5f, new Vector2(0, 1 - buttonsOffsetFromBorder),
                  UnityHelper.AnchorLowerCenter, fontSizeButtons, OnBackToMenu);
        previousPageButton = AddButton("MenuTournamentResults.PreviousPage", 1,
                                       new Vector2(-buttonsOffsetFromBorder, 1 - buttonsOffsetFromBorder - buttonsOffset),
                                       UnityHelper.AnchorLowerRight, fontSizeButtons, OnPreviousPage);
        nextPageButton = AddButton("MenuTournamentResults.NextPage", 1,
                                   new Vector2(-buttonsOffsetFromBorder, 1 - buttonsOffsetFromBorder),
                                   UnityHelper.AnchorLowerRight, fontSizeButtons, OnNextPage);
        // pageCount is still zero here, so both page buttons start hidden.
        RefreshButtonVisibility();
    }

    private void OnEnable()
    {
        // With no current tournament, the entries list, page count, page index and revealed count
        // all keep their previous values.
        if (tournamentManager.CurrentTournament == null)
        {
            return;
        }
        int count = tournamentManager.CurrentTournament.EntriesCount;
        var entriesOrdered = tournamentManager.CurrentTournament.EntriesOrderedByScore;
        entries = new List<PlacedEntry>();
        int place = 0;
        int index = 0;
        int lastScore = -1;
        // A place is the 1-based position of the first entry with that score. Scores arriving as
        // 50, 40, 40, 30 get places 1, 2, 2, 4. lastScore starts at -1, so the first entry starts
        // a new place for any score other than -1.
        foreach (var entry in entriesOrdered)
        {
            index++;
            if (entry.Score != lastScore)
            {
                place = index;
            }
            entries.Add(new PlacedEntry(entry, place));
            lastScore = entry.Score;
        }

        // Uses the tournament's EntriesCount, and the float division keeps the remainder. For
        // example, 23 entries at 10 per page give ceil(2.3) = 3 pages, and 0 entries give 0 pages.
        pageCount = Mathf.CeilToInt(count/(float) entriesPerPage);
        // Each opening starts on the first page, whichever tournament was shown before.
        pageIndex = 0;
        RefreshButtonVisibility();

        // Each time the menu opens, rows are revealed again from none.
        showEntriesCount = 0;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            mainMenuManager.SwitchToTournamentSelectionMenu();
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Each Space press reveals one more row; values above entriesPerPage are capped when
            // drawing.
            showEntriesCount++;
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // Return reveals the whole current page at once.
            showEntriesCount = entriesPerPage;
        }
    }

    private void OnGUI()
    {
        UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
        ShowTextLocalized("MenuTournamentResults.Title", new Vector2(Screen.width / 2.0f, titlePositionY * screenManager.UIScaling),
                          UnityHelper.AnchorUpperCenter, textColor, TextAlignment.Left);
        UnityHelper.SetFont(visualSettings.FontDefault, fontSizeTextPart);
        UnityHelper.ShowText(tournamentManager.CurrentTournament.Title, new Vector2(Screen.width / 2.0f, namePosition * screenManager.UIScaling),
                             UnityHelper.AnchorUpperCenter, textColor, TextAlignment.Center, false, false);

        float posY = scoreStartY * screenManager.UIScaling;
        float left = scoreLeftX * screenManager.UIScaling;
        float right = scoreRightOffsetX * screenManager.UIScaling;
        float deltaY = scoreOffsetY * screenManager.UIScaling;
        float rightScore = scoreScoreOffsetX * screenManager.UIScaling;
        // The drawn range runs from the page start through the revealed rows, capped at one page
        // and at the list end. For example, page index 1 with 10 per page, 4 revealed and 12
        // entries draws indices 10 and 11.
        int start = pageIndex * entriesPerPage;
        int end = Mathf.Min(start + Mathf.Min(showEntriesCount, entriesPerPage), entries.Count);
        // lastPlace resets on every OnGUI call, so the first row of a page always shows its place,
        // even inside a tie.
        int lastPlace = -1;
        for (int i = start; i < end; i++)
        {
            PlacedEntry entry = entries[i];
            // The place is drawn only when it differs from the row above, so tied entries share
            // one number.
            if (lastPlace != entry.Place)
            {
                // Right-anchored at the left column so that place numbers line up at their dot.
                UnityHelper.ShowText(entry.Place + ".", new Vector2(left, posY), UnityHelper.AnchorUpperRight, textColor,
                         TextAlignment.Left, false, false);
                lastPlace = entry.Place;
            }
            UnityHelper.ShowText(entry.PlayerName, new Vector2(left + right, posY), UnityHelper.AnchorUpperLeft, textColor,
                             TextAlignment.Left, false, false);
            // Invariant culture keeps the score format free of the system locale, and the right
            // anchor lines up the digits in the score column.
            UnityHelper.ShowText(entry.Score.ToString(CultureInfo.InvariantCulture), new Vector2(left + right + rightScore, posY), UnityHelper.AnchorUpperRight, textColor,
                             TextAlignment.Left, false, false);
            posY += deltaY;
        }
    }
    #endregion

    #region Events
    private void RefreshButtonVisibility()
    {
        // Previous shows past the first page and next shows before the last; with zero or one
        // page, both stay hidden.
        previousPageButton.Draw = pageIndex > 0;
        nextPageButton.Draw = pageIndex < pageCount - 1;
    }
    private void OnPreviousPage(GuiButton button)
    {
        // Going back keeps the current revealed count instead of resetting it.
        pageIndex--;
        RefreshButtonVisibility();
    }
    private void OnNextPage(GuiButton button)
    {
        // Moving forward reveals the whole next page at once.
        showEntriesCount = entriesPerPage;
        pageIndex++;
        RefreshButtonVisibility();
    }
    private void OnBackToMenu(GuiButton button)
    {
        mainMenuManager.SwitchToTournamentSelectionMenu();
    }
    #endregion
}
