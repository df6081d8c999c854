/*
 * Shows health as a fill whose scale and gradient colour follow a 0 to 1 value. The HealthPercent
 * setter clamps and redraws immediately. After StartInterpolation, the fill instead eases from the
 * value shown at that moment toward the current percent, redrawn in Update while the countdown
 * runs. The label's visibility follows the info-level helper setting and updates when that setting
 * changes.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    // references
    [SerializeField]
    private Renderer healthBarFill;
    [SerializeField]
    private Gradient gradient;
    [SerializeField]
    private GameObject label;

    private Settings settings;

    // constants
    [SerializeField]
    private float startValue;
    [SerializeField]
    private float interpolationTime = 1.0f;
    [SerializeField]
    private bool interpolationTimeScaledByPercentLost = true;
    [SerializeField]
    private EaseType interpolationEase = EaseType.EaseOutCubic;

    // variables
    private Countdown interpolationCountdown;
    private float interpolationStartValue;

    /// <summary>
    /// NaN marks "not yet set", so a value assigned before Awake is not replaced by startValue.
    /// </summary>
    private float _healthPercent = float.NaN;

    void Awake()
    {
        this.settings = Settings.Instance;

        this.interpolationCountdown = new Countdown(this.interpolationTime);

        if (float.IsNaN(this._healthPercent))
        {
            this._healthPercent = this.startValue;
        }
    }

    void OnEnable()
    {
        // Enabling cancels any running interpolation, so the bar jumps to the current health.
        this.interpolationCountdown.TimeLeft = 0.0f;
        this.UpdateDisplay();
        this.RefreshVisibility();

        this.settings.EventInfoLevelChanged += this.RefreshVisibility;
    }

    void OnDisable()
    {
        this.settings.EventInfoLevelChanged -= this.RefreshVisibility;
    }

    void Update()
    {
        if (this.interpolationCountdown.TimeLeft > 0.0f)
        {
            this.interpolationCountdown.Update();
            this.UpdateDisplay();
        }
    }

    public void StartInterpolation()
    {
        this.interpolationStartValue = this.DisplayedHealth;

        if (this.interpolationTimeScaledByPercentLost)
        {
            // Scales the duration by the missing share of health. A displayed 0.75 with
            // interpolationTime 1 takes 0.25 seconds, and full health takes none.
            this.interpolationCountdown.Reset((1.0f - this.interpolationStartValue) * this.interpolationTime);
        }
        else
        {
            this.interpolationCountdown.Reset(this.interpolationTime);
        }
    }

    private void RefreshVisibility()
    {
        this.label.SetActive(this.settings.InfoLevelShowHelpers);
    }

    public float HealthPercent
    {
        get { return this._healthPercent; }
        set { 
            value = Mathf.Clamp01(value);

            if (this._healthPercent == value)
            {
                return;
            }

            this._healthPercent = value;
            this.UpdateDisplay();
        }
    }

    private float DisplayedHealth { get
    {
        // The setter can run before Awake creates the countdown; the fill then reads as 0 for that
        // redraw.
        if (this.interpolationCountdown == null)
        {
            return 0.0f;
        }

        if (this.interpolationCountdown.ReachedZero)
        {
            return this._healthPercent;
        }
        else
        {
            // Eased progress moves the shown value from the snapshot taken in StartInterpolation
            // toward the current health.
            return Mathf.Lerp(this.interpolationStartValue, this._healthPercent, this.interpolationCountdown.PercentEased(this.interpolationEase));
        }
    } }

    private void UpdateDisplay()
    {
        float displayedHealth = this.DisplayedHealth;

        // The displayed health is passed as the first scale component of the fill.
        UnityHelper.SetLocalScale(healthBarFill.transform, displayedHealth, null, null);
        healthBarFill.material.color = gradient.Evaluate(displayedHealth);
    }
}
