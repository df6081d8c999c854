/*
 * Draws a bracketed text label with OnGUI and makes it clickable. Initialize (with a localization
 * key) or InitializeText (with literal text) must run first, because RefreshRect does nothing
 * before that. RefreshRect measures the text at the sum of an absolute position, a fraction of the
 * screen width and a UI-scaled relative position. It keeps that GUI rect plus a y-flipped screen
 * rect for input tests, and reruns when the position, font size, text, language or screen size
 * changes. Mouse clicks are detected in Update and touches through the input manager's event, both
 * ending in Clicked. Changes in pointer area are reported to the GUI manager, and the color
 * follows the state flags.
 */
using System;
using UnityEngine;

public class GuiButton : MonoBehaviour
{
    public delegate void ButtonDelegate (GuiButton button);
    public event ButtonDelegate EventButtonClicked;
    public event ButtonDelegate EventButtonHoverStarted;
    public event ButtonDelegate EventButtonHoverEnded;

    public delegate void ButtonRectChangedDelegate (GuiButton button);
    public event ButtonRectChangedDelegate EventButtonRectUpdated;

    public Rect ScreenRect
    {
        get;
        private set;
    }

    public Rect GuiRect
    {
        get;
        private set;
    }
    
    public bool Draw
    {
        get;
        set;
    }

    private GuiManager guiManager;

    private VisualSettings visualSettings;
    private PointInputManager pointInputManager;
    private SfxManager sfxManager;
    private LanguageManager languageManager;
    private ScreenManager screenManager;

    private string text;
    private Vector2 positionAbsolute;
    private float positionRelativeWidthX;
    private Vector2 positionRelative;
    private Vector2 relativeAnchor;
    private Color color;
    private Font font;
    private float fontSize;
    private bool _hovering;
    private bool _marked;
    private string localizationKey;
    private bool _inArea;
    private bool initialized;
    private bool _activated;
    private bool _highlighted;
    
    private void Awake ()
    {
        guiManager = SingletonMonoBehaviour<GuiManager>.Instance;
        visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
        pointInputManager = SingletonMonoBehaviour<PointInputManager>.Instance;
        sfxManager = SingletonMonoBehaviour<SfxManager>.Instance;
        languageManager = LanguageManager.Instance;
        screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
        
        // The default font is used both to measure the rect and to draw the text.
        font = visualSettings.FontDefault;
        
        // A button starts active and drawn, but stays unmeasured until one of the initializers
        // runs.
        _activated = true;
        Draw = true;
    }

    private void OnEnable ()
    {
        // The rect is remeasured on enable because the screen may have changed while the button
        // was disabled.
        RefreshRect ();
        pointInputManager.EventTouchBegan += OnTouchBegan;

        screenManager.EventScreenSizeChanged += OnScreenSizeChanged;
    }

    private void OnDisable ()
    {
        screenManager.EventScreenSizeChanged -= OnScreenSizeChanged;
        pointInputManager.EventTouchBegan -= OnTouchBegan;
        // Clearing the area flag on disable reports the exit to the GUI manager if the pointer was
        // inside.
        InArea = false;
    }

    private void OnDestroy ()
    {
        // The language handler is subscribed by Initialize, which sets the localization key.
        if (localizationKey != null) {
            languageManager.OnChangeLanguage -= OnChangeLanguage;
            localizationKey = null;
        }
    }

    /// <summary>
    /// Takes literal text and subscribes to no language event. The click handler is added rather
    /// than replaced, so a second call registers it twice.
    /// </summary>
    public void InitializeText (string text, float positionRelativeWidthX, Vector2 positionRelative, Vector2 relativeAnchor, float fontSize, ButtonDelegate clickedEvent = null)
    {
        initialized = true;
        this.text = "[" + text + "]";
        this.positionRelativeWidthX = positionRelativeWidthX;
        this.positionRelative = positionRelative;
        this.relativeAnchor = relativeAnchor;
        this.fontSize = fontSize;

        if (clickedEvent != null) {
            EventButtonClicked += clickedEvent;
        }
        UpdateColor();
        RefreshRect ();
    }

