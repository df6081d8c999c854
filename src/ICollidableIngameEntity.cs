/*
 * Extends IIngameEntity with a collision test along a movement segment and per-second player
 * damage.
 */
using UnityEngine;

public interface ICollidableIngameEntity : IIngameEntity
{
    bool CheckCollision(Vector2 previousWorldPosition, Vector2 currentWorldPosition);
    float DamageToPlayerPerSecond { get; }
    void CollidingWithPlayer(PlayerShip playerShip);
}
