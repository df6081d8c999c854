/*
 * Base for prefabs that spawn one or more enemy objects through an EnemyManager and return every
 * GameObject they added.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class EnemyCreator : MonoBehaviour
{
    public abstract List<GameObject> SpawnEnemy(EnemyManager enemyManager, Rect fullArea, float areaBorder, float timeShiftOffset, Enemy.EnemyMode mode, SpawnPositionOkay spawnPositionOkay, IEnumerable<EnemyPostCreationAction> postCreationActions);
}
