/*
 * Central point for creating enemies. It keeps the inspector-assigned creators in a lookup by
 * name, and it sends every instantiation through one Initialize step that parents, renames,
 * initializes and flattens the new object. It also searches for random spawn positions that pass a
 * caller-supplied check and spreads enemies of the same name apart. Awake fetches the
 * ScreenManager, EntityManager and PersistentPlayerData singletons and creates the default parent
 * object, so all of them must exist by then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
	[SerializeField]
	private EnemyCreator[] enemyCreators;

	private ScreenManager screenManager;

	private EntityManager entityManager;

	private PersistentPlayerData persistentPlayerData;

	/// <summary>
	/// Filled in Awake; when two creators share a name, the later one wins.
	/// </summary>
	private Dictionary<string, EnemyCreator> enemyCreatorsByName;

	/// <summary>
	/// Cap on random samples in FindPosition.
	/// </summary>
	private const int SpawnWithoutCollisionTries = 200;

	/// <summary>
	/// Source of the values handed out by GetNextGroupId.
	/// </summary>
	private int runningGroupId;

	public IEnumerable<EnemyCreator> AllEnemyCreators => enemyCreators;

	/// <summary>
	/// New enemies are parented here. Callers may redirect it; it starts as DefaultEnemyGroup.
	/// </summary>
	public Transform CurrentEnemyParent { get; set; }

	public Transform DefaultEnemyGroup { get; private set; }

	private void Awake()
	{
		screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
		screenManager.EventAspectRatioChanged += OnAspectRatioChanged;
		entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		persistentPlayerData = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance;
		DefaultEnemyGroup = new GameObject("Enemies").transform;
		CurrentEnemyParent = DefaultEnemyGroup;
		enemyCreatorsByName = new Dictionary<string, EnemyCreator>();
		foreach (EnemyCreator enemyCreator in enemyCreators)
		{
			enemyCreatorsByName[enemyCreator.name] = enemyCreator;
		}
		runningGroupId = 0;
	}

	private void Start()
	{
	}

	public EnemyCreator GetEnemyCreatorByName(string enemyName)
	{
		if (enemyCreatorsByName.ContainsKey(enemyName))
		{
			return enemyCreatorsByName[enemyName];
		}
		return null;
	}

	public bool DoesEnemyCreatorExist(string enemyName)
	{
		return enemyCreatorsByName.ContainsKey(enemyName);
	}

	/// <summary>
	/// Records the instantiation under the prefab's name, then leaves placement to the creator,
	/// with the entity manager's area, border and position check.
	/// </summary>
	public List<GameObject> SpawnEnemyNormally(EnemyCreator prefab, float timeShiftOffset, Enemy.EnemyMode mode, IEnumerable<EnemyPostCreationAction> postCreationActions)
	{
		persistentPlayerData.EnemyInstantiated(prefab.name);
		return prefab.SpawnEnemy(this, entityManager.ScreenArea, entityManager.Border, timeShiftOffset, mode, entityManager.SpawnPositionOkay, postCreationActions);
	}

	public GameObject InstantiateEnemy(GameObject prefab, Enemy.InitializationData initializationData, bool appear)
	{
		GameObject newEnemyObject = UnityEngine.Object.Instantiate(prefab);
		Initialize(newEnemyObject, initializationData, appear);
		return newEnemyObject;
	}

	public T InstantiateEnemy<T>(T prefab, Enemy.InitializationData initializationData, bool appear) where T : Component
	{
		GameObject newEnemyObject = UnityEngine.Object.Instantiate(prefab.gameObject);
		Initialize(newEnemyObject, initializationData, appear);
		return newEnemyObject.GetComponent<T>();
	}

	public T InstantiateEnemy<T>(T prefab, Enemy.InitializationData initializationData, bool appear, Vector3 position, Quaternion rotation = default(Quaternion)) where T : Component
	{
		GameObject newEnemyObject = UnityEngine.Object.Instantiate(prefab.gameObject, position, rotation);
		Initialize(newEnemyObject, initializationData, appear);
		return newEnemyObject.GetComponent<T>();
	}

	/// <summary>
	/// Parenting comes first, so the z reset below works in the parent's local space. The clone
	/// must carry an Enemy component, which is initialized before its position is flattened.
	/// </summary>
	private void Initialize(GameObject newEnemyObject, Enemy.InitializationData initializationData, bool appear)
	{
		newEnemyObject.transform.parent = CurrentEnemyParent;
		UnityHelper.StripCloneFromName(newEnemyObject);
		newEnemyObject.GetComponent<Enemy>().Initialize(initializationData);
		Vector3 localPosition = newEnemyObject.transform.localPosition;
		localPosition.z = 0f;
		newEnemyObject.transform.localPosition = localPosition;
		// Only Normal-mode enemies get the appearing spawner wrapper.
		if (appear && initializationData.Mode == Enemy.EnemyMode.Normal)
		{
			entityManager.WrapInEntitySpawnerAppearing(newEnemyObject);
		}
	}

	public void DestroyAllEnemies()
	{
		foreach (Enemy enemy in UnityEngine.Object.FindObjectsOfType<Enemy>())
		{
			// DestroyImmediate removes them at once, so a search later in the same frame no longer
			// finds them.
			UnityEngine.Object.DestroyImmediate(enemy.gameObject);
		}
	}

	public EnemyCreator RandomEnemyCreator => GeneralHelper.RandomElement(enemyCreators);

	private void OnAspectRatioChanged()
	{
		// Only the default group is refit; enemies under another CurrentEnemyParent are left as
		// they are.
		entityManager.UpdateAreaForEntities(DefaultEnemyGroup, entityManager.ScreenArea);
	}

	/// <summary>
	/// Returns the value from before the increment: 0, then 1, then 2, and so on.
	/// </summary>
	public int GetNextGroupId()
	{
		runningGroupId++;
		return runningGroupId - 1;
	}

	public Vector3 FindPosition(Enemy enemy, int numberOfPositions, SpawnPositionOkay spawnPositionOkay)
	{
		numberOfPositions = Mathf.Max(numberOfPositions, 1);
		int triesLeft = SpawnWithoutCollisionTries;
		IMovingEntity movingEntity = UnityHelper.GetComponentByInterface<IMovingEntity>(enemy);
		float boundingRadius = movingEntity.BoundingRadius;
		List<Vector2> positions = null;
		// For a single position the list stays null and the first acceptable sample is returned at
		// once.
		if (numberOfPositions > 1)
		{
			positions = new List<Vector2>();
		}
		do
		{
			Vector2 position = GeneralHelper.RandomPosition(movingEntity.UseableArea, 0f);
			if (spawnPositionOkay(position, boundingRadius))
			{
				if (positions == null)
				{
					return position;
				}
				positions.Add(position);
			}
			triesLeft--;
			// The counter starts at 200 and the loop stops once it drops below zero, so at most
			// 201 samples are taken.
			if (triesLeft < 0)
			{
				break;
			}
		}
		while (positions == null || positions.Count < numberOfPositions);
		if (positions == null || positions.Count == 0)
		{
			// When no sample passed the check, an unchecked random position is used.
			return GeneralHelper.RandomPosition(movingEntity.UseableArea, 0f);
		}
		return ChooseBestPosition(positions, enemy);
	}

	/// <summary>
	/// Scores each candidate by the product of its distances to other enemies with the same name,
	/// starting from 0.01, and keeps the highest. Distances 2 and 3 give 0.06, which loses to 1 and
	/// 10 giving 0.1. With no same-name enemies every score is 0.01, and the strict comparison
	/// keeps the first candidate. An empty list returns zero.
	/// </summary>
	public Vector2 ChooseBestPosition(List<Vector2> positions, Enemy placingEnemy)
	{
		if (positions.Count == 0)
		{
			return Vector2.zero;
		}
		if (positions.Count == 1)
		{
			return positions[0];
		}
		Enemy[] otherEnemies = UnityEngine.Object.FindObjectsOfType<Enemy>().Where((Enemy enemy) => enemy != placingEnemy).ToArray();
		Vector2 result = Vector2.zero;
		float bestScore = float.NegativeInfinity;
		foreach (Vector2 position in positions)
		{
			float score = 0.01f;
			foreach (Enemy otherEnemy in otherEnemies)
			{
				if (otherEnemy.name == placingEnemy.name)
				{
					score *= Vector2.Distance(position, otherEnemy.transform.position);
				}
			}
			if (score > bestScore)
			{
				result = position;
				bestScore = score;
			}
		}
		return result;
	}
}