    public void Initialize (string localizationKey, float positionRelativeWidthX, Vector2 positionRelative, Vector2 relativeAnchor, float fontSize, ButtonDelegate clickedEvent = null)
    {
        initialized = true;
        this.localizationKey = localizationKey;
        // Each call adds another subscription, while OnDestroy removes only one.
        languageManager.OnChangeLanguage += OnChangeLanguage;
        // The text must be set before the RefreshRect at the end so the measurement uses it.
        RefreshLocalizedText ();
        this.positionRelativeWidthX = positionRelativeWidthX;
        this.positionRelative = positionRelative;
        this.relativeAnchor = relativeAnchor;
        this.fontSize = fontSize;
        
        if (clickedEvent != null) {
            EventButtonClicked += clickedEvent;
        }
        UpdateColor();
        RefreshRect ();
    }
    
    /// <summary>
    /// Swaps the text and remeasures right away. Following later language changes still depends on
    /// the subscription made by Initialize.
    /// </summary>
    public void UpdateLocalizationKey (string newKey)
    {
        localizationKey = newKey;
        RefreshLocalizedText ();
        RefreshRect ();
    }

    private void OnChangeLanguage(LanguageManager thislanguage)
    {
        RefreshLocalizedText();
        RefreshRect();
    }
    
    private void RefreshLocalizedText ()
    {
        // Brackets are added around the localized string, just as InitializeText does for literal
        // text.
        text = "[" + languageManager.Get (localizationKey) + "]";
    }
    
    private void Update()
    {
        // Mouse hit testing runs only while the button is active, drawn and in mouse mode.
        // Otherwise the area flag is cleared.
        if (!Activated || !Draw || !pointInputManager.UseMouse) {
            InArea = false;
            return;
        }
        
        var mousePosition = pointInputManager.MousePosition;
        // ScreenRect is the y-flipped GuiRect, and it is the form this code tests pointer
        // positions against.
        InArea = ScreenRect.Contains(mousePosition);
        // A mouse click needs Hovering to be true, not just the pointer being inside the area.
        if (Hovering && pointInputManager.GetMouseButtonDown(0)) {
            Clicked ();
        }
    }

    private void OnTouchBegan (int fingerId, Touch touch)
    {
        if (!Activated || !Draw) {
            return;
        }
        // A touch clicks as soon as it begins inside the rect, with no hover step.
        if (ScreenRect.Contains (touch.position)) {
            Clicked();
        }
    }
    
    private void OnGUI ()
    {
        if (!Draw) {
            return;
        }
        
        UnityHelper.SetFont (font, fontSize);
        // Uses the same position formula as RefreshRect. For example, a PositionRelativeWidthX of
        // 0.5 on an 800-pixel-wide screen adds 400 pixels.
        var positionOfText = PositionAbsolute + new Vector2(PositionRelativeWidthX * Screen.width, 0) + PositionRelative * screenManager.UIScaling;
        if (Highlighted) {
            // The highlighted offset swings along x with a cosine, but only in drawing. The
            // measured rect does not move with it.
            positionOfText += Vector2.right * Mathf.Cos(Time.time * visualSettings.ButtonHighlightedMoveSpeed) * visualSettings.ButtonHighlightedMoveDistanceByHeight * screenManager.UIScaling;
        }
        UnityHelper.ShowText (text, positionOfText , relativeAnchor, color);
    }

    private void Clicked ()
    {
        if (!Activated) {
            return;
        }
        
        sfxManager.PlayButtonClicked ();
        if (EventButtonClicked != null) {
            EventButtonClicked (this);
        }
    }
    
    public bool InArea {
        get {
            return _inArea;
        }
        set {
            // The GUI manager is told only about real transitions into or out of the area.
            if (_inArea == value) {
                return;
            }
            _inArea = value;
            guiManager.MouseOverButtonAreaChange (this, _inArea);
        }
    }
    
