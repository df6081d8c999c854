/*
 * Plays an entity's spawn-in. Initialize freezes the entity's movement and starts a coroutine that
 * collects its non-ignored shapes, sizes the stopping shape, launches particle effects, and sets
 * the shapes to 0% appearance. One frame later it makes those shapes non-colliding. Once that
 * preparation is done, Update follows the entity and waits appearingDelay. It then counts down
 * solidifyDelay and appearingTime together. When solidifyDelay ends, the shapes collide again and
 * any player net crossing them is killed. When appearingTime ends, the shapes are made fully
 * visible, the entity is unfrozen and this spawner destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EntitySpawnerAppearing : MonoBehaviour
{
    /// <summary>
    /// Nothing happens to the shapes until this delay has passed.
    /// </summary>
    [SerializeField]
    private float appearingDelay = 1.5f;
    [SerializeField]
    private float appearingTime = .5f;
    
    /// <summary>
    /// Counted from the end of appearingDelay, in parallel with appearingTime.
    /// </summary>
    [SerializeField]
    private float solidifyDelay = .25f;
    
    [SerializeField]
    private AbstractShape stoppingShape;
    /// <summary>
    /// Added to the largest shape bounding radius: a largest radius of 3 plus 2 scales the stopping
    /// shape to 5.
    /// </summary>
    [SerializeField]
    private float stoppingShapeExtraRadius = 2;

    [SerializeField]
    private EntitySpawnerAppearingParticleSystem particleSystemPrefab;

    private PoolManager poolManager;

    private Transform entity;
    private IMovingEntity movingEntity;
    private IIngameEntity ingameEntity;
    private List<AbstractShape> targetShapes;
    private Countdown appearingDelayCountdown;
    private Countdown appearingCountdown;
    private Countdown solidifyCountdown;

    private float targetRadius;

    /// <summary>
    /// Update does nothing until the preparation coroutine finishes its frame of waiting.
    /// </summary>
    private bool prepared;

    private void Awake()
    {
        poolManager = PoolManager.Instance;
    }

    /// <summary>
    /// The spawner needs this call before it does anything.
    /// </summary>
    public void Initialize(Transform entity)
    {
        this.entity = entity;
        appearingDelayCountdown = new Countdown(appearingDelay);
        appearingCountdown = new Countdown(appearingTime);
        solidifyCountdown = new Countdown(solidifyDelay);
        movingEntity = entity.GetComponentByInterface<IMovingEntity>();
        ingameEntity = entity.GetComponentByInterface<IIngameEntity>();

        // spawned enemies should not be able to move while appearing
        if (movingEntity != null)
        {
            movingEntity.Frozen = true;
        }

        StartCoroutine(PrepareCoroutine());
    }

    private IEnumerator PrepareCoroutine()
    {
        prepared = false;

        // Shapes that already ignore collision are left out, so this spawner never touches or
        // solidifies them.
        targetShapes = entity.transform.GetComponentsInChildren<AbstractShape>().Where((AbstractShape shape) => { return !shape.IgnoreShape; }).ToList();
        // At least one non-ignored shape is needed, since Max of an empty sequence throws.
        targetRadius = targetShapes.Max((AbstractShape shape) => { return shape.BoundingRadius; }) + stoppingShapeExtraRadius;

        if (particleSystemPrefab != null)
        {
            foreach (var shape in targetShapes)
            {
                RageSpline rageSpline = shape.GetComponent<RageSpline>();
                // Invisible splines get no particle effect.
                if (!rageSpline.Visible) continue;

                EntitySpawnerAppearingParticleSystem particleSystemInstance = poolManager.InstantiateOrGetNormal(particleSystemPrefab);
                particleSystemInstance.Initialize(shape, rageSpline);
            }
        }

        if (stoppingShape != null)
        {
            stoppingShape.Scale = targetRadius;
            stoppingShape.Refresh();
        }

        // deactivate collision
        foreach (AbstractShape shape in targetShapes)
        {
            shape.AppearingPercent = 0;
        }

        yield return null; // wait a bit for full loading
        // avoid initial collision on first frame with target
        foreach (AbstractShape shape in targetShapes)
        {
            // Setting this after one frame keeps the entity from colliding on its first frame;
            // only shapes still ignored later are re-enabled by SolidifyShapes.
            shape.IgnoreShape = true;
        }

        prepared = true;
    }

    private void Update()
    {
        if(!prepared)
        {
            return;
        }

        // If the entity was destroyed during the spawn-in, the spawner removes itself.
        if (entity == null)
        {
            Destroy(gameObject);
            return;
        }

        transform.position = entity.transform.position;

        // Until the delay countdown reports completion, the frame ends here, so neither the
        // solidify countdown nor the appearing countdown advances.
        if (appearingDelayCountdown.TimeLeft > 0)
        {
            if(!appearingDelayCountdown.Update()) return;
        }

        // The TimeLeft check makes solidification run at most once from here.
        if(solidifyCountdown.TimeLeft > 0)
        {
            if(solidifyCountdown.Update())
            {
                SolidifyShapes();
            }
        }

        if (appearingCountdown.Update())
        {
            FinalizeShapes();

            // allow movement after appearance
            if (movingEntity != null)
            {
                movingEntity.Frozen = false;
            }

            Destroy(gameObject);
        }
        else
        {
            foreach (AbstractShape shape in targetShapes)
            {
                // The percentage drives both visibility and, per the earlier comment, collision of
                // each shape.
                shape.AppearingPercent = appearingCountdown.Percent;
            }
        }
    }

    /// <summary>
    /// Makes the shapes solid if the solidify delay outlasted appearingTime, then shows them fully.
    /// </summary>
    private void FinalizeShapes()
    {
        SolidifyShapes(); // in case no update cycle executed (e.g. appearingTime is 0)
        foreach (AbstractShape shape in targetShapes)
        {
            shape.AppearingPercent = 1;
        }
    }

    /// <summary>
    /// Each still-ignored shape becomes solid and is tested against every player's created net; a
    /// crossing kills that net with the overlap reason, a rough position and this entity. Shapes
    /// already solid are skipped, so repeated calls do no further work.
    /// </summary>
    private void SolidifyShapes()
    {
        EntityManager entityManager = EntityManager.Instance;
        Player[] players = entityManager.Players;
        foreach (AbstractShape shape in targetShapes)
        {
            // check if shape is already solid
            if (!shape.IgnoreShape) continue;

            shape.IgnoreShape = false;

            // check collision with nets of players
            foreach (Player player in players)
            {
                if (player.Net != null && player.Net.Created)
                {
                    Vector2? collisionRoughPosition = CheckCollisionWithNet(shape, player.Net);
                    if (collisionRoughPosition != null)
                    {
                        player.Net.Kill(PlayerNet.DestroyedNetReason.OverlapWithAppearingEntity, (Vector2)collisionRoughPosition, ingameEntity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Treats consecutive net points as line segments. The first segment that hits the shape
    /// returns the point on it closest to the shape's center. A net with fewer than two points, or
    /// no hit, returns null.
    /// </summary>
    private Vector2? CheckCollisionWithNet(AbstractShape shape, PlayerNet net)
    {
        IngameEntityPoint previousPoint = null;
        foreach (var point in net.Points)
        {
            // first point has no lines
            if (previousPoint != null)
            {
                Vector2 segmentStart = previousPoint.WorldPosition;
                Vector2 segmentEnd = point.WorldPosition;

                if (shape.CheckCollision(segmentStart, segmentEnd))
                {
                    return (Vector2)MathUtil.ClosestPointOnLine((Vector3)segmentStart, (Vector3)segmentEnd, shape.transform.position);
                }
            }

            previousPoint = point;
        }

        return null;
    }
}
