/*
 * Draws the in-game HUD with Unity's immediate-mode OnGUI and manages timed floating texts, hover
 * selection among overlapping buttons, the in-game mouse cursor, the health bar and the
 * introduction help. Game code calls the Show* methods, which add GuiVanishingText entries to one
 * shared list. Update advances and prunes that list, and OnGUI draws it after the upper-left score
 * block. The score block's text is rebuilt only when the rounded totals change, through the
 * PointsTotal and PointsLevel setters. Setting Stopped freezes text timers and drawing and hides
 * the health bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The attribute makes Unity run these callbacks in the editor as well, so the serialized
/// references are used outside play mode too.
/// </summary>
[ExecuteInEditMode]
public class GuiManager : SingletonMonoBehaviour<GuiManager>
{
    // other references
    private VisualSettings visualSettings;
    private LanguageManager languageManager;
    private GameSettings gameSettings;
    private ScreenManager screenManager;
    private Settings settings;

    private Player player;
    private Camera mainCamera;

    // constants
    [SerializeField]
    private float fontSizeHudText = 0.045f;
    [SerializeField]
    private float fontSizeIngameInfo = 0.034f;
    [SerializeField]
    private float fontSizeLevelTitle = 0.068f;
    [SerializeField]
    private float fontSizeLevelCountdown = 0.034f;
    [SerializeField]
    private Vector2 scoreOffset;
    [SerializeField]
    private Color mainGuiColor = Color.white;
    [SerializeField]
    private Color positiveInfo = Color.white;
    [SerializeField]
    private Color negativeInfoColor = Color.red;
    [SerializeField]
    private Color pointsEntityColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
    [SerializeField]
    private float pointsTimeTillVanish = 1.0f;
    [SerializeField]
    private float infoTimeTillVanish = 1.0f;
    [SerializeField]
    private float defaultVanishTime = 0.5f;
    [SerializeField]
    private float comboBrokenTextOffsetY = 0.05f;
    /// <summary>
    /// Added to the starting time passed to ShowLevelTitle before any timings are derived from it.
    /// </summary>
    [SerializeField]
    private float levelStartingTimeOffset;
    /// <summary>
    /// Countdown digit i (0-based) sits levelStartingNumberOffset + levelStartingNumberDistance * i
    /// below screen centre, scaled by UIScaling.
    /// </summary>
    [SerializeField]
    private float levelStartingNumberOffset = 0.01f;
    [SerializeField]
    private float levelStartingNumberDistance = 0.01f;
    [SerializeField]
    private float timeDistanceBetweenCountdown = 0.5f;
    [SerializeField]
    private float deathMessageOffset = -0.01f;
    /// <summary>
    /// Placements numbered above this value are not forwarded to the end-of-level display.
    /// </summary>
    [SerializeField]
    private int showAllTimeLevelPlacementUpTo = 5;
    /// <summary>
    /// Levels whose index is below this count get an introduction help text.
    /// </summary>
    [SerializeField]
    private int introductionHelpTextCount = 2;
    /// <summary>
    /// Levels whose index is below this count show the explicit mouse cursor when introduction help
    /// is on; the default of 1 means only level index 0.
    /// </summary>
    [SerializeField]
    private int introductionHelpShowMouseCursorLevelCount = 1;

    [SerializeField]
    private float defaultAppearingTime = 0.5f;

    [SerializeField]
    private float smallStarScale = 0.5f;
    [SerializeField]
    private float smallStarOffsetX = 1.5f;
    
    [SerializeField]
    private GameObject mouseCursorIngame;
    [SerializeField]
    private Renderer mouseCursorIngameExplicit;
    
    [SerializeField]
    private HealthBar healthBar;

    [SerializeField]
    private IntroductionText introductionText;
    [SerializeField]
    private IntroductionControls introductionControls;
    [SerializeField]
    private EndOfLevelDisplay endOfLevelDisplay;

    // variables
    private List<GuiVanishingText> texts;
    /// <summary>
    /// Buttons whose area currently contains the mouse, maintained by MouseOverButtonAreaChange.
    /// </summary>
    private List<GuiButton> mouseOverButtons;
    private GuiButton _currentlyHoveredButton;
    /// <summary>
    /// Cached score lines, rebuilt by RefreshUpperLeftText only when a rounded score changes.
    /// </summary>
    private string upperLeftText;
    private float _pointsTotal;
    private float _pointsLevel;
    private bool _ingameMouseCursorVisible;
    private bool showMouseCursorExplicit;
    private bool stopped;

    public Font Font { get { return visualSettings.FontDefault; } }
    /// <summary>
    /// Fraction of the level score shown as already moved into the total. With ScoreTotal 100,
    /// ScoreLevel 50 and 0.4, OnGUI shows a total of 120 and a level score of 30.
    /// </summary>
    public float ScoreLevelToTotalTransfer { get; set; }
    public bool ShowExtraLifes { get; set; }
    /// <summary>
    /// Null hides the timer line; exactly zero additionally shows the time-up message.
    /// </summary>
    public float? PlayTimeLeft { get; set; }

    public float FontSizeIngameInfo { get { return fontSizeIngameInfo; } }
    public Color NegativeInfoColor { get { return negativeInfoColor; } }
    /// <summary>
    /// Null hides the in-game cursor in LateUpdate.
    /// </summary>
    public Vector2? MousePositionIngameWorld { get; set; }
    public float ScoreBonusPerExtraEnemy { get; set; }
    /// <summary>
    /// While true, the score lines are shown even if the info level turns the score display off.
    /// </summary>
    public bool LevelIsEnding { get; set; }

    public bool ShowUpperLeftDisplay { get; set; }

    public float DefaultAppearingTime { get { return defaultAppearingTime; } }
    public float DefaultVanishTime { get { return defaultVanishTime; } }
    public float SmallStarScale { get { return smallStarScale; } }
    public float SmallStarOffsetX { get { return smallStarOffsetX; } }

    void Awake()
    {
        this.screenManager = ScreenManager.Instance;
        this.visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
        this.languageManager = LanguageManager.Instance;
        this.gameSettings = GameSettings.Instance;
        this.settings = Settings.Instance;
        this.player = UnityHelper.FindFirstActiveInstance<Player>();
        this.mainCamera = Camera.main;

        this.texts = new List<GuiVanishingText>();
        this.mouseOverButtons = new List<GuiButton>();

        // -1 makes the first OnGUI pass rebuild upperLeftText, unless a rounded score is exactly
        // -1.
        this._pointsTotal = -1.0f;
        this._pointsLevel = -1.0f;

        // Starting inactive matches the false default of _ingameMouseCursorVisible, so that
        // setter's change check stays in step with the object.
        this.mouseCursorIngame.SetActive(false);
        this.mouseCursorIngameExplicit.enabled = false;

        // stopped is still false here, so this activates the health bar.
        this.RefreshStoppedVisibility();

        // Unsubscribed in OnDestroy.
        this.settings.EventInfoLevelChanged += OnSettingsInfoLevelChanged;

        this.ShowUpperLeftDisplay = true;
    }

    void OnDestroy()
    {
        this.settings.EventInfoLevelChanged -= OnSettingsInfoLevelChanged;
    }

    void OnEnable()
    {
        RefreshLanguageDependentTexts();
        // Unsubscribed in OnDisable, so language changes while disabled are not received.
        this.languageManager.OnChangeLanguage += this.OnChangeLanguage;
    }

    void OnDisable()
    {
        this.languageManager.OnChangeLanguage -= this.OnChangeLanguage;
    }

    void Update()
    {
        // With one button the choice was already made in MouseOverButtonAreaChange. With several,
        // the nearest is re-picked every frame as the mouse moves, even while Stopped.
        if (this.mouseOverButtons.Count > 1)
        {
            UpdateHoveredMouseButtonAmongstMultiple();
        }

        // Stopped pauses text timers without dropping the texts; they resume when it is cleared.
        if (this.Stopped)
        {
            return;
        }

        foreach (GuiVanishingText text in this.texts)
        {
            text.Update();
        }

        // Removal happens after the loop because changing a list during foreach throws.
        this.texts.RemoveAll((GuiVanishingText text) => {
            return text.Vanished;
        });
    }

    void LateUpdate()
    {
        // The in-game cursor is shown only when a world position is set and the system cursor is
        // hidden or locked.
        this.IngameMouseCursorVisible = this.MousePositionIngameWorld.HasValue && (!Screen.showCursor || Screen.lockCursor);
        if (this.IngameMouseCursorVisible)
        {
            Vector3 position = (Vector3)this.MousePositionIngameWorld.Value;
            // Keeps the cursor object's own depth so only x and y follow the mouse.
            position.z = this.mouseCursorIngame.transform.position.z;
            this.mouseCursorIngame.transform.position = position;
        }

        // The HealthBar setter clamps the value and redraws only on change, so pushing it every
        // frame is cheap.
        this.healthBar.HealthPercent = this.player.HealthPercent;
    }

    public void OnGUI()
    {
        if (this.Stopped)
        {
            return;
        }

        if (this.ShowUpperLeftDisplay)
        {
            // See ScoreLevelToTotalTransfer for a worked example; the setters rebuild the cached
            // text only when these rounded values change.
            this.PointsTotal = Mathf.Round(this.player.ScoreTotal + this.player.ScoreLevel * this.ScoreLevelToTotalTransfer);
            this.PointsLevel = Mathf.Round(this.player.ScoreLevel * (1.0f - this.ScoreLevelToTotalTransfer));

            string displayedText = this.upperLeftText;

            // When the score lines are hidden, the extra lines below are still appended, so the
            // shown text starts with a line break.
            if (!this.settings.InfoLevelShowScoreDisplay && !this.LevelIsEnding)
            {
                displayedText = string.Empty;
            }

            if (this.ShowExtraLifes)
            {
                displayedText += "\n" + string.Format("{0}: {1}", this.Get("IngameGui.ExtraLifes"), this.player.LifesLeft);
            }

            if (this.PlayTimeLeft.HasValue)
            {
                // Rounds up to whole seconds and formats minutes and zero-padded seconds, e.g.
                // 75.2 becomes 76 seconds and "1:16".
                DateTime time = new DateTime().AddSeconds(Mathf.CeilToInt(this.PlayTimeLeft.Value));
                string timeLeft = time.Minute + ":" + time.Second.ToString("00");

                displayedText += "\n" + string.Format("{0}: {1}", this.Get("IngameGui.PlayTimeLeft"), timeLeft);
            }

            if (this.settings.InfoLevelShowHelpers)
            {
                // Each combo step beyond the first adds ScoreBonusPerExtraEnemy. A combo of 3 with
                // 0.3 gives 0.6, rounded to one decimal and shown as "1.6".
                float multiplier = Mathf.Max(0, this.player.CurrentCombo - 1) * this.ScoreBonusPerExtraEnemy;
                float roundedMultiplier = 1 + Mathf.Round(multiplier * 10) / 10.0f;

                displayedText += "\n" + this.Get("IngameGui.Combo", roundedMultiplier.ToString("0.0"));
            }

            // Nothing is drawn when every part was empty or hidden.
            if (displayedText.Length > 0)
            {
                UnityHelper.SetFont(this.Font, this.fontSizeHudText);
                UnityHelper.ShowText(displayedText, this.scoreOffset * this.screenManager.UIScaling, UnityHelper.AnchorUpperLeft, this.mainGuiColor, TextAlignment.Left, false, false);
            }

            if (this.PlayTimeLeft != null && this.PlayTimeLeft == 0)
            {
                UnityHelper.SetFont(this.Font, this.fontSizeLevelTitle);
                // ShowTextLocalized does not set a font, so the title font is set just before it.
                this.ShowTextLocalized("IngameGui.PlayTimeIsUp", new Vector2(Screen.width / 2.0f, Screen.height / 2.0f), UnityHelper.AnchorCenter, this.mainGuiColor);
            }
        }

        // Floating texts are drawn even when the upper-left display is off.
        foreach (GuiVanishingText text in this.texts)
        {
            text.Draw();
        }
    }

    private float PointsTotal
    {
        get { return this._pointsTotal; }
        set
        {
            // The equality check avoids rebuilding the string on every OnGUI call.
            if (this._pointsTotal == value)
            {
                return;
            }

            this._pointsTotal = value;
            this.RefreshUpperLeftText();
        }
    }

    private float PointsLevel
    {
        get { return this._pointsLevel; }
        set
        {
            if (this._pointsLevel == value)
            {
                return;
            }

            this._pointsLevel = value;
            this.RefreshUpperLeftText();
        }
    }

    private void RefreshUpperLeftText()
    {
        // Normal mode uses a different label key for the total score.
        string key = this.gameSettings.IsNormalMode ? "IngameGui.TotalScoreSector" : "IngameGui.TotalScore";
        this.upperLeftText = string.Format("{0}: {1}\n{2}: {3}", this.Get(key), this.PointsTotal, this.Get("IngameGui.LevelScore"), this.PointsLevel);
    }

    public void ShowLevelTitle(string title, float startingTime, bool showCountdown)
    {
        // The title's timeTillVanish plus vanish time equals startingTime, and that count begins
        // only after the fade-in. The title therefore disappears startingTime after it is fully
        // visible.
        startingTime += this.levelStartingTimeOffset;

        Vector2 position = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);

        this.texts.Add(new GuiVanishingText(title, position, UnityHelper.AnchorCenter, this.positiveInfo, this.Font, this.fontSizeLevelTitle, startingTime - this.defaultVanishTime, this.defaultVanishTime, this.defaultAppearingTime));

        if (!showCountdown)
        {
            return;
        }

        // Digit k lives startingTime - k * timeDistanceBetweenCountdown. With startingTime 3 and
        // spacing 0.5, "3" is gone at 1.5, "2" at 2.0 and "1" at 2.5, before the title at 3. This
        // makes it count down.
        for (int i = 0; i < 3; i++)
        {
            this.texts.Add(new GuiVanishingText((i + 1).ToString(), new Vector2(position.x, position.y + (this.levelStartingNumberOffset + this.levelStartingNumberDistance * i) * this.screenManager.UIScaling), UnityHelper.AnchorCenter, this.positiveInfo, this.Font, fontSizeLevelCountdown, startingTime - (i + 1) * this.timeDistanceBetweenCountdown - this.defaultVanishTime, this.defaultVanishTime, this.defaultAppearingTime));
        }
    }

    public void ShowEntityPoints(Vector2 worldPosition, int score)
    {
        if (!this.settings.InfoLevelShowScoreAddition)
        {
            return;
        }

        // A zero score shows no popup.
        if (score == 0)
        {
            return;
        }

        Vector2 screenPosition = this.GetScreenPosition(worldPosition);

        string displayedText = this.Get("IngameGui.EntityPoints", score);

        this.texts.Add(new GuiVanishingText(displayedText, screenPosition, UnityHelper.AnchorCenter, this.pointsEntityColor, this.Font, this.fontSizeIngameInfo, this.pointsTimeTillVanish, this.defaultVanishTime, this.defaultAppearingTime));
    }

    public void ShowTotalPoints(int totalScore, float bonusMultiplier, float homogeneousGroupMultiplier, bool combo, Color? color)
    {
        if (!this.settings.InfoLevelShowScoreAddition)
        {
            return;
        }

        if (totalScore == 0)
        {
            return;
        }

        string displayedText = this.Get("IngameGui.TotalPoints", totalScore);

        // A bonus of 0.46 rounds to 0.5 and appends " x1.5". A group multiplier of 2 then wraps
        // the text as "(... x1.5) x2", and a combo adds a heading line above.
        if (bonusMultiplier > 0.0f)
        {
            float roundedMultiplier = 1 + Mathf.Round(bonusMultiplier * 10) / 10.0f;
            displayedText += string.Format(" x{0}", roundedMultiplier.ToString("0.0"));
        }
        if (homogeneousGroupMultiplier > 1)
        {
            displayedText = string.Format("({0}) x{1}", displayedText, homogeneousGroupMultiplier);
        }
        if (combo && this.settings.InfoLevelShowHelpers)
        {
            displayedText = this.Get("IngameGui.TotalPointsCombo") + "\n" + displayedText;
        }

        // Positioned at the player's own GUI position rather than a converted world point; a null
        // color falls back to positiveInfo.
        this.texts.Add(new GuiVanishingText(displayedText, this.player.TotalScoreGUIPosition, UnityHelper.AnchorCenter, color.HasValue ? color.Value : this.positiveInfo, this.Font, this.fontSizeIngameInfo, this.pointsTimeTillVanish, this.defaultVanishTime, this.defaultAppearingTime, TextAlignment.Center));
    }

    public void ShowLevelDone(int? previousStars, int? stars)
    {
        this.endOfLevelDisplay.ShowLevelDone(previousStars, stars);
    }

    public void ShowLevelPlacement(int total)
    {
        if (total > this.showAllTimeLevelPlacementUpTo)
        {
            return;
        }

        this.endOfLevelDisplay.ShowLevelPlacement(total);
    }

    public void ShowComboBroken(Vector2 worldPosition)
    {
        if (!this.settings.InfoLevelShowHelpers)
        {
            return;
        }

        // GetScreenPosition yields y growing downward, so a positive offset places the text below
        // the point.
        Vector2 screenPosition = this.GetScreenPosition(worldPosition) + new Vector2(0.0f, this.comboBrokenTextOffsetY * this.screenManager.UIScaling);

        this.AddGuiVanishingTextLocalized("IngameGui.ComboBroken", screenPosition, UnityHelper.AnchorCenter, this.negativeInfoColor, this.Font, fontSizeIngameInfo, this.infoTimeTillVanish, this.defaultVanishTime, this.defaultAppearingTime);
    }

    public void ShowComboOver(Vector2 worldPosition)
    {
        if (!this.settings.InfoLevelShowHelpers)
        {
            return;
        }

        Vector2 screenPosition = this.GetScreenPosition(worldPosition);

        this.AddGuiVanishingTextLocalized("IngameGui.ComboOver", screenPosition, UnityHelper.AnchorCenter, this.positiveInfo, this.Font, fontSizeIngameInfo, this.infoTimeTillVanish, this.defaultVanishTime, this.defaultAppearingTime);
    }
    
    public void ShowHealthWarning(float healthLevel, Vector2 worldPosition)
    {
        if (!this.settings.InfoLevelShowHelpers)
        {
            return;
        }

        // Turns the fraction into a truncated percentage, e.g. 0.257 shows 25.
        string text = this.Get("IngameGui.HealthWarning", (int)(healthLevel * 100.0f));
        Vector2 screenPosition = this.GetScreenPosition(worldPosition);

        this.AddGuiVanishingText(text, screenPosition, UnityHelper.AnchorCenter, this.negativeInfoColor, this.Font, this.fontSizeIngameInfo, this.infoTimeTillVanish, this.defaultVanishTime, this.defaultAppearingTime);
    }

    public void ShowDeathMessage(Vector2 worldPosition, int scoreMalus)
    {
        if (!this.settings.InfoLevelShowHelpers)
        {
            return;
        }

        Vector2 screenPosition = this.GetScreenPosition(worldPosition);
        // The default negative offset moves the point up. Because the text is anchored at its
        // lower centre, it sits above the death position.
        screenPosition.y += this.deathMessageOffset * this.screenManager.UIScaling;

        string text;

        // A zero malus uses the message variant without a score.
        if (scoreMalus == 0)
        {
            text = this.Get("IngameGui.DeathMessage");
        }
        else
        {
            text = this.Get("IngameGui.DeathMessageWithMalus", scoreMalus);
        }

        this.AddGuiVanishingText(text, screenPosition, UnityHelper.AnchorLowerCenter, this.negativeInfoColor, this.Font, this.fontSizeIngameInfo, this.infoTimeTillVanish, this.defaultVanishTime, this.defaultAppearingTime);
    }

    private void AddGuiVanishingText(string text, Vector2 position, Vector2 relativeAnchor, Color color, Font font, float fontSize, float timeTillVanish, float vanishTime, float appearingTime, TextAlignment alignment = TextAlignment.Left)
    {
        this.texts.Add(new GuiVanishingText(text, position, relativeAnchor, color, font, fontSize, timeTillVanish, vanishTime, appearingTime, alignment));
    }

    private void AddGuiVanishingTextLocalized(string localizedKey, Vector2 position, Vector2 relativeAnchor, Color color, Font font, float fontSize, float timeTillVanish, float vanishTime, float appearingTime, TextAlignment alignment = TextAlignment.Left)
    {
        this.AddGuiVanishingText(this.Get(localizedKey), position, relativeAnchor, color, font, fontSize, timeTillVanish, vanishTime, appearingTime, alignment);
    }

    /// <summary>
    /// WorldToScreenPoint measures y from the bottom of the screen while OnGUI measures from the
    /// top, hence the flip. The depth component is dropped on return.
    /// </summary>
    public Vector2 GetScreenPosition(Vector2 worldPosition)
    {
        Vector3 screenPosition = this.mainCamera.WorldToScreenPoint(worldPosition);
        screenPosition.y = Screen.height - screenPosition.y;

        return screenPosition;
    }

    /// <summary>
    /// Drops only pending floating texts; the end-of-level display and help objects are untouched.
    /// </summary>
    public void Clear()
    {
        this.texts.Clear();
    }

    public Rect ShowTextLocalized(string localizationKey, Vector2 screenPosition, Vector2 relativeAnchor, Color color, TextAlignment alignment =  TextAlignment.Left)
    {
        return UnityHelper.ShowText(this.languageManager.Get(localizationKey), screenPosition, relativeAnchor, color, alignment, false, false);
    }

    public string Get(string localizationKey, params object[] args)
    {
        return this.languageManager.Get(localizationKey, args);
    }

    /// <summary>
    /// Keeps the hover set current as button areas report enter and exit. An empty set clears the
    /// hover, one entry takes it directly, and several are resolved by distance.
    /// </summary>
    public void MouseOverButtonAreaChange(GuiButton guiButton, bool inArea)
    {
        if (inArea)
        {
            this.mouseOverButtons.Add(guiButton);
        }
        else
        {
            this.mouseOverButtons.Remove(guiButton);
        }

        if (this.mouseOverButtons.Count == 0)
        {
            this.CurrentlyHoveredButton = null;
        }
        else if (this.mouseOverButtons.Count == 1)
        {
            this.CurrentlyHoveredButton = this.mouseOverButtons[0];
        }
        else
        {
            this.UpdateHoveredMouseButtonAmongstMultiple();
        }
    }

    private void UpdateHoveredMouseButtonAmongstMultiple()
    {
        Vector2 mousePosition = Input.mousePosition;
        // Picks the button whose rectangle centre is nearest the mouse.
        this.CurrentlyHoveredButton = this.mouseOverButtons.OrderBy(button => Vector2.Distance(button.ScreenRect.center, mousePosition)).FirstOrDefault();
    }

    private GuiButton CurrentlyHoveredButton
    {
        get { return this._currentlyHoveredButton; }
        set
        {
            // Clearing the old button before flagging the new one keeps at most one button with
            // Hovering set through this setter.
            if (this._currentlyHoveredButton == value)
            {
                return;
            }

            if (this._currentlyHoveredButton != null)
            {
                this._currentlyHoveredButton.Hovering = false;
            }

            this._currentlyHoveredButton = value;

            if (this._currentlyHoveredButton != null)
            {
                this._currentlyHoveredButton.Hovering = true;
            }
        }
    }

    private bool IngameMouseCursorVisible
    {
        get { return this._ingameMouseCursorVisible; }
        set
        {
            // Calls SetActive only on actual transitions.
            if (this._ingameMouseCursorVisible == value)
            {
                return;
            }

            this._ingameMouseCursorVisible = value;
            this.mouseCursorIngame.SetActive(this._ingameMouseCursorVisible);
        }
    }

    public bool ShowMouseCursorExplicit
    {
        get { return this.showMouseCursorExplicit; }
        set
        {
            if (this.showMouseCursorExplicit == value)
            {
                return;
            }

            // A renderer separate from the moving in-game cursor, switched by LevelStarting for
            // the first levels.
            this.showMouseCursorExplicit = value;
            this.mouseCursorIngameExplicit.enabled = this.showMouseCursorExplicit;
        }
    }

    public bool Stopped
    {
        get { return this.stopped; }
        set
        {
            if (this.stopped == value)
            {
                return;
            }

            this.stopped = value;
            // Only the health bar is toggled here; texts honour Stopped through the checks in
            // Update and OnGUI.
            this.RefreshStoppedVisibility();
        }
    }

    private void RefreshStoppedVisibility()
    {
        this.healthBar.gameObject.SetActive(!this.stopped);
    }

    public void StartHealthBarInterpolation()
    {
        this.healthBar.StartInterpolation();
    }

    private void OnChangeLanguage(LanguageManager thisLanguage)
    {
        RefreshLanguageDependentTexts();
    }

    private void RefreshLanguageDependentTexts()
    {
    }

    /// <summary>
    /// Switches only renderers, so help hidden by LevelStarting stays inactive when the info level
    /// changes.
    /// </summary>
    private void OnSettingsInfoLevelChanged()
    {
        this.introductionText.SetRendererEnabled(this.settings.InfoLevelShowIntroductionHelp);
        this.introductionControls.SetRendererEnabled(this.settings.InfoLevelShowIntroductionHelp);
    }

    public void LevelStarting(int currentLevelIndex, bool showIntroductionHelp)
    {
        // Shown only with introduction help on and a level index below
        // introductionHelpShowMouseCursorLevelCount.
        this.ShowMouseCursorExplicit = this.gameSettings.ShowIntroductionHelp && currentLevelIndex < this.introductionHelpShowMouseCursorLevelCount;

        if (showIntroductionHelp && this.gameSettings.ShowIntroductionHelp && currentLevelIndex < this.introductionHelpTextCount)
        {
            this.introductionText.gameObject.SetActive(true);
            this.introductionText.SetRendererEnabled(this.settings.InfoLevelShowIntroductionHelp);
            // The key is numbered from 1, so level index 0 reads "IngameGui.IntroductionHelp1".
            this.introductionText.Text = this.languageManager.Get("IngameGui.IntroductionHelp" + (currentLevelIndex + 1));
            this.introductionText.Show();
        }
        else
        {
            this.introductionText.gameObject.SetActive(false);
        }

        // Control help keeps appearing at level start until the player's net has caught entities
        // by closing.
        if (showIntroductionHelp && this.gameSettings.ShowIntroductionHelp && !this.player.Net.CaughtEntitiesByClosingNet)
        {
            this.introductionControls.gameObject.SetActive(true);
            this.introductionControls.SetRendererEnabled(this.settings.InfoLevelShowIntroductionHelp);
            this.introductionControls.Show();
        }
        else
        {
            this.introductionControls.gameObject.SetActive(false);
        }
    }

    public void LevelOver()
    {
        if (this.introductionText.Showing)
        {
            this.introductionText.Hide();
        }

        // Control help is faded out at level end only after the net has caught by closing;
        // otherwise it stays for the next level.
        if (this.introductionControls.Showing && this.player.Net.CaughtEntitiesByClosingNet)
        {
            this.introductionControls.Hide();
        }
    }

    public void HideIntroductionHelp()
    {
        // Deactivates at once, with no Hide fade-out.
        this.introductionText.gameObject.SetActive(false);
        this.introductionControls.gameObject.SetActive(false);
    }
}
