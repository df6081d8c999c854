/*
 * Fills the scene with randomly chosen enemies as a decorative backdrop. Awake looks up the
 * manager singletons and spawns a player prefab in backdrop mode. Start builds the pool of enemy
 * creators, taking either every creator or only the unlocked names that resolve, and then calls
 * Refresh. Refresh throws away the previous "Enemies" child and spawns enemyCount enemies under a
 * new one. Refresh depends on Start having filled the pool, and an aspect ratio change refits
 * everything under this object to the screen area.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class EnemyBackdrop : SingletonMonoBehaviour<EnemyBackdrop>
{
	[SerializeField]
	private int enemyCount = 10;

	[SerializeField]
	private Renderer overlay;

	[SerializeField]
	private Player playerPrefab;

	[SerializeField]
	private bool unlockAllEnemies;

	[SerializeField]
	private bool spawnInBackgroundMode = true;

	private ScreenManager screenManager;
	private EnemyManager enemyManager;
	private EntityManager entityManager;
	private PersistentPlayerData persistentPlayerData;
	/// <summary>
	/// One empty array, created in Awake and passed to every spawn call.
	/// </summary>
	private EnemyPostCreationAction[] enemyPostCreationActions;

	/// <summary>
	/// Stays null until Start runs, so Refresh called earlier would throw a NullReferenceException.
	/// </summary>
	private List<EnemyCreator> availableEnemies; 

	private GameObject enemyContainer;

	private void Awake()
	{
		screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
		enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
		entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		persistentPlayerData = PersistentSingletonMonoBehaviour<PersistentPlayerData>.Instance;

		//spawn invisible player
		SpawnInvisiblePlayer();

		//no post actions
		enemyPostCreationActions = new EnemyPostCreationAction[0];
	}

	private void OnEnable()
	{
		screenManager.EventAspectRatioChanged += OnAspectRatioChanged;
	}

    private void OnDisable()
    {
        screenManager.EventAspectRatioChanged -= OnAspectRatioChanged;
    }

    private void Start()
	{
		//prepare enemies to use
		if (unlockAllEnemies) {
			availableEnemies = enemyManager.AllEnemyCreators.ToList();
		}
		else {
			availableEnemies = new List<EnemyCreator>();
			// Unlocked names with no matching creator are skipped, and a name listed twice is
			// added twice, which makes it twice as likely to be picked.
			foreach (string enemyName in persistentPlayerData.UnlockedEnemies) {
				if (enemyManager.DoesEnemyCreatorExist(enemyName)) {
					availableEnemies.Add(enemyManager.GetEnemyCreatorByName(enemyName));
				}
			}
		}

		//actually spawn enemies
		Refresh();
	}

	public void Refresh()
	{
		// Destroying the old container takes all enemies from the previous Refresh with it; Unity
		// carries out the destroy at the end of the frame.
		if (enemyContainer != null) {
			Destroy(enemyContainer);
		}

		enemyContainer = new GameObject("Enemies");
		enemyContainer.transform.parent = transform;
		enemyContainer.transform.localPosition = Vector3.zero;

		// With an empty pool the container is still created but stays empty.
		if (availableEnemies.Count > 0) {
			for (int i = 0; i < enemyCount; i++) {
				SpawnEnemy();
			}
		}
	}

    private void SpawnInvisiblePlayer()
    {
        Player playerInstance = UnityHelper.InstantiateGameObject(playerPrefab, Vector3.zero, new Quaternion());
        playerInstance.MakeBackdrop();
    }

    private void SpawnEnemy()
	{
		//spawn enemy as a child of our enemy container
		enemyManager.CurrentEnemyParent = enemyContainer.transform;

		EnemyCreator enemyCreator = GeneralHelper.RandomElement(availableEnemies);
		Enemy.EnemyMode mode = spawnInBackgroundMode ? Enemy.EnemyMode.Background : Enemy.EnemyMode.Normal;
        // CurrentEnemyParent points at the container only for this call, so enemies spawned
        // elsewhere afterwards don't land in a container that the next Refresh destroys.
        enemyManager.SpawnEnemyNormally(enemyCreator, UnityEngine.Random.Range(0.0f, 1.0f), mode, enemyPostCreationActions);

		//important to reset here
		enemyManager.CurrentEnemyParent = enemyManager.DefaultEnemyGroup;
	}

	private void OnAspectRatioChanged()
	{
		// Everything under this transform, including the enemy container, is fitted to the new
		// screen area.
		entityManager.UpdateAreaForEntities(transform, entityManager.ScreenArea);
	}

	public void ShowOverlay()
	{
		overlay.enabled = true;
	}

	public void HideOverlay()
	{
		overlay.enabled = false;
	}
}
