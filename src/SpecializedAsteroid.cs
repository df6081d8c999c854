/*
 * Handles an asteroid that splits when, fully grown, it is hit by the player ship or touches a
 * net. It spawns parts pooled copies of itself, rotated evenly around a circle, shares its point
 * value among them and removes itself. Each copy gets OnReplicated, which resets it to a small
 * wedge that opens and scales into the full polygon over fullGrowthTime. Meanwhile the copy drifts
 * along its facing at a decelerating speed. Its Movement component turns on once that speed
 * reaches zero.
 */
using UnityEngine;

public class SpecializedAsteroid : BehaviourBase
{
    [SerializeField]
    private Movement movement;

    [SerializeField]
    private float fullGrowthTime = 2;

    [SerializeField]
    private EaseType growthEase;

    [SerializeField]
    private float startSizePercent = 0.9f;

    [SerializeField]
    private EaseType growingCenterPointEase;

    [SerializeField]
    private float fullScale = 3;

    [SerializeField]
    private float explosionSpeedStart = 4;

    [SerializeField]
    private float explosionSpeedDeacceleration = 4;

    [SerializeField]
    private int parts = 5;

    [SerializeField]
    private int partResolution = 1;

    private ShapedIngameEntity shapedIngameEntity;
    private ShapePolygon shapePolygon;
    /// <summary>
    /// 0 for a new fragment and 1 when fully grown; RefreshForm clamps it to that range.
    /// </summary>
    public float realizedPercent;
    private Countdown growthCountdown;
    private bool exploding;
    private float explosionSpeed;

    protected override void Awake()
    {
        base.Awake();
        shapedIngameEntity = GetComponent<ShapedIngameEntity>();
        shapePolygon = GetComponent<ShapePolygon>();
        realizedPercent = 1;
        // An asteroid that was never replicated starts fully grown, so its movement is on from the
        // start.
        movement.enabled = FullyGrown;
    }

    private void OnEnable()
    {
        shapedIngameEntity.EventCollidedWithPlayer += OnCollision;
    }

    private void OnDisable()
    {
        shapedIngameEntity.EventCollidedWithPlayer -= OnCollision;
    }

    private void OnReplicated(GameObject original)
    {
        growthCountdown = new Countdown(fullGrowthTime);
        exploding = false;
        realizedPercent = 0;
        movement.enabled = false;
        // The form is rebuilt before the collision points are refreshed, so collisions match the
        // small starting shape.
        RefreshForm();
        shapedIngameEntity.RefreshCollisionPoints();
        explosionSpeed = explosionSpeedStart;
    }

    public bool FullyGrown
    {
        get
        {
            return realizedPercent >= 1;
        }
    }

    private void FixedUpdate()
    {
        if (FullyGrown && explosionSpeed > 0)
        {
            return;
        }

        // For example, a start speed of 4 and a deceleration of 4 reach zero after 1 second,
        // covering 2 units.
        explosionSpeed = Mathf.Max(0, explosionSpeed - explosionSpeedDeacceleration * Time.deltaTime);

        if (explosionSpeed == 0)
        {
            movement.enabled = true;
        }

        shapedIngameEntity.Move(transform.right * (explosionSpeed * Time.deltaTime));
    }

    private void Update()
    {
        if (exploding)
        {
            // Removal happens on the Update after Explode, once the copies have been spawned.
            Remove();
        }
        else if (FullyGrown)
        {
            if (shapedIngameEntity.TouchesAnyNet)
            {
                Explode();
            }
        }
        else
        {
            if (growthCountdown.Update())
            {
                realizedPercent = 1;
            }
            else
            {
                realizedPercent = Ease.ChangeFloat(growthEase, growthCountdown.Percent, 0, 1, 1);
            }

            RefreshForm();
        }
    }

    private void OnCollision(PlayerShip playerShip)
    {
        if (FullyGrown)
        {
            Explode();
        }
    }

    public void RefreshForm()
    {
        // Outside play mode, the reference cached in Awake may not be set.
        if (!Application.isPlaying)
        {
            shapePolygon = GetComponent<ShapePolygon>();
        }

        realizedPercent = Mathf.Clamp01(realizedPercent);
        partResolution = Mathf.Max(partResolution, 0);
        parts = Mathf.Max(parts, 2);

        // For example, a resolution of 1 and 5 parts give 10 points.
        var totalPointCount = (partResolution + 1) * parts;
        var maxPointCount = totalPointCount;
        var visiblePointCount = totalPointCount;

        shapePolygon.Point = new Vector3[maxPointCount];
        shapePolygon.PointAngles = new ShapePolygon.ControlPoint[maxPointCount];
        shapePolygon.Scale = fullScale * Mathf.Lerp(startSizePercent, 1, realizedPercent);

        // The visible arc grows from 1/parts of a circle to the full circle. For example, with 5
        // parts at 0.5 grown: 0.2 → 0.6.
        var visiblePartSizePercent = Mathf.Lerp((1f / parts), 1, realizedPercent);

        // Points run clockwise from +half the arc, centred on +x, in steps of arc / count. Fully
        // grown with 10 points, they sit at 180°, 144° … −144°, a regular decagon. At 0 with 5
        // parts, they span +36° down to −28.8°.
        var startAngle = Mathf.PI * 2 * visiblePartSizePercent / 2;
        var deltaAngle = Mathf.PI * 2 / totalPointCount * visiblePartSizePercent;
        var angle = startAngle;

        for (var i = 0; i < visiblePointCount; i++)
        {
            var point = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
            shapePolygon.Point[i] = point;
            shapePolygon.PointAngles[i] = new ShapePolygon.ControlPoint();
            angle -= deltaAngle;
        }

        if (!FullyGrown)
        {
            // While growing, point 0 moves from the centre (at 0) to (−1,0), where the fully grown
            // shape has it. This makes the young shape a pie slice.
            shapePolygon.Point[0] = new Vector3(-1, 0) * Ease.ChangeFloat(growingCenterPointEase, realizedPercent, 0, 1, 1);
        }

        shapePolygon.Refresh();
    }

    private void Explode()
    {
        if (exploding)
        {
            return;
        }

        exploding = true;

        var points = Points;
        // The split uses the ceiling, and the remainder goes to later parts. For example, 12
        // points over 5 parts gives 3, 3, 3, 3, 0.
        var pointsPerPart = Mathf.CeilToInt((float)points / parts);

        for (var i = 0; i < parts; i++)
        {
            var enemyCopy = poolManager.InstantiateOrGetEnemy(this.gameObject, CreateInitializationDataCopy());
            var pointsOfCurrent = Mathf.Min(points, pointsPerPart);
            points -= pointsOfCurrent;
            enemyCopy.GetComponent<Enemy>().Points = pointsOfCurrent;
            enemyCopy.transform.parent = transform.parent;
            enemyCopy.transform.CopyPositionAndRotatationFrom(this.transform);
            // The copied rotation is replaced by i × 360/parts (0°, 72°, 144° … for 5 parts). This
            // gives each copy's transform.right, which FixedUpdate drifts along, a different
            // heading.
            enemyCopy.transform.rotation = Quaternion.Euler(0, 0, i * (360f / parts));
            // OnReplicated on the copy restarts its growth and drift.
            enemyCopy.SendMessage("OnReplicated", this.gameObject);
        }
    }
}
