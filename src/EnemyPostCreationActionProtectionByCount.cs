/*
 * A post-creation action that attaches a BehaviourProtectionByRemainingEnemyCount to the enemy.
 * The component receives the allowed remaining count and the enemy's moving-entity effect radius.
 * One instance can be shared across enemies, and each enemy gets its own component.
 */
using UnityEngine;

public class EnemyPostCreationActionProtectionByCount : EnemyPostCreationAction
{
    private int remainingEnemiesAllowed;

    public EnemyPostCreationActionProtectionByCount(int remainingEnemiesAllowed)
    {
        this.remainingEnemiesAllowed = remainingEnemiesAllowed;
    }

    public override void Execute(Enemy enemy)
    {
        BehaviourProtectionByRemainingEnemyCount protectionBehaviour = enemy.gameObject.AddComponent<BehaviourProtectionByRemainingEnemyCount>();
        float effectRadius = enemy.GetComponentByInterface<IMovingEntity>().EffectRadius;
        protectionBehaviour.Initialize(remainingEnemiesAllowed, effectRadius);
    }
}
