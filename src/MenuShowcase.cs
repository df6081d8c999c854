using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Menu to view the showcase levels.
/// </summary>
public class MenuShowcase : Menu
{
    #region Nested type: Entry
    /// <summary>
    /// One showcase button per entry, configured in the inspector; the entry carries the level file
    /// and the index range handed to the game.
    /// </summary>
    [Serializable]
    private class Entry
    {
        public EntryVisibility visibility;
        public string labelKey;
        public TextAsset levelFile;
        public bool visible = true;
        public int startIndex;
        public bool useEndIndex;
        public int endIndex;
        public bool showIntroductionHelp;

        /// <summary>
        /// Gets a value indicating whether this instance is effectively visible.
        /// </summary>
        public bool IsEffectivelyVisible
        {
            // Visibility is the visible flag narrowed by build type: OnlyInShowcaseBuild needs the
            // special showcase build, and anything but AllBuilds is hidden in a limited public
            // build.
            get
            {
                // if not visible, not visible
                if (!visible)
                {
                    return false;
                }
                // if only visible in showcase build, check showcase build
                if (visibility == EntryVisibility.OnlyInShowcaseBuild)
                {
                    if (!BuildInfo.Instance.SpecialShowcaseBuild)
                    {
                        return false;
                    }
                }
                // in a limited build, only entries visible in all builds are shown
                if (visibility != EntryVisibility.AllBuilds)
                {
                    if (BuildInfo.Instance.LimitedPublicBuild)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
    #endregion

    #region Nested type: EntryVisibility
    private enum EntryVisibility
    {
        /// <summary>
        /// Entry is only visible in showcase build.
        /// </summary>
        OnlyInShowcaseBuild,
        /// <summary>
        /// Entry is visible in showcase build and normal public builds.
        /// </summary>
        ShowcaseAndNormalBuilds,
        /// <summary>
        /// Entry is always visible.
        /// </summary>
        AllBuilds
    }
    #endregion

    #region Fields
    [SerializeField]
    private Entry[] entriesData;
    [SerializeField]
    private float fontSizeTitle = 0.12f;
    [SerializeField]
    private float titlePositionY = 0.01f;
    [SerializeField]
    private Color titleColor;

    [SerializeField]
    private float menuButtonsStartY = 0.1f;
    [SerializeField]
    private float menuButtonsOffsetY = 0.1f;
    [SerializeField]
    private float fontSizeButtons = 0.05f;
    [SerializeField]
    private float buttonsOffsetFromBorder = 0.05f;

    private MainMenuManager mainMenuManager;
    private GameSettings gameSettings;
    #endregion

    #region Unity callbacks
    protected override void Awake()
    {
        base.Awake();
        mainMenuManager = MainMenuManager.Instance;
        gameSettings = GameSettings.Instance;
    }

    private void Start()
    {
        float posY = menuButtonsStartY;
        // Only entries visible in this build get a button.
        for (int i = 0; i < entriesData.Length; i++)
        {
            var entryData = entriesData[i];
            if (!entryData.IsEffectivelyVisible)
            {
                continue;
            }
            var pos = new Vector2(0, posY);
            // Buttons stack downward by a fixed step, so with start 0.1 and step 0.1 the third
            // entry sits at 0.3.
            posY += menuButtonsOffsetY;

            // The lambda captures entryData declared inside the loop body, so each button keeps
            // its own entry rather than the last one.
            AddButton(entryData.labelKey, 0.5f, pos, UnityHelper.AnchorUpperCenter, fontSizeButtons,
                      button => JumpToShowcase(entryData));
        }

        AddButton("Menu.Back", 0.5f, new Vector2(0, 1 - buttonsOffsetFromBorder), UnityHelper.AnchorLowerCenter,
                  fontSizeButtons, OnBack);
    }

    private void OnGUI()
    {
        UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
        ShowTextLocalized("MenuShowcase.Title", new Vector2(Screen.width / 2.0f, titlePositionY * screenManager.UIScaling),
                          UnityHelper.AnchorUpperCenter, titleColor, TextAlignment.Left);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            mainMenuManager.SwitchToMainMenu();
        }
    }
    #endregion

    #region Menu methods

    private void JumpToShowcase(Entry entry)
    {
        // A null end means the showcase runs from startIndex with no upper limit; endIndex is
        // ignored unless useEndIndex is set.
        int? end = entry.useEndIndex ? new int?(entry.endIndex) : null;
        gameSettings.InitializeShowcaseLevel(entry.levelFile.name, entry.levelFile.text, entry.startIndex, end, entry.showIntroductionHelp);
        // Records this menu's object name so the game can return here after the showcase ends.
        gameSettings.MenuAfterGame = name;
        mainMenuManager.SwitchToGame();
    }

    private void OnBack(GuiButton button)
    {
        mainMenuManager.SwitchToMainMenu();
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="MenuShowcase"/> has any enabled options.
    /// </summary>
    /// <value><c>true</c> if this instance has options; otherwise, <c>false</c>.</value>
    public bool HasOptions
    {
        get
        {
            // False when entriesData is empty or every entry is hidden for the current build.
            return entriesData.Any(entry => entry.IsEffectivelyVisible);
        }
    }
    #endregion
}
