using UnityEngine;
using LibNoiseUnity;
using LibNoise;

/**
 * A background system that renders wandering triangle streams.
 */
public class BackgroundShardStreams : Background
{

    [SerializeField]
    private BetweenFloat colorBlackness = new BetweenFloat(0, 1);
    [SerializeField]
    private BetweenFloat colorAlpha = new BetweenFloat(0.1f, 0.1f);
    private CachedMeshCreator cachedMeshCreator;

    [SerializeField]
    private BetweenFloat movementSteps = new BetweenFloat(0.1f, 0.1f);
    /*
	 * Every path picks one of these ranges, from which each triangle takes its random distance around the wandering head.
	 */
    [SerializeField]
    private BetweenFloat[] triangleDistances = { new BetweenFloat(0, 5) };
    /*
	 * Every path picks one of these ranges, from which each triangle corner takes its random distance from the triangle center.
	 */
    [SerializeField]
    private BetweenFloat[] trianglePointDistances = { new BetweenFloat(0.1f, 2) };
    [SerializeField]
    private BetweenFloat triangleAngleOffsets = new BetweenFloat(1f, 1f);

    [SerializeField]
    private BetweenFloat angleChangeMultipliers = new BetweenFloat(0.01f, 0.01f);
    [SerializeField]
    private BetweenFloat angleChangeNoiseSteps = new BetweenFloat(0.003f, 0.003f);

    /// <summary>
    /// Extra world units added to the area, half on each side, so paths begin and end outside the
    /// visible screen.
    /// </summary>
    [SerializeField]
    private float overflow;

    [SerializeField]
    private LNModule noiseModule;

    [SerializeField]
    private BetweenInt minTriangleCounts = new BetweenInt(1000, 1000);
    /// <summary>
    /// Counts the triangles added during one mesh build; it is reset at the start of every
    /// CreateMesh call.
    /// </summary>
    private int triangleCount;

    /**
	 * Adopt new colors and regenerate the background mesh
	 */
    protected override void RefreshInternal()
    {
        colorGenerator.Randomize(false);
        RefreshMesh();
    }

    /**
	 * Refresh the mesh by clearing it, adding to it, and then telling the mesh filter about it
	 */
    private void RefreshMesh()
    {
        //Add a cache to avoid allocating new memory GC-heavy over and over. Clear it if it already exists.
        if (cachedMeshCreator == null)
        {
            cachedMeshCreator = new CachedMeshCreator(1000, 3000);
        }
        else
        {
            // The cache is cleared and then refilled, so its vertex and triangle storage can be
            // reused from one refresh to the next.
            cachedMeshCreator.Clear(true);
        }

        CreateMesh();

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter.sharedMesh == null)
        {
            meshFilter.sharedMesh = new Mesh();
        }
        // Adopts the mesh returned by UpdateMesh, which may be a different object than the one
        // passed in.
        meshFilter.sharedMesh = cachedMeshCreator.UpdateMesh(meshFilter.sharedMesh);

