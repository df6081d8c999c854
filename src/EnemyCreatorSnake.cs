/*
 * Builds a snake from one SplineTraverserRandom and one enemy per non-null follower prefab, all
 * sharing a single group id. It re-randomizes the traverser points until every follower position
 * lies inside the usable area and passes spawnPositionOkay, or until the tries run out. It then
 * binds each follower to the traverser and gives each empty prefab slot a plain traverser follower
 * instead. It returns the traverser followed by the spawned enemies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EnemyCreatorSnake : EnemyCreator
{
    [SerializeField]
    private SplineTraverserRandom splineTraverserPrefab;
    [SerializeField]
    private MovementFollowSpline[] splineFollowerPrefabs;

    /// <summary>
    /// After this many randomizations, the last point set is kept even if some positions fail the
    /// checks.
    /// </summary>
    private const int SpawnWithoutCollisionTries = 200;

    public EnemyCreatorSnake()
    {

    }

    public override List<GameObject> SpawnEnemy(EnemyManager enemyManager, Rect fullArea, float areaBorder, float timeShiftOffset, Enemy.EnemyMode mode, SpawnPositionOkay spawnPositionOkay, IEnumerable<EnemyPostCreationAction> postCreationActions)
    {
        List<GameObject> addedEnemies = new List<GameObject>();
        int groupId = enemyManager.GetNextGroupId();
        
        SplineTraverserRandom spawnedSplineTraverser = UnityHelper.InstantiateGameObject(splineTraverserPrefab);
        spawnedSplineTraverser.transform.parent = enemyManager.CurrentEnemyParent;
        spawnedSplineTraverser.transform.localPosition = Vector3.zero;
        addedEnemies.Add(spawnedSplineTraverser.gameObject);


        int snakePatterns = splineFollowerPrefabs.Length;
        MovementFollowSpline[] spawnedSplineFollowers = new MovementFollowSpline[snakePatterns];
        for (int i = 0; i < snakePatterns; i++)
        {
            // Prefabs are taken in reverse order, so with three prefabs, spawned slot 0 comes from
            // prefab index 2.
            MovementFollowSpline splineFollowerPrefab = splineFollowerPrefabs[snakePatterns - 1 - i];
            if (splineFollowerPrefab != null)
            {
                // Every segment receives the same groupId, so they count as one group.
                MovementFollowSpline spawnedSplineFollower = enemyManager.InstantiateEnemy(splineFollowerPrefab, new Enemy.InitializationData(fullArea, areaBorder, groupId, timeShiftOffset, mode, postCreationActions), true);
                spawnedSplineFollowers[i] = spawnedSplineFollower;
                addedEnemies.Add(spawnedSplineFollower.gameObject);
            }
        }

        // Slot 0 holds the spawned copy of the last prefab entry, so that entry must be non-null;
        // its usable area and radius apply to the whole snake.
        Rect useableArea = spawnedSplineFollowers[0].GetComponentByInterface<IMovingEntity>().UseableArea;

        spawnedSplineTraverser.Initialize(useableArea);

        // The traverser takes its frozen state from the first segment's entity.
        spawnedSplineTraverser.IngameEntityFrozenOverride = spawnedSplineFollowers[0].GetComponent<ShapedIngameEntity>();

        // choose spline traverser positions before spawning them so they don't collide with normal enemies
        int triesLeft = SpawnWithoutCollisionTries;
        float enemyRadius = spawnedSplineFollowers[0].GetComponentByInterface<IMovingEntity>().BoundingRadius;
        Vector2[] traverserPositions;
        do
        {
            spawnedSplineTraverser.RandomizePoints();
            // One position is produced per prefab slot, including empty slots.
            traverserPositions = spawnedSplineTraverser.GetUncachedPositions(snakePatterns);

            triesLeft--;
            if (triesLeft <= 0)
            {
                Debug.Log("EnemyCreatorSnake: Tries exhausted, aborting");
                break;
            }
        } while (traverserPositions.Any((Vector2 point) => { return !useableArea.Contains(point) || !spawnPositionOkay(point, enemyRadius); }));

        for (int i = 0; i < snakePatterns; i++)
        {
            MovementFollowSpline spawnedSplineFollower = spawnedSplineFollowers[i];
            // An empty slot gets an extra traverser follower without an enemy, so the following
            // slots keep their spacing along the spline.
            if (spawnedSplineFollower == null)
            {
                spawnedSplineTraverser.AddFollower();
            }
            else
            {
                spawnedSplineFollower.RegisteredSplineTraverser = spawnedSplineTraverser;
            }
        }

        return addedEnemies;
    }
}
