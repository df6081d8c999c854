/*
 * In booth mode, detects an idle player and, after a first countdown, shows a full-screen prompt
 * with a second countdown. When that runs out, the game returns to the booth menu. Update resets
 * both countdowns and the idle time on any mouse, keyboard or gamepad input; otherwise it runs the
 * show countdown, then the switch countdown. While the prompt shows, Escape or gamepad Back
 * switches at once, and F1 adds 60 seconds. SwitchBack raises EventSwitchBack, then uses the main
 * menu manager if one exists, otherwise the in-game menu manager.
 */
using UnityEngine;

public class WidgetSwitchBackToBoothMode : MonoBehaviour
{
    private LanguageManager languageManager;
    private VisualSettings visualSettings;
    private ScreenManager screenManager;
    private Settings settings;
    private PointInputManager pointInputManager;
    private ChooseGamepadInput chooseGamepadInput;

    /// <summary>
    /// Runs first; the prompt appears once it reaches zero.
    /// </summary>
    private Countdown showCountdown;
    /// <summary>
    /// Only counts down after showCountdown's TimeLeft is no longer above zero.
    /// </summary>
    private Countdown switchCountdown;

    /// <summary>
    /// Read only in OnEnable, so a change to Settings.BoothMode takes effect on the next enable.
    /// </summary>
    private bool isBoothMode;
    /// <summary>
    /// Stays null when overlayColor alpha is zero or less, and OnGUI then draws no overlay.
    /// </summary>
    private Texture2D overlayTexture;

    [SerializeField]
    private float timeUntilShow = 30f;
    [SerializeField]
    private float timeUntilSwitchAfterShowing = 30f;
    [SerializeField]
    private string textKey = "WidgetSwitchBackToBoothMode.Text";
    [SerializeField]
    private float horizontalPercent = 0.5f;
    [SerializeField]
    private float verticalPercent = 0.5f;
    [SerializeField]
    private float fontSize = 0.08f;
    [SerializeField]
    private Color overlayColor = new Color(0, 0, 0, 1);

    public delegate void SwitchBackDelegate(float idleTimeSpent);

    public event SwitchBackDelegate EventSwitchBack;

    private void Awake()
    {
        this.languageManager = LanguageManager.Instance;
        this.visualSettings = VisualSettings.Instance;
        this.screenManager = ScreenManager.Instance;
        this.settings = Settings.Instance;
        this.pointInputManager = PointInputManager.Instance;
        this.chooseGamepadInput = ChooseGamepadInput.Instance;

        // Both countdowns take the serialized values at Awake, so later edits to those fields
        // don't reach them.
        this.showCountdown = new Countdown(this.timeUntilShow);
        this.switchCountdown = new Countdown(this.timeUntilSwitchAfterShowing);

        if (this.overlayColor.a <= 0)
        {
            return;
        }

        // A 1x1 texture of overlayColor, stretched over the whole screen in OnGUI; Apply uploads
        // the pixel.
        this.overlayTexture = new Texture2D(1, 1);
        this.overlayTexture.SetPixel(0, 0, this.overlayColor);
        this.overlayTexture.Apply();
    }

    private void OnDestroy()
    {
        if (this.overlayTexture != null)
        {
            // Textures created at runtime are not freed with the component, so this one is
            // destroyed here.
            Destroy(this.overlayTexture);
            this.overlayTexture = null;
        }
    }

    private void OnEnable()
    {
        this.isBoothMode = this.settings.BoothMode;

        if (!this.isBoothMode)
        {
            return;
        }

        // A re-enabled widget starts with full countdowns and zero idle time.
        this.Reset();
    }

    // PUBLIC PROPERTIES

    public float TimeUntilShow
    {
        get
        {
            return this.timeUntilShow;
        }
    }

    public float TimeUntilSwitchAfterShowing
    {
        get
        {
            return this.timeUntilSwitchAfterShowing;
        }
    }

    /// <summary>
    /// Grows by deltaTime on every idle booth-mode frame and returns to zero on any interaction.
    /// </summary>
    public float PlayerIsIdleTime
    {
        get;
        set;
    }

    // PRIVATE METHODS

