/*
 * Plays the closing-net effect. Initialize copies a net spline's styling and points into this
 * object's spline, centres them, and then, for each visible shape of every caught entity, adds an
 * optional vanishing-shape child and a burst of particles. Update shrinks the outline toward its
 * centre along an eased curve with a random shake, drives the vanishing shapes with the same
 * progress, scale and shake, and destroys the object when the countdown ends. Initialize relies on
 * the list and the countdown that Awake creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerClosingNet : MonoBehaviour
{
    [SerializeField] private PlayerVanishingNetShape vanishingNetShapePrefab;
    [SerializeField] private float fadingTime;
    [SerializeField] private EaseType ease;

    [SerializeField] private ParticleSystem closingNetVanishingShapesParticleSystemPrefab;
    [SerializeField] private bool particleSystemHasSubSystems;

    [SerializeField]
    private float shakeDistance = .1f;

    // shape particles
    [SerializeField]
    private BetweenFloat shapeParticlesSpeedByDirection = new BetweenFloat(5, 15);
    [SerializeField]
    private BetweenFloat shapeParticlesSpeedByDelta = new BetweenFloat();
    /// <summary>
    /// A random whole number from this range is multiplied by each shape's spline length to get its
    /// particle count.
    /// </summary>
    [SerializeField]
    private BetweenInt shapeParticlesTotalNumberOfParticlesPerLength = new BetweenInt(8, 14);
    [SerializeField]
    private BetweenFloat shapeParticlesAngleOffset = new BetweenFloat(0, 180);

    private VisualSettings visualSettings;
    PoolManager poolManager;

    RageSpline rageSpline;
    Countdown countdown;

    // shape stuff
    private Vector2[] originalPointPositionsFromCenter;
    private List<PlayerVanishingNetShape> vanishingNetShapes;
    /// <summary>
    /// Holds one pooled particle system per outline colour, and only in subsystem mode.
    /// </summary>
    private Dictionary<Color,ParticleSystem> coloredParticleSystems;
    private ParticleSystem vanishingShapesParticleSystem;

    public Vector2 Center
    {
        get;
        private set;
    }

    public ParticleSystem ClosingNetVanishingShapesParticleSystemPrefab { get { return closingNetVanishingShapesParticleSystemPrefab; } }
    public bool ClosingNetVanishingShapesParticleSystemHasSubSystems { get { return particleSystemHasSubSystems; } }

    // code begin

    protected void Awake()
    {
        visualSettings = VisualSettings.Instance;
        poolManager = PoolManager.Instance;
        // The countdown gets its length from fadingTime through a delegate.
        countdown = new Countdown(() => (fadingTime), null);
        rageSpline = GetComponent<RageSpline>();
        vanishingNetShapes = new List<PlayerVanishingNetShape>();
    }

    public void Initialize(RageSpline originalNetSpline, List<ICatchableEntity> caughtEntities, ParticleSystem closingNetVanishingShapesParticleSystem)
    {
        // copy original, adding/removing points to fit
        RageSpline.CopyStyling(ref originalNetSpline, rageSpline);
        rageSpline.SetOutline(RageSpline.Outline.Loop);
        int pointCount = originalNetSpline.GetPointCount();
        // Matches the point count by removing points from the front or inserting zero points
        // there; the loop below overwrites every point.
        while (rageSpline.GetPointCount() > pointCount)
        {
            rageSpline.RemovePoint(0);
        }
        while (rageSpline.GetPointCount() < pointCount)
        {
            rageSpline.AddPoint(0, Vector3.zero);
        }

        // copy points to rage spline
        originalPointPositionsFromCenter = new Vector2[pointCount];
        for (int i = 0; i < originalNetSpline.GetPointCount(); i++)
        {
            Vector3 originalPoint = originalNetSpline.GetPosition(i);
            originalPointPositionsFromCenter[i] = originalPoint;
            rageSpline.SetPoint(i, originalPoint, originalNetSpline.GetInControlPositionPointSpace(i), originalNetSpline.GetOutControlPositionPointSpace(i), originalNetSpline.GetOutlineWidth(i), originalNetSpline.GetNatural(i));
        }
        // center the points on 0 (transform positions in rage spline are default (0,0) anyway)
        Center = new Vector2();
        // Centre is the plain average of the points. The points (0,0), (2,0), (2,2) and (0,2) give
        // (1,1), and the stored offsets become (−1,−1), (1,−1) and so on.
        foreach (Vector2 point in originalPointPositionsFromCenter)
        {
            Center += point;
        }
        Center /= pointCount;
        for (int i = 0; i < originalPointPositionsFromCenter.Length; i++)
        {
            originalPointPositionsFromCenter[i] -= Center;
        }
        // The vertex count is copied before the mesh is rebuilt so the copy is tessellated like
        // the original.
        rageSpline.vertexCount = originalNetSpline.vertexCount;
        rageSpline.RefreshMesh();

        // particle systems
        if (particleSystemHasSubSystems)
        {
            // The dictionary is created only in subsystem mode; SpawnParticlesNormal reads it only
            // under the same flag.
            coloredParticleSystems = new Dictionary<Color, ParticleSystem>();
        }
        // Used for every colour when there are no subsystems.
        vanishingShapesParticleSystem = closingNetVanishingShapesParticleSystem;

        // create closing shapes & particles
        foreach (ICatchableEntity entity in caughtEntities)
        {
            AddEntity(entity);
        }
    }

    private void AddEntity(ICatchableEntity entity)
    {
        // Shapes flagged IgnoreShape are skipped, and so are splines that aren't visible.
        foreach (AbstractShape shape in entity.transform.GetComponentsInChildren<AbstractShape>().Where((shape) => (!shape.IgnoreShape)))
        {
            RageSpline shapeRageSpline = shape.GetComponent<RageSpline>();
            if (!shapeRageSpline.Visible) {
                continue;
            }
            // vanishing GO line
            if (vanishingNetShapePrefab != null)
            {
                PlayerVanishingNetShape vanishingNetShape = UnityHelper.InstantiateGameObject<PlayerVanishingNetShape>(vanishingNetShapePrefab, transform.position, new Quaternion());
                // Parenting means the vanishing shapes are destroyed together with this net.
                vanishingNetShape.transform.parent = transform;
                vanishingNetShape.Initialize(Center, shapeRageSpline);
                vanishingNetShapes.Add(vanishingNetShape);
            }

            // do normal particles, simulating a "catch" when the fadeout begins
            SpawnParticlesNormal(shapeRageSpline);
         }
    }

    private void SpawnParticlesNormal(RageSpline shapeRageSpline)
    {
        Color shapeColor = shapeRageSpline.GetOutlineColor1();
        ParticleSystem particleSystem = vanishingShapesParticleSystem;
        // if the closing net has subsystems, it may want to utilize different start colors depending on the entites caught in the net
        if (particleSystemHasSubSystems)
        {
            // create new particle system or get existing for this color
            if (coloredParticleSystems.ContainsKey(shapeColor))
            {
                particleSystem = coloredParticleSystems[shapeColor];
            } else
            {
                // The first shape of a new colour takes a pooled system, and later shapes of that
                // colour reuse it.
                particleSystem = poolManager.InstantiateOrGetNormal(closingNetVanishingShapesParticleSystemPrefab);
                coloredParticleSystems.Add(shapeColor, particleSystem);
            } 
            // set colors
            foreach (ParticleSystem childParticleSystem in particleSystem.GetComponentsInChildren<ParticleSystem>())
            {
                childParticleSystem.startColor = shapeColor;
            }
        } 
        // create particles
        float particleCount = shapeParticlesTotalNumberOfParticlesPerLength.RandomInclusive * shapeRageSpline.GetLength();
        for (int i = 0; i < particleCount; i++)
        {
            Vector3 particleStart = shapeRageSpline.GetPositionWorldSpace(i / particleCount);
            // Particles are pushed back on z by ParticlesBackZ.
            particleStart.z += visualSettings.ParticlesBackZ;
            // The velocity points toward Centre. A fixed-speed term along the unit direction is
            // added to a term that grows with distance, so points farther out are launched faster.
            Vector2 particleSpawnDelta = Center - (Vector2) particleStart;
            Vector2 particleSpawnVelocity = particleSpawnDelta.normalized * shapeParticlesSpeedByDirection.Random +
                particleSpawnDelta * shapeParticlesSpeedByDelta.Random;
            float particleSpeed = particleSpawnVelocity.magnitude;
            float tempAngle = UnityHelper.GetAngleDeg(particleSpawnVelocity);
            // The direction is rotated by a random offset with a random sign while the speed is
            // kept.
            particleSpawnVelocity = UnityHelper.CreateVector2AngleDeg(tempAngle + shapeParticlesAngleOffset.Random * MathUtil.RandomSign) * particleSpeed;
            // Each particle takes the system's own start size and lifetime.
            float persistentStartSize = particleSystem.startSize;
            float persistentStartLifeTime = particleSystem.startLifetime;
            particleSystem.Emit(particleStart, particleSpawnVelocity, persistentStartSize, persistentStartLifeTime, shapeColor);
        }
    }

    protected void Update()
    {
        // The return stops spline updates on an object already queued for destruction.
        if (countdown.Update()) {
            Destroy(gameObject);
            return;
        }

        float percent = countdown.Percent;
        // Points are placed at Centre plus offset × scale, where scale is 1 minus the eased
        // progress. An eased value of 0.25 gives scale 0.75, so the offset (−1,−1) around (1,1)
        // lands at (0.25,0.25) before the shake is added.
        float scale = 1 - Ease.ChangeFloat(ease, percent, 0, 1, 1);
        // One shake vector is shared by all points and shapes in a frame, so the outline jitters
        // as a whole.
        Vector2 randomPositionModifier = UnityEngine.Random.insideUnitCircle * shakeDistance;
        for (int i = 0; i < originalPointPositionsFromCenter.Length; i++)
        {
            rageSpline.SetPoint(i, Center + originalPointPositionsFromCenter[i] * scale + randomPositionModifier);
        }
        rageSpline.RefreshMesh(true, true, false);

        // tween shapes
        foreach (PlayerVanishingNetShape vanishingNetShape in vanishingNetShapes)
        {
            vanishingNetShape.UpdateShape(percent, scale, randomPositionModifier);
        }
    }

    // we only want to vanish the "base" closing net - not original recipient color or fill color
    public void SetBaseColor(Color color)
    {
        // Only the hue changes; the current outline and fill alphas are kept so an ongoing fade
        // isn't undone.
        float outlineAlpha = rageSpline.GetOutlineColor1().a;
        float fillAlpha = rageSpline.GetFillColor1().a;
        color.a = outlineAlpha;
        rageSpline.SetOutlineColor1(color);
        color.a = fillAlpha;
        rageSpline.SetFillColor1(color);
    }
}
