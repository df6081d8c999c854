/*
 * Reuses deactivated GameObjects instead of instantiating new ones, grouping them by name with the
 * clone suffix stripped. InstantiateOrGet takes the last instance from the matching pool and
 * reinitializes it, or, when the pool is empty, creates a new one, through EnemyManager if the
 * prefab has an Enemy component. AddToPool deactivates an instance and parents it under this
 * manager. A pool is created on the first request for a name, so AddToPool and IsRegistered work
 * only for names requested before.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PoolManager : SingletonMonoBehaviour<PoolManager>
{
    /// <summary>
    /// One list per identifier, holding inactive instances parented under this object.
    /// </summary>
    private Dictionary<string, List<GameObject>> pools;

    private EnemyManager enemyManager;

    private void Awake()
    {
        pools = new Dictionary<string, List<GameObject>>();

        enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
    }

    public GameObject InstantiateOrGetNormal(GameObject prefab)
    {
        // Default data for plain objects; it is used only if the pooled or new object has an Enemy
        // component.
        return InstantiateOrGet(prefab, new Enemy.InitializationData(new Rect(), 0, -1, 0, Enemy.EnemyMode.Normal, null));
    }

    public GameObject InstantiateOrGetEnemy(GameObject prefab, Enemy.InitializationData initializationData)
    {
        return InstantiateOrGet(prefab, initializationData);
    }

    private GameObject InstantiateOrGet(GameObject prefab, Enemy.InitializationData initializationData)
    {
        string identifier = GetIdentifier(prefab);

        GameObject instance = null;

        if (pools.ContainsKey(identifier))
        {
            var list = pools[identifier];
            if (list.Count > 0)
            {
                // Taking from the end keeps removal cheap and reuses the most recently returned
                // instance first.
                instance = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);

                // Detached and reset to the prefab's pose before activation, so a reused object
                // starts like a fresh instance.
                instance.transform.parent = null;
                UnityHelper.CopyPositionAndRotatationFrom(instance.transform, prefab.transform);

                Enemy enemy = instance.GetComponent<Enemy>();
                if (enemy != null)
                {
                    enemy.Initialize(initializationData);
                }

                instance.SetActive(true);

                // Lets components on the reused object reset themselves; objects without such a
                // handler raise no error.
                instance.SendMessage("OnPoolReactivate", SendMessageOptions.DontRequireReceiver);
            }
        }
        else    // Add a new pool
        {
            // Only registers the pool, so the first instance for a name is always newly created.
            pools[identifier] = new List<GameObject>();
        }

        // Because there were no gameObject in pool
        if (instance == null)
        {
            Enemy enemy = prefab.GetComponent<Enemy>();
            if (enemy)
            {
                instance = enemyManager.InstantiateEnemy(prefab, initializationData, false);
            }
            else
            {
                instance = UnityHelper.InstantiateGameObject(prefab);
                UnityHelper.StripCloneFromName(instance);
            }
        }

        return instance;
    }

    public bool IsRegistered(GameObject instance)
    {
        string identifier = GetIdentifier(instance);
        return pools.ContainsKey(identifier);
    }

    public void AddToPool(GameObject instance)
    {
        string identifier = GetIdentifier(instance);
        // Throws KeyNotFoundException when no pool exists for the identifier; IsRegistered tells
        // callers whether one does.
        pools[identifier].Add(instance);

        instance.SetActive(false);
        instance.transform.parent = transform;
    }

    public string GetIdentifier(GameObject gameObject)
    {
        // Clone suffix removed so an instance and its prefab map to the same pool.
        return UnityHelper.GetNameWithoutClone(gameObject);
    }

    // Wrappers

    public T InstantiateOrGetNormal<T>(T prefab) where T : Component
    {
        return InstantiateOrGetNormal(prefab.gameObject).GetComponent<T>();
    }

    public T InstantiateOrGetEnemy<T>(T prefab, Enemy.InitializationData initializationData) where T : Component
    {
        return InstantiateOrGetEnemy(prefab.gameObject, initializationData).GetComponent<T>();
    }

    public string GetIdentifier<T>(T component) where T : Component
    {
        return GetIdentifier(component.gameObject);
    }
}
