/*
 * A post-creation action that attaches a BehaviourProtectionByRemainingEnemyNames to the enemy.
 * The component receives the allowed names and the enemy's moving-entity effect radius. One
 * instance can be shared, and each enemy receives the same array reference.
 */
using UnityEngine;

public class EnemyPostCreationActionProtectionByNames : EnemyPostCreationAction
{
    private string[] remainingEnemiesAllowed;
    
    public EnemyPostCreationActionProtectionByNames(string[] remainingEnemiesAllowed)
    {
        this.remainingEnemiesAllowed = remainingEnemiesAllowed;
    }

    public override void Execute(Enemy enemy)
    {
        BehaviourProtectionByRemainingEnemyNames protectionBehaviour = enemy.gameObject.AddComponent<BehaviourProtectionByRemainingEnemyNames>();
        float effectRadius = enemy.GetComponentByInterface<IMovingEntity>().EffectRadius;
        protectionBehaviour.Initialize(remainingEnemiesAllowed, effectRadius);
    }
}
