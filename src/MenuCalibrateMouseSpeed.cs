/*
 * Runs a calibration screen for the mouse sensitivity used while the cursor is locked. While the
 * menu is enabled, it turns off the speed-changed info message and forces the cursor to show, and
 * OnDisable undoes both and clears every pointer override that Update sets. Each frame, Update
 * locks the cursor, moves a world-space pointer by the locked mouse delta times the sensitivity,
 * and passes the result to GuiManager and PointInputManager as the simulated position. The Faster
 * and Slower buttons and the scroll wheel change the sensitivity. Continue marks it as set and
 * leaves through AfterMenuAction, or to the main menu when that action is null.
 */
using System;
using UnityEngine;

  public class MenuCalibrateMouseSpeed : Menu
  {
    #region Fields

    [SerializeField] private float fontSizeTitle = .12f;
    [SerializeField] private float titlePositionY = .01f;
    [SerializeField] private Color titleColor = Color.white;

    [SerializeField] private float menuButtonsStartY = .1f;
    [SerializeField] private float menuButtonsOffsetY = .1f;
    [SerializeField] private float fontSizeButtons = .05f;
    [SerializeField] private float buttonsOffsetFromBorder = .05f;

    private MainMenuManager mainMenuManager;
    private GuiManager guiManager;
    private PointInputManager pointInputManager;
    private Settings settings;

    private GuiButton buttonSlower;
    /// <summary>
    /// Persists across frames: while the cursor is locked, no absolute position is read, so the
    /// pointer exists only as this running sum.
    /// </summary>
    private Vector2 mousePositionWorld;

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
      settings = Settings.Instance;
      guiManager = GuiManager.Instance;
      pointInputManager = PointInputManager.Instance;

      AddButton("MenuCalibrateMouseSpeed.Continue", .5f, new Vector2(0, 1 - buttonsOffsetFromBorder),
        UnityHelper.AnchorLowerCenter, fontSizeButtons, OnBackOrContinue);
    }

    private void OnEnable()
    {
      settings.ShowMouseSpeedChangedInfoMessage = false;
      guiManager.ShowMouseCursorExplicit = true;
    }

    /// <summary>
    /// Unlocks the cursor and nulls both simulated positions, so the next screen goes back to the
    /// real mouse.
    /// </summary>
    private void OnDisable()
    {
      settings.ShowMouseSpeedChangedInfoMessage = true;

      UnityEngine.Screen.lockCursor = false;

      guiManager.ShowMouseCursorExplicit = false;
      guiManager.MousePositionIngameWorld = null;
      pointInputManager.SimulatedMousePositionScreen = null;
    }

    void Start()
    {
      int index = 1;

      AddButton("MenuCalibrateMouseSpeed.Faster", .5f, new Vector2(0, menuButtonsStartY + menuButtonsOffsetY * index),
          UnityHelper.AnchorUpperCenter, fontSizeButtons, OnFaster);
      index++;

      // Kept in a field so RefreshButtonEnabled can toggle it, which means it must be assigned
      // before the call just below.
      buttonSlower = AddButton("MenuCalibrateMouseSpeed.Slower", .5f, new Vector2(0, menuButtonsStartY + menuButtonsOffsetY * index),
          UnityHelper.AnchorUpperCenter, fontSizeButtons, OnSlower);

      RefreshButtonEnabled();
    }

    void OnGUI()
    {
      UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
      ShowTextLocalized("MenuCalibrateMouseSpeed.Title", new Vector2(Screen.width / 2f, titlePositionY * screenManager.UIScaling),
        UnityHelper.AnchorUpperCenter, titleColor, TextAlignment.Left);

      UnityHelper.SetFont(visualSettings.FontDefault, fontSizeButtons);
      // The speed readout sits at menuButtonsStartY (.1), above the buttons at .2 and .3, and the
      // alternative-controls hint below them uses slot 3 (.4).
      UnityHelper.ShowText(languageManager.Get("MenuCalibrateMouseSpeed.CurrentSpeed", settings.MouseSensitivityWhenLocked),
          new Vector2(Screen.width / 2f, menuButtonsStartY * screenManager.UIScaling),
          UnityHelper.AnchorUpperCenter, Color.white, TextAlignment.Center, shadow: false);

      UnityHelper.ShowText(languageManager.Get("MenuCalibrateMouseSpeed.AlternativControls"),
          new Vector2(Screen.width / 2f, (menuButtonsStartY + menuButtonsOffsetY * 3) * screenManager.UIScaling),
          UnityHelper.AnchorUpperCenter, Color.white, TextAlignment.Center, shadow: false);
    }

    void Update()
    {
      // Leaves at once in fullscreen, and this path does not set MouseSensitivityWhenLockedSet.
      if (Screen.fullScreen)
      {
        SwitchBackOrContinue();
        return;
      }

      // On the first frame the cursor is usually still unlocked, so the pointer starts at the real
      // mouse position. After that, a delta of (2, 0) at sensitivity 3 adds (6, 0).
      if (Screen.lockCursor)
        mousePositionWorld += pointInputManager.LockedMouseDelta * settings.MouseSensitivityWhenLocked;
      else
        mousePositionWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);

      guiManager.MousePositionIngameWorld = mousePositionWorld;

      // The lock is applied after the position is read, which is why the unlocked branch above can
      // run on the first frame.
      Screen.lockCursor = true;
      pointInputManager.SetSimulatedMousePositionWorld(mousePositionWorld);

      // Escape goes straight to the main menu, skipping AfterMenuAction and leaving the
      // sensitivity unmarked as set.
      if (Input.GetKeyDown(KeyCode.Escape))
        mainMenuManager.SwitchToMainMenu();

      // The cast truncates toward zero, so a fractional wheel delta such as 0.5 changes nothing,
      // and each whole step changes the sensitivity by one.
      int wheelDelta = (int)pointInputManager.ScrollWheelDelta;
      if (wheelDelta != 0)
      {
        settings.MouseSensitivityWhenLocked += wheelDelta;
        RefreshButtonEnabled();
      }
    }

    /// <summary>
    /// The only path in this class that sets MouseSensitivityWhenLockedSet to true.
    /// </summary>
    private void OnBackOrContinue(GuiButton button)
    {
      settings.MouseSensitivityWhenLockedSet = true;
      SwitchBackOrContinue();
    }

    private void SwitchBackOrContinue()
    {
      if (AfterMenuAction == null)
        mainMenuManager.SwitchToMainMenu();
      else
        AfterMenuAction();
    }

    private void OnFaster(GuiButton button)
    {
      settings.MouseSensitivityWhenLocked++;
      RefreshButtonEnabled();
    }

    private void OnSlower(GuiButton button)
    {
      settings.MouseSensitivityWhenLocked--;
      RefreshButtonEnabled();
    }

    private void RefreshButtonEnabled()
    {
      // Disables Slower once the value is 1 or lower. For example, 2 minus one press gives 1,
      // after which the button is off, so the buttons alone cannot push it below 1.
      buttonSlower.Activated = settings.MouseSensitivityWhenLocked > 1;
    }

    #endregion
  }
