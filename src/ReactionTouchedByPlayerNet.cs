/*
 * When a player net starts touching the entity, runs each listed reaction in array order. It
 * listens only while enabled.
 */
using UnityEngine;

public class ReactionTouchedByPlayerNet : BehaviourBase
{
    [SerializeField]
    private Reaction[] reactions;

    private void OnEnable()
    {
        ingameEntity.EventTouchedByNetStarted += OnTouchedNet;
    }

    private void OnDisable()
    {
        ingameEntity.EventTouchedByNetStarted -= OnTouchedNet;
    }

    private void OnTouchedNet(PlayerNet net)
    {
        foreach (var reaction in reactions)
        {
            reaction.Execute();
        }
    }
}