        // The cache is cleared after the upload so the next refresh begins empty.
        cachedMeshCreator.Clear(false);
    }

    /**
	 * Create new triangle paths by noise until enough triangles cover the screen.
	 */
    private void CreateMesh()
    {
        //Create storable variables.
        float width;
        float height;
        support.GetScreenWorldSize(out width, out height, overflow * 2);

        triangleCount = 0;
        // Whole paths are added until the total reaches this count, so the result usually passes
        // it by part of the last path.
        int needTriangleCount = minTriangleCounts.RandomInclusive;

        do
        {
            // Each path adds at least one triangle before its first bounds check, so this loop
            // always ends.
            CreatePath(width, height);
        } while (triangleCount < needTriangleCount);
    }

    /**
	 * Create a new path that starts on an edge of the area and wanders until it leaves it.
	 */
    private void CreatePath(float width, float height)
    {
        //Some input data.
        float movement = Mathf.Max(movementSteps.Random, 0.01f);//avoid 0 steps, don't care about negative steps

        //Reference width and height.
        float halfWidth = width / 2;
        float halfHeight = height / 2;

        //Generate a random position on an edge of this reference area.
        Vector2 itPosition = new Vector2();
        // Picking an edge at random and then a point along it puts the path start anywhere on the
        // area's border.
        if (MathUtil.RandomBool)
        { //Start on the left or right edge
            itPosition.x = MathUtil.RandomSign * halfWidth;
            itPosition.y = Random.Range(-halfHeight, halfHeight);
        }
        else
        { //Start on the top or bottom edge
            itPosition.x = Random.Range(-halfWidth, halfWidth);
            itPosition.y = MathUtil.RandomSign * halfHeight;
        }

        //Put in the noise module.
        IModule module = noiseModule.CreateModule();

        //Create a direction angle pointing towards the center. Noise is applied to it while stepping.
        float angle = UnityHelper.GetAngleRad(-itPosition);//direction towards center

        //Random start position in the noise for the angle changes.
        float spreadAngle = Random.value * 10000;

        //Save the triangle spread, and the next-noise step.
        BetweenFloat triangleDistance = triangleDistances.RandomElement();
        float angleChangeMultiplier = angleChangeMultipliers.Random;
        float angleChangeNoiseStep = angleChangeNoiseSteps.Random;

        //Save random points around the center.
        float triangleAngleOffset = triangleAngleOffsets.Random;
        BetweenFloat trianglePointDistance = trianglePointDistances.RandomElement();

        do
        {
            //Triangle center
            AddTriangle(itPosition + MathUtil.RandomOnUnitCircle * triangleDistance.Random, triangleAngleOffset, trianglePointDistance);

            //Head step
            itPosition += UnityHelper.CreateVector2AngleRad(angle) * movement;

            //Step angle calculation
            angle += (float)module.GetValue(spreadAngle, 0, 0) * angleChangeMultiplier;

            //Move through spread noise layer.
            spreadAngle += angleChangeNoiseStep;
        } while (itPosition.x >= -halfWidth && itPosition.x <= halfWidth && itPosition.y >= -halfHeight && itPosition.y <= halfHeight);
    }

    /**
	 * Add an abstract triangle around center by specifying two random deviation properties.
	 */
    private void AddTriangle(Vector2 center, float triangleAngleOffset, BetweenFloat trianglePointDistance)
    {
        Vector3 normal = Vector3.back;

        //Create a random color with shared black and alpha values.
        Color itColor = colorGenerator.GetBaseColor(colorBlackness.Random).ChangeAlpha(colorAlpha.Random);

        //Random rotation of the whole triangle.
        float offsetAngle = 2 * Mathf.PI * Random.value;

        //Every corner is offset by one third (120°) of a circle, with a randomized offset.
        float incrementAngle = Mathf.PI * 2f / 3f;
        // With the default triangleAngleOffset of 1, each corner may move up to ±60° from its even
        // 120° spacing; the first corner is halved again to ±30°.
        float rotationSpread = triangleAngleOffset * incrementAngle / 2;

        //Create three randomized points around the triangle center, by the point distance property.
        Vector2 pointFirst = center + UnityHelper.CreateVector2AngleRad(offsetAngle + Random.Range(-rotationSpread, rotationSpread) / 2) * trianglePointDistance.Random;
        Vector2 pointSecond = center + UnityHelper.CreateVector2AngleRad(offsetAngle + Random.Range(-rotationSpread, rotationSpread) - incrementAngle) * trianglePointDistance.Random;
        Vector2 pointThird = center + UnityHelper.CreateVector2AngleRad(offsetAngle + Random.Range(-rotationSpread, rotationSpread) - incrementAngle * 2) * trianglePointDistance.Random;

        MeshVertex toFirst = cachedMeshCreator.CreateOrUpdateVertex(pointFirst, normal, itColor);
        MeshVertex toSecond = cachedMeshCreator.CreateOrUpdateVertex(pointSecond, normal, itColor);
        MeshVertex toThird = cachedMeshCreator.CreateOrUpdateVertex(pointThird, normal, itColor);

        cachedMeshCreator.AddOrUpdateTriangle(toFirst, toSecond, toThird, true);

        // Every call adds one triangle, and CreateMesh compares this count against the number it
        // needs.
        triangleCount++;
    }
}
