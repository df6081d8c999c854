/*
 * When the player ship collides with the entity, spawns an explosion at the ship's position rather
 * than the entity's. It then removes the entity, or keeps it and allows no further explosion until
 * the spawned one is destroyed.
 */
using UnityEngine;

public class ReactionOnPlayerCollisionExplode : BehaviourBase
{
    [SerializeField]
    private Explosion explosionPrefab;

    [SerializeField]
    private float explosionRadius = 1;

    [SerializeField]
    private bool destroyThis = true;

    /// <summary>
    /// Set on the first hit and cleared in OnEnable, or when the kept explosion has been destroyed.
    /// </summary>
    private bool exploding;

    private Explosion explosionWaitingForFinish;

    private void OnEnable()
    {
        exploding = false;
        ingameEntity.EventCollidedWithPlayer += OnCollisionWithPlayer;
    }

    private void OnDisable()
    {
        ingameEntity.EventCollidedWithPlayer -= OnCollisionWithPlayer;
    }

    private void Update()
    {
        if (exploding && !destroyThis)
        {
            // A destroyed explosion reads as null in Unity, which re-arms the reaction.
            if (explosionWaitingForFinish == null)
            {
                exploding = false;
            }
        }
    }

    private void OnCollisionWithPlayer(PlayerShip playerShip)
    {
        if (!exploding)
        {
            exploding = true;
            // The explosion is centred on the player ship.
            var explosion = UnityHelper.InstantiateGameObject(explosionPrefab, playerShip.transform.position);
            explosion.Initialize(explosionRadius, SoundsEnabled);

            if (destroyThis)
            {
                Remove();
            }
            else
            {
                explosionWaitingForFinish = explosion;
            }
        }
    }
}
