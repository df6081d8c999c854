/*
 * Runs all listed reactions once, time seconds after each enable.
 */
using UnityEngine;

public class ReactionTriggerTimeout : BehaviourBase
{
    [SerializeField]
    private Reaction[] reactions;

    [SerializeField]
    private float time;

    private Countdown countdown;

    private void OnEnable()
    {
        // A new countdown on each enable re-arms the single firing.
        countdown = new Countdown(time);
    }

    private void FixedUpdate()
    {
        if (countdown == null)
        {
            return;
        }

        if (countdown.Update(DeltaTime))
        {
            foreach (var reaction in reactions)
            {
                reaction.Execute();
            }

            // Clearing the countdown makes FixedUpdate return early until the next enable.
            countdown = null;
        }
    }
}
