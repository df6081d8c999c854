/*
 * Holds levels defined in the inspector, each a titled list of enemy entries. In Awake it tells
 * LevelManager how many levels there are and subscribes to level loading. When a level loads, it
 * begins that level and spawns every entry its set number of times, with time-shift offsets and
 * optional protection actions. In the editor, key 0 spawns the debug enemy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawnerPlannedSerializedList : MonoBehaviour
{
	[Serializable]
	private class EnemyData
	{
		public EnemyCreator enemy;

		public int count;

		public float timeShiftOffsetFrom;

		public float timeShiftOffsetAdd;

		/// <summary>
		/// When random, timeShiftOffsetFrom and timeShiftOffsetAdd are ignored.
		/// </summary>
		public bool timeShiftOffsetRandom = true;

		/// <summary>
		/// The offset changes after every this many spawns; zero or less means it never changes.
		/// </summary>
		public int timeShiftOffsetGroupSize = 1;

		/// <summary>
		/// A count above zero takes precedence over the names list.
		/// </summary>
		public int protectionRemainingEnemiesAllowedCount;

		public string[] protectionRemainingEnemiesAllowedNames;
	}

	[Serializable]
	private class Level
	{
		public string title;

		public EnemyData[] enemyDataList;
	}

	[SerializeField]
	private Level[] levels;

	[SerializeField]
	private EnemyCreator debugSpawnEnemy;

	private LevelManager levelManager;

	private EnemyManager enemyManager;

	private void Awake()
	{
		levelManager = SingletonMonoBehaviour<LevelManager>.Instance;
		levelManager.EventLoadLevel += OnLoadLevel;
		enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
		levelManager.LevelCount = levels.Length;
	}

	private void Update()
	{
		if (Application.isEditor && Input.GetKeyDown(KeyCode.Alpha0))
		{
			enemyManager.SpawnEnemyNormally(debugSpawnEnemy, 0f, Enemy.EnemyMode.Normal, new List<EnemyPostCreationAction>());
		}
	}

	private void OnLoadLevel(int currentLevelIndex)
	{
		// The index must lie within levels, whose length was given to LevelManager.LevelCount in
		// Awake.
		Level level = levels[currentLevelIndex];
		levelManager.BeginLevel(new LevelManager.LevelData(currentLevelIndex, level.title));
		foreach (EnemyData enemyData in level.enemyDataList)
		{
			float timeShiftOffset = (enemyData.timeShiftOffsetRandom ? UnityEngine.Random.Range(0f, 1f) : enemyData.timeShiftOffsetFrom);
			for (int j = 0; j < enemyData.count; j++)
			{
				List<EnemyPostCreationAction> postCreationActions = new List<EnemyPostCreationAction>();
				if (enemyData.protectionRemainingEnemiesAllowedCount > 0)
				{
					postCreationActions.Add(new EnemyPostCreationActionProtectionByCount(enemyData.protectionRemainingEnemiesAllowedCount));
				}
				else if (enemyData.protectionRemainingEnemiesAllowedNames.Length > 0)
				{
					postCreationActions.Add(new EnemyPostCreationActionProtectionByNames(enemyData.protectionRemainingEnemiesAllowedNames));
				}
				enemyManager.SpawnEnemyNormally(enemyData.enemy, timeShiftOffset, Enemy.EnemyMode.Normal, postCreationActions);
				// With count 5, group size 2, from 0, add 0.5 and random off, the offsets are 0,
				// 0, 0.5, 0.5 and 1.0.
				if (enemyData.timeShiftOffsetGroupSize > 0 && (j + 1) % enemyData.timeShiftOffsetGroupSize == 0)
				{
					if (enemyData.timeShiftOffsetRandom)
					{
						timeShiftOffset = UnityEngine.Random.Range(0f, 1f);
					}
					else
					{
						timeShiftOffset += enemyData.timeShiftOffsetAdd;
					}
				}
			}
		}
	}
}
