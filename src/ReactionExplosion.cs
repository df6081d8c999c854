/*
 * On Execute, spawns an explosion at the entity's position, or at the centroid of a shape's points
 * when a shape is set. It then either removes the entity, or keeps it and blocks further
 * explosions until the spawned one is gone.
 */
using UnityEngine;

public class ReactionExplosion : Reaction
{
    [SerializeField]
    private Explosion explosionPrefab;

    [SerializeField]
    private float explosionRadius = 1;

    [SerializeField]
    private bool destroyThis = true;

    [SerializeField]
    private AbstractShape shapeForCentering;

    /// <summary>
    /// Guards against exploding twice. OnEnable clears it, so a re-enabled object can explode
    /// again.
    /// </summary>
    private bool exploding;

    private Explosion explosionWaitingForFinish;

    private void OnEnable()
    {
        exploding = false;
    }

    private void Update()
    {
        if (exploding && !destroyThis)
        {
            // A destroyed explosion compares equal to null in Unity, which allows the next
            // explosion.
            if (explosionWaitingForFinish == null)
            {
                exploding = false;
            }
        }
    }

    public override void Execute()
    {
        if (!exploding)
        {
            exploding = true;

            var position = transform.position;

            if (shapeForCentering != null)
            {
                // The centroid is the mean of the world positions. For example, (0,0), (2,0) and
                // (1,3) average to (1,1).
                position.Set(0, 0, 0);

                var points = shapeForCentering.PointCount;

                for (var i = 0; i < points; i++)
                {
                    position += shapeForCentering.GetPointWorldPosition(i);
                }

                position /= points;
            }

            var explosion = UnityHelper.InstantiateGameObject(explosionPrefab, position);
            explosion.Initialize(explosionRadius, SoundsEnabled);

            if (destroyThis)
            {
                Remove();
            }
            else
            {
                explosionWaitingForFinish = explosion;
            }
        }
    }
}
