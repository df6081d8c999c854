/*
 * Keeps the list of catchable entities and raises count-changed, added and removed events around
 * each change, adding each removed entity's points to a running score. Players are collected once
 * in Awake, and their ships and nets are derived from that array on first request and cached. It
 * also decides whether a spawn point is clear of every player, and it exposes whether entities
 * move, with a matching delta time that is zero while the game is not running.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class EntityManager : SingletonMonoBehaviour<EntityManager>
{
	public event Action EventCatchableEntitiesCountChanged;
	public event Action<ICatchableEntity> EventCatchableEntityAdded;
	public event Action<ICatchableEntity> EventCatchableEntityRemoved;

	[SerializeField]
	private EntitySpawnerAppearing entitySpawnerAppearingPrefab;
	[SerializeField]
	private float spawnExtraSafeRadius = 1.0f;
	[SerializeField]
	private float border = 2.0f;

	public IEnumerable<ICatchableEntity> CatchableEntities
	{
		get
		{
			return catchableEntities;
		}
	}

	public int CatchableEntitiesCount
	{
		get
		{
			return catchableEntities.Count;
		}
	}

	public Player[] Players
	{
		get;
		private set;
	}

	public float Border
	{
		get
		{
			return border;
		}
	}

	private GameManager gameManager;
	private ScreenManager screenManager;
	private List<ICatchableEntity> catchableEntities;
	private PlayerShip[] playerShips;
	private PlayerNet[] playerNets;

	private void Awake()
	{
		this.screenManager = ScreenManager.Instance;
		this.gameManager = GameManager.InstanceOptional;
		catchableEntities = new List<ICatchableEntity>();
		// Taken once here; players created later are not added to this array or to the ship and
		// net caches built from it.
		Players = UnityHelper.FindObjectsOfType<Player>();
	}

	public void AddCatchableEntity(ICatchableEntity ingameEntity)
	{
		catchableEntities.Add(ingameEntity);

		if (EventCatchableEntitiesCountChanged != null)
		{
			EventCatchableEntitiesCountChanged();
		}

		if (EventCatchableEntityAdded != null)
		{
			EventCatchableEntityAdded(ingameEntity);
		}
	}

	public void RemoveCatchableEntity(ICatchableEntity ingameEntity)
	{
		catchableEntities.Remove(ingameEntity);

		// Points are added on every call, whether or not the entity was found in the list.
		RemovedCatchableEntitiesScore += ingameEntity.Points;

		if (EventCatchableEntitiesCountChanged != null)
		{
			EventCatchableEntitiesCountChanged();
		}

		if (EventCatchableEntityRemoved != null)
		{
			EventCatchableEntityRemoved(ingameEntity);
		}
	}

	public PlayerShip[] PlayerShips
	{
		get {
			// Built on first read from Players and not rebuilt afterwards.
			if (playerShips == null)
			{
					RefreshPlayerShips();
			}

			return playerShips;
		}
	}

	private void RefreshPlayerShips()
	{
		this.playerShips = Players.SelectMany(player => player.PlayerShips).ToArray();
	}

	public PlayerNet[] PlayerNets
	{
		get
		{
			if (playerNets == null)
			{
				RefreshPlayerNets();
			}

			return playerNets;
		}
	}

	public void WrapInEntitySpawnerAppearing(GameObject entity)
	{
		// Without a configured prefab the entity is left unwrapped.
		if (entitySpawnerAppearingPrefab == null)
		{
			return;
		}

		EntitySpawnerAppearing newSpawner = UnityHelper.InstantiateGameObject(entitySpawnerAppearingPrefab);

		newSpawner.Initialize(entity.transform);
	}

	private void RefreshPlayerNets()
	{
		this.playerNets = Players.Select(player => player.Net).ToArray();
	}

	public void UpdateAreaForEntities(Transform container, Rect area)
	{
		UpdateAreaForEntities(container.GetComponentsInChildrenByInterface<IAreaEntity>(), area);
	}

	public void UpdateAreaForEntities(IEnumerable<IAreaEntity> shapedIngameEntities, Rect area)
	{
		foreach (IAreaEntity ingameEntity in shapedIngameEntities)
		{
			ingameEntity.FullAssignedArea = area;
		}
	}

	public bool SpawnPositionOkay(Vector2 spawnPosition, float enemyRadius)
	{
		return !IsInPlayerRadius(spawnPosition, enemyRadius);
	}

	/// <summary>
	/// Compares squared distances to avoid a square root, and the boundary counts as inside. For
	/// example, radius 0.5, TargetShipDistance 3 and an extra radius of 1 give 3, so any point with
	/// squared distance up to 9 is rejected.
	/// </summary>
	private bool IsInPlayerRadius(Vector2 position, float radius)
	{
		foreach (Player player in Players)
		{
			Vector2 offset = position - (Vector2)player.transform.position;
			float dist = offset.sqrMagnitude;
			float playerRadius = radius + player.TargetShipDistance / 2.0f + spawnExtraSafeRadius;
			if (dist <= playerRadius * playerRadius)
			{
				return true;
			}
		}
		return false;
	}

	public Rect ScreenArea
	{
		get
		{
			return screenManager.Rect;
		}
	}

	public int RemovedCatchableEntitiesScore
	{
		get;
		set;
	}

	public bool EntitiesMoving
	{
		get {
			// With no GameManager present, entities always move.
			return (this.gameManager == null) || this.gameManager.GameRunning;
		}
	}

	public float EntityDeltaTime
	{
		get {
			// Uses Unity's smoothed frame time, and zero while stopped, so movement driven by it
			// halts when the game is not running.
			return this.EntitiesMoving ? Time.smoothDeltaTime : 0.0f;
		}
	}
}
