/*
 * Gives an explosion a delayed warning. Execute enables the component, which flashes every shape
 * between the warning colours and none, with a tick sound on each switch. The interval between
 * switches is eased across the delay range as time runs out. After timeTillExplosion, the
 * component runs the linked explosion reaction and disables itself.
 */
using UnityEngine;

public class ReactionExplosionWarningFlashing : Reaction
{
    [SerializeField]
    private Reaction explosion;

    [SerializeField]
    private float timeTillExplosion = 1;

    [SerializeField]
    private ParticleSystem particleSystemWarning;

    [SerializeField]
    private int sfxIndex = -1;

    private VisualSettings visualSettings;
    private BetweenFloat delay;
    private Countdown explosionCountdown;
    private float countdown = float.NaN;
    private int flashState;
    private AbstractShape[] shapes;

    protected override void Awake()
    {
        base.Awake();
        visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
        // Starting disabled keeps the sounds, particles and timer idle until Execute enables the
        // component.
        enabled = false;
        shapes = GetComponents<AbstractShape>();
    }

    private void OnEnable()
    {
        delay = visualSettings.ExplosionWarningFlashingSwitchDelay;
        countdown = delay.From;
        flashState = 0;
        // A new countdown on each enable gives every trigger the full warning time.
        explosionCountdown = new Countdown(timeTillExplosion);

        if (SoundsEnabled)
        {
            sfxManager.PlayExplosionWarningFlashingStarts(sfxIndex, transform.position.x);
            sfxManager.PlayExplosionWarningFlashingTicks(sfxIndex, transform.position.x);
        }

        UpdateColors();
        particleSystemWarning.Play();
    }

    public override void Execute()
    {
        enabled = true;
    }

    private void Update()
    {
        if (explosionCountdown.Update())
        {
            explosion.Execute();
            enabled = false;
        }
        else
        {
            countdown -= Time.deltaTime;

            if (countdown <= 0)
            {
                // The next interval is added to the leftover (zero or negative) time, so any
                // overshoot is carried over. For example, From 0.1, Range 0.4 and an eased value
                // of 0.5 give 0.3 seconds.
                countdown += delay.From + Ease.ChangeFloat(visualSettings.ExplosionWarningFlashingSwitchEase, explosionCountdown.Percent, 0,1,1) * delay.Range;
                flashState++;

                if (SoundsEnabled)
                {
                    sfxManager.PlayExplosionWarningFlashingTicks(sfxIndex, transform.position.x);
                }

                UpdateColors();
            }
        }
    }

    private void UpdateColors()
    {
        foreach (var shape in shapes)
        {
            // Even flash states pass the warning colours; odd states pass null for the fill and
            // glow.
            Color? fill = flashState % 2 == 0 ? visualSettings.ExplosionWarningColor : (Color?)null;
            Color? glow = flashState % 2 == 0 ? visualSettings.ExplosionWarningColorGlow : (Color?)null;

            shape.RefreshColors(fill, null, glow);
        }
    }
}