    private void Update()
    {
        if (!this.isBoothMode)
        {
            return;
        }

        var gamepadInput = this.chooseGamepadInput.GamepadInput;

        // SWITCH BACK
        if (this.showCountdown.ReachedZero)
        {
            // Reached only while the prompt shows; returning skips the idle bookkeeping for this
            // frame.
            if (Input.GetKeyDown(KeyCode.Escape) || gamepadInput.GetButton(GamepadInput.Button.Back))
            {
                this.SwitchBack();
                return;
            }

            // F1 is excluded from the keyboard test below, so it extends the prompt without
            // counting as interaction.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                this.switchCountdown.TimeLeft += 60f;
            }
        }

        // INTERACTION?
        bool isInteracting =
            // Mouse moved or pressed
            this.pointInputManager.LockedMouseDelta.sqrMagnitude > 0f ||
            this.pointInputManager.GetMouseButton(0) ||
            this.pointInputManager.GetMouseButton(1) ||

            // Any keyboard input
            (Input.anyKeyDown && !Input.GetKeyDown(KeyCode.F1)) ||

            // Any gamepad input
            gamepadInput.GetAxis(1, GamepadInput.Axis.PrimaryX) != 0 ||
            gamepadInput.GetAxis(1, GamepadInput.Axis.PrimaryY) != 0 ||
            gamepadInput.GetAxis(1, GamepadInput.Axis.Trigger) != 0 ||
            gamepadInput.GetButton(GamepadInput.Button.A) ||
            gamepadInput.GetButton(GamepadInput.Button.B) ||
            gamepadInput.GetButton(GamepadInput.Button.X) ||
            gamepadInput.GetButton(GamepadInput.Button.Y);

        // Gamepad axes are read for player 1 only.
        if (isInteracting)
        {
            this.Reset();
            return;
        }

        this.PlayerIsIdleTime += Time.deltaTime;

        // With the defaults 30 and 30, the prompt appears after 30 idle seconds, and SwitchBack
        // runs once switchCountdown.Update returns true.
        if (this.showCountdown.TimeLeft > 0)
        {
            this.showCountdown.Update();
        }
        else
        {
            if (this.switchCountdown.Update())
            {
                this.SwitchBack();
                return;
            }
        }
    }

    private void SwitchBack()
    {
        if (this.EventSwitchBack != null)
        {
            // The argument is TimeUntilShow plus switchCountdown.TimePassed; with defaults, a
            // TimePassed of 5 gives 35.
            this.EventSwitchBack(this.TimeUntilShow + this.switchCountdown.TimePassed);
        }

        // DIRTY-ISH CODE! But gets the job done!
        var mainMenuManager = MainMenuManager.Instance;
        // Either this instance or IngameMenuManager.Instance has to exist for the switch to
        // happen.
        if (mainMenuManager != null)
        {
            mainMenuManager.SwitchToBoothMode();
            return;
        }

        var ingameMenuManager = IngameMenuManager.Instance;
        ingameMenuManager.SwitchToMainMenu();
    }

    private void OnGUI()
    {
        if (!this.isBoothMode)
        {
            return;
        }

        if (!this.showCountdown.ReachedZero)
        {
            return;
        }

        // A lower depth draws this GUI in front of OnGUI output that has a higher depth.
        GUI.depth = -10;

        if (this.overlayTexture != null)
        {
            // White tint leaves the texture's own colour unchanged.
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), this.overlayTexture);
        }

        UnityHelper.SetFont(this.visualSettings.FontDefault, this.fontSize);

        // The text is measured with the two-digit value 99 and the rect's corner is then used as a
        // fixed origin, so the text doesn't shift as digits change. The vertical position uses
        // UIScaling, not Screen.height.
        Rect bounds = UnityHelper.GetTextRect(this.languageManager.Get(this.textKey, "99"), new Vector2(this.horizontalPercent * Screen.width, this.verticalPercent * this.screenManager.UIScaling), UnityHelper.AnchorCenter);

        // The shown value is the ceiling of TimeLeft with a floor of 1: 12.3 shows 13, and 0.2 or
        // 0 shows 1.
        UnityHelper.ShowText(
            this.languageManager.Get(this.textKey, Mathf.Max(1, Mathf.CeilToInt(this.switchCountdown.TimeLeft))),
            new Vector2(bounds.x, bounds.y),
            UnityHelper.AnchorUpperLeft,
            Color.white,
            TextAlignment.Center,
            false,
            false);
    }

    /// <summary>
    /// Called from OnEnable and on every interaction.
    /// </summary>
    private void Reset()
    {
        this.showCountdown.Reset();
        this.switchCountdown.Reset();
        this.PlayerIsIdleTime = 0f;
    }
}
