/*
 * A hook that Enemy.Initialize runs on a new enemy before that enemy's entity setup.
 */
using UnityEngine;

public abstract class EnemyPostCreationAction
{
    public abstract void Execute(Enemy enemy);
}
