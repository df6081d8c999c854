/*
 * Detaches this object from its enclosing Enemy when that enemy is removed, so pooling or
 * destroying the enemy leaves this child behind.
 */
using UnityEngine;

public class DontDestroyEnemyChildGameObject : MonoBehaviour
{
    private Enemy enemy;

    private void Awake()
    {
        enemy = UnityHelper.GetComponentParentHierachy<Enemy>(this);
        enemy.EventRemoved += EnemyOnEventRemoved;
    }
    
    private void OnDestroy()
    {
        if (enemy != null)
        {
            enemy.EventRemoved -= EnemyOnEventRemoved;
        }
    }

    private void EnemyOnEventRemoved()
    {
        // Clearing the reference keeps OnDestroy from unsubscribing from an enemy that has already
        // been removed.
        enemy = null;
        transform.parent = null;
    }
}
