/*
 * Runs every listed reaction when the entity collides with a solid, with the player ship, or both.
 * Each source is switched on by its own flag.
 */
using UnityEngine;

public class ReactionTriggerCollision : BehaviourBase
{
    [SerializeField]
    private Reaction[] reactions;

    [SerializeField]
    private bool explodingWhenCollidingWithSolid = true;

    [SerializeField]
    private bool explodingWhenCollidingWithPlayer = true;

    private void OnEnable()
    {
        if (explodingWhenCollidingWithSolid)
        {
            ingameEntity.EventCollidedWithSolid += OnCollision;
        }

        if (explodingWhenCollidingWithPlayer)
        {
            ingameEntity.EventCollidedWithPlayer += OnCollisionWithPlayer;
        }
    }

    private void OnDisable()
    {
        // The same flags decide both subscribing and unsubscribing, so they must not change
        // between OnEnable and OnDisable.
        if (explodingWhenCollidingWithSolid)
        {
            ingameEntity.EventCollidedWithSolid -= OnCollision;
        }

        if (explodingWhenCollidingWithPlayer)
        {
            ingameEntity.EventCollidedWithPlayer -= OnCollisionWithPlayer;
        }
    }

    private void OnCollision()
    {
        foreach (var reaction in reactions)
        {
            reaction.Execute();
        }
    }

    private void OnCollisionWithPlayer(PlayerShip playerShip)
    {
        // The ship argument is unused; a player hit runs the same reactions as a solid hit.
        foreach (var reaction in reactions)
        {
            reaction.Execute();
        }
    }
}
