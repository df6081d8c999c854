using System.Collections;
using UnityEngine;

/**
 * A background part that fades black over the screen every time the game is regenerating the background level.
 */
public class BackgroundPartRefreshOnLevelChange : MonoBehaviour
{
    /**
	 * The Level Manager props.
	 */
    private LevelManager levelManager;

    /**
	 * Delays in seconds on each level change event step.
	 */
    [SerializeField]
    private float levelChangeDelay = 1.0f;
    [SerializeField]
    private float levelChangeFadeOutTime = 0.5f;
    [SerializeField]
    private float levelChangeFadeWaitTime = 1.0f;
    [SerializeField]
    private float levelChangeFadeInTime = 0.5f;

    /**
	 * Cache scene dependent references.
	 */
    protected void Awake()
    {
        // The optional lookup lets this part run in scenes without a level manager; the null
        // checks below then skip subscribing.
        levelManager = LevelManager.InstanceOptional;
    }

    /**
	 * Subscribe to level changes.
	 */
    private void OnEnable()
    {
        if (levelManager != null)
        {
            levelManager.EventLevelFinished += OnNewLevel;
        }
    }

    /**
	 * Unsubscribe from level changes.
	 */
    private void OnDisable()
    {
        if (levelManager != null)
        {
            levelManager.EventLevelFinished -= OnNewLevel;
        }
    }

    /**
	 * Register level changes besides this one to regenerate the effect.
	 */
    private void OnNewLevel(int levelIndex, int score)
    {
        // Unlike the light group, this part always reacts to a finished level; it has no switch to
        // turn the refresh off.
        StartCoroutine(InterpolateToNewSettingsCoroutine());
    }

    /**
	 * This coroutine gets the black overlay coverage for as long as specified, then recalculates every value and lets it give up over time.
	 */
    private IEnumerator InterpolateToNewSettingsCoroutine()
    {
        BackgroundSupport support = BackgroundSupport.Instance;

        if (levelChangeDelay > 0)
            yield return new WaitForSeconds(levelChangeDelay);

        Countdown countdown = new Countdown(levelChangeFadeOutTime);

        while (countdown.TimeLeft > 0)
        {
            countdown.Update();
            // Percent goes from 0 to 1 while fading out, so the overlay turns fully black before
            // the background is regenerated.
            support.BlackOverlayValue = countdown.Percent;
            yield return null;
        }

        Background background = GetComponent<Background>();
        // Regenerating happens behind the full black overlay, which hides the pop of the new
        // background.
        background.Refresh();

        yield return new WaitForSeconds(levelChangeFadeWaitTime);

        countdown.Reset(levelChangeFadeInTime);

        while (countdown.TimeLeft > 0)
        {
            countdown.Update();
            // Inverting the percent lifts the overlay from black back to clear.
            support.BlackOverlayValue = 1 - countdown.Percent;
            yield return null;
        }
    }
}