    public bool Hovering {
        get {
            return _hovering;
        }
        set {
            if (_hovering == value) {
                return;
            }
            _hovering = value;
            UpdateColor();
            // The hover sound and the start event fire only on the transition to true. The end
            // event fires on the transition to false.
            if (_hovering) {
                sfxManager.PlayButtonHovered();
                if (EventButtonHoverStarted != null) {
                    EventButtonHoverStarted (this);
                }
            }
            else {
                if (EventButtonHoverEnded != null) {
                    EventButtonHoverEnded (this);
                }
            }
        }
    }
    
    private void OnScreenSizeChanged ()
    {
        RefreshRect ();
    }
    
    public Vector2 PositionAbsolute
    {
        get
        {
            return positionAbsolute;
        }
        set
        {
            // Setting an equal value returns early, so no remeasurement or rect event happens.
            if (positionAbsolute == value)
            {
                return;
            }
            positionAbsolute = value;
            RefreshRect ();
        }
    }

    public float PositionRelativeWidthX {
        get {
            return positionRelativeWidthX;
        }
        set {
            if (positionRelativeWidthX == value) {
                return;
            }
            positionRelativeWidthX = value;
            RefreshRect ();
        }
    }

    public Vector2 PositionRelative
    {
        get
        {
            return positionRelative;
        }
        set
        {
            if (positionRelative == value)
            {
                return;
            }
            positionRelative = value;
            RefreshRect ();
        }
    }

    public Vector2 RelativeAnchor
    {
        get
        {
            return relativeAnchor;
        }
        set
        {
            if (relativeAnchor == value)
            {
                return;
            }
            relativeAnchor = value;
            RefreshRect ();
        }
    }
    
    public bool Marked
    {
        get
        {
            return _marked;
        }
        set
        {
            if (_marked == value)
            {
                return;
            }
            _marked = value;
            UpdateColor();
        }
    }

    public bool Highlighted {
        get
        {
            return _highlighted;
        }
        set
        {
            if (_highlighted == value) {
                return;
            }
            _highlighted = value;
            UpdateColor();
        }
    }

    public bool Activated {
        get
        {
            return _activated;
        }
        set
        {
            if (_activated == value)
            {
                return;
            }
            _activated = value;
            UpdateColor();
            // Deactivating also clears the area flag so the GUI manager sees the exit.
            if (!_activated){
                InArea = false;
            }
        }
    }

    public float FontSize
    {
        get
        {
            return fontSize;
        }
        set
        {
            if (fontSize == value)
            {
                return;
            }
            fontSize = value;
            RefreshRect ();
        }
    }

    private void RefreshRect ()
    {
        // Before initialization there is no text or font size to measure.
        if (!initialized) {
            return;
        }
        var rect = UnityHelper.GetTextRect(font, fontSize, text, PositionAbsolute + new Vector2(PositionRelativeWidthX * Screen.width, 0) + PositionRelative * screenManager.UIScaling, relativeAnchor);
        // Listeners hear about the rect only when it actually changed.
        if (rect == GuiRect) {
            return;
        }

        GuiRect = rect;
        var flippedScreenRect = GuiRect;
        // GUI coordinates run down from the top, while screen coordinates run up from the bottom.
        // For example, on a 600-pixel-high screen, a rect at y 100 with height 50 becomes y 450.
        flippedScreenRect.y = Screen.height - flippedScreenRect.y - flippedScreenRect.height;
        ScreenRect = flippedScreenRect;
        if (EventButtonRectUpdated != null) {
            EventButtonRectUpdated (this);
        }
    }

    private void UpdateColor()
    {
        // States are checked in priority order: deactivated, then hovered, then marked, then
        // highlighted, then normal. A deactivated button shows the deactivated color even while
        // hovered.
        if (!Activated) {
            color = visualSettings.ButtonColorDeactivated;
        }
        else if (Hovering) {
            color = visualSettings.ButtonColorHovered;
        }
        else if (Marked) {
            color = visualSettings.ButtonColorMarked;
        }
        else if (Highlighted) {
            color = visualSettings.ButtonColorHighlighted;
        }
        else {
            color = visualSettings.ButtonColorNormal;   
        }
    }
}
