/*
 * A catchable enemy that a prefab spawns into an EnemyManager as a single copy with a new group
 * id, a random rotation and a position found by the manager. After instantiation, Initialize runs
 * the post-creation actions, sets up the shaped entity, and stores the group, time offset and
 * mode. While enabled and catchable, the enemy is registered with the EntityManager. Caught and
 * Remove raise EventRemoved and then return the object to the pool or destroy it. A nesting
 * counter decides whether the enemy is currently protected from being caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Enemy : EnemyCreator, ICatchableEntity
{
    /// <summary>
    /// Bundles every value Initialize needs so spawners can pass them through
    /// EnemyManager.InstantiateEnemy; postCreationActions may be null, which means no actions.
    /// </summary>
    public class InitializationData
    {
        private Rect fullArea;
        private float areaBorder;
        private int groupId;
        private float timeShiftOffset;
        private EnemyMode mode;
        private IEnumerable<EnemyPostCreationAction> postCreationActions;

        public InitializationData(Rect fullArea, float areaBorder, int groupId, float timeShiftOffset, EnemyMode mode, IEnumerable<EnemyPostCreationAction> postCreationActions = null)
        {
            this.fullArea = fullArea;
            this.areaBorder = areaBorder;
            this.groupId = groupId;
            this.timeShiftOffset = timeShiftOffset;
            this.mode = mode;
            this.postCreationActions = postCreationActions;
        }

        public Rect FullArea
        {
            get
            {
                return fullArea;
            }
        }

        public float AreaBorder
        {
            get
            {
                return areaBorder;
            }
        }

        public int GroupId
        {
            get
            {
                return groupId;
            }
        }

        public float TimeShiftOffset
        {
            get
            {
                return timeShiftOffset;
            }
        }

        public EnemyMode Mode
        {
            get
            {
                return mode;
            }
        }

        public IEnumerable<EnemyPostCreationAction> PostCreationActions
        {
            get
            {
                return postCreationActions;
            }
        }
    }

    /// <summary>
    /// Background turns SoundsEnabled off, and Bestiary makes Initialize switch screen collision
    /// checks on.
    /// </summary>
    public enum EnemyMode { Normal, Background, Bestiary };

    /// <summary>
    /// Holds int.MinValue until Initialize runs; all enemies built by one SpawnEnemy call share one
    /// value, such as every segment of a snake.
    /// </summary>
    public int GroupId { get; private set; }
    
    [SerializeField]
    private int points;
    [SerializeField]
    private bool catchable = true;
    [SerializeField]
    private bool countForProtection = true;
    /// <summary>
    /// Passed to EnemyManager.FindPosition as the number of candidate positions to sample.
    /// </summary>
    [SerializeField]
    private int positionChoosingSampleSize;
    /// <summary>
    /// When left unset in the inspector, Awake falls back to the first AbstractShape found in the
    /// children.
    /// </summary>
    [SerializeField]
    private AbstractShape mainColorShape;

    private PoolManager poolManager;
    private EntityManager entityManager;
    private ShapedIngameEntity ingameEntity;

    private float _timeShiftOffset;
    private int _protectedFromCatchCounter;
    private bool _protectedFromCatch;

    public event Action EventRemoved;

    private void Awake()
    {
        poolManager = PoolManager.Instance;
        entityManager = EntityManager.Instance;
        ingameEntity = GetComponent<ShapedIngameEntity>();

        if (mainColorShape == null)
        {
            mainColorShape = GetComponentInChildren<AbstractShape>();
        }

        // These defaults are set only once per object, so a pooled enemy keeps its previous values
        // until Initialize overwrites them.
        TimeShiftOffset = 0;
        GroupId = int.MinValue;
    }
    
    /// <summary>
    /// Post-creation actions run first, so when they execute, GroupId, TimeShiftOffset and Mode
    /// still hold their earlier values and the shaped entity is not yet initialized.
    /// </summary>
    public void Initialize(InitializationData initializationData)
    {
        if (initializationData.PostCreationActions != null)
        {
            foreach (EnemyPostCreationAction action in initializationData.PostCreationActions)
            {
                action.Execute(this);
            }
        }

        ingameEntity.Initialize(initializationData.FullArea, initializationData.AreaBorder);

        GroupId = initializationData.GroupId;

        TimeShiftOffset = initializationData.TimeShiftOffset;
        Mode = initializationData.Mode;

        // Only Bestiary changes this flag, and other modes leave it as it was.
        if (Mode == EnemyMode.Bestiary)
        {
            ingameEntity.NoScreenCollisionChecks = false;
        }
    }

    private void OnEnable()
    {
        // Pooled enemies re-register here each time they are re-enabled.
        if (catchable)
        {
            entityManager.AddCatchableEntity(this);
        }
    }

    private void OnDisable()
    {
        // Only catchable enemies were added in OnEnable, so only they are removed here.
        if (catchable && entityManager != null)
        {
            entityManager.RemoveCatchableEntity(this);
        }
    }

    private void Start()
    {

    }

    // return points from enemy
    public int Caught()
    {
        Remove();
        return Points;
    }

    /// <summary>
    /// EventRemoved fires before pooling or destruction, so listeners such as
    /// DontDestroyEnemyChildGameObject can unparent their objects while the enemy still exists.
    /// Subscriptions are not cleared here.
    /// </summary>
    public void Remove()
    {
        if (EventRemoved != null)
        {
            EventRemoved();
        }

        // Objects the PoolManager knows are recycled, and any other object is destroyed.
        if (poolManager.IsRegistered(gameObject))
        {
            poolManager.AddToPool(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void SetZeroPoints()
    {
        Points = 0;
    }

    /// <summary>
    /// Called on the prefab, not on a live enemy. The copy gets a random Z rotation from 0 to 360
    /// degrees and a position found by sampling positionChoosingSampleSize candidates against
    /// spawnPositionOkay. The returned list holds just that one object.
    /// </summary>
    public override List<GameObject> SpawnEnemy(EnemyManager enemyManager, Rect fullArea, float areaBorder, float timeShiftOffset, EnemyMode mode, SpawnPositionOkay spawnPositionOkay, IEnumerable<EnemyPostCreationAction> postCreationActions)
    {
        Enemy spawnedEnemy = enemyManager.InstantiateEnemy(this, new InitializationData(fullArea, areaBorder, enemyManager.GetNextGroupId(), timeShiftOffset, mode, postCreationActions), true);

        spawnedEnemy.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.value * 360);
        spawnedEnemy.transform.position = enemyManager.FindPosition(spawnedEnemy, positionChoosingSampleSize, spawnPositionOkay);
        // The local Z is reset after the world position is assigned, so the enemy sits in its
        // parent's plane whatever Z FindPosition returned.
        spawnedEnemy.transform.localPosition = new Vector3(spawnedEnemy.transform.localPosition.x, spawnedEnemy.transform.localPosition.y, 0);

        ShapedIngameEntity spawnedEntity = spawnedEnemy.GetComponent<ShapedIngameEntity>();
        List<GameObject> addedEnemies = new List<GameObject>();
        addedEnemies.Add(spawnedEntity.gameObject);

        return addedEnemies;
    }

    public float TimeShiftOffset
    {
        get
        {
            return _timeShiftOffset;
        }
        // Wraps the value into the range 0 to 1 by whole steps: -0.3 becomes 0.7, 2.5 becomes 0.5,
        // and 3 becomes 1 because the loop stops once the value is no longer above 1.
        private set
        {
            _timeShiftOffset = value;
            while (_timeShiftOffset < 0)
            {
                _timeShiftOffset++;
            }
            while (_timeShiftOffset > 1)
            {
                _timeShiftOffset--;
            }
        }
    }

    public bool SoundsEnabled
    {
        get
        {
            return !(Mode == EnemyMode.Background);
        }
    }

    public EnemyMode Mode { get; set; }

    // whether the enemy is protected from getting caught
    public bool ProtectedFromCatch
    {
        get
        {
            return _protectedFromCatch;
        }
        set
        {
            if(_protectedFromCatch == value)
            {
                return;
            }

            _protectedFromCatch = value;
        }
    }
    //setter for this means that you don't set this counter but simply increase or decrease it
    public int ProtectedFromCatchCounter
    {
        get
        {
            return _protectedFromCatchCounter;
        }
        set
        {
            _protectedFromCatchCounter = value;
            ProtectedFromCatch = _protectedFromCatchCounter > 0;
        }
    }

    public int Points
    {
        get
        {
            return points;
        }
        set
        {
            points = value;
        }
    }

    /// <summary>
    /// Catchable is the fixed setting, while ProtectedFromCatch can change at runtime through the
    /// counter.
    /// </summary>
    public bool CanCurrentlyBeCaught
    {
        get
        {
            return catchable && !ProtectedFromCatch;
        }
    }
    public bool CountForProtection
    {
        get
        {
            return countForProtection;
        }
    }

    public float BoundingRadius
    {
        get
        {
            return ingameEntity.BoundingRadius;
        }
    }

    public Color MainColor
    {
        get
        {
            return mainColorShape.DefaultOutlineColor;
        }
    }

    public IEnumerable<IngameEntityPoint> CatchablePoints
    {
        get
        {
            return ingameEntity.CatchablePoints;
        }
    }

    public Vector2 CatchableInsidePointLastProcessedWorldPosition
    {
        get
        {
            return ingameEntity.CatchableInsidePointLastProcessedWorldPosition;
        }
    }

    #region explicit-implementations
    /// <summary>
    /// Satisfies ICatchableEntity by exposing the component's own transform.
    /// </summary>
    Transform ICatchableEntity.transform
    {
        get
        {
            return transform;
        }
    }
    #endregion
}
