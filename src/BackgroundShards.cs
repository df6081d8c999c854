using UnityEngine;
using LibNoiseUnity;
using LibNoise;

/**
 * A background system that renders mostly static orbiting triangles.
 */
public class BackgroundShards : Background
{

    [SerializeField]
    private BetweenFloat colorBlackness = new BetweenFloat(0, 1);
    [SerializeField]
    private BetweenFloat colorAlpha = new BetweenFloat(0.1f, 0.1f);
    private CachedMeshCreator cachedMeshCreator;

    [SerializeField]
    private float rasterDistance = 1f;
    [SerializeField]
    private BetweenFloat pointOffsetPercent;
    [SerializeField]
    private float noiseAngleRotations = 5f;

    [SerializeField]
    private BetweenFloat triangleSizeSide;
    [SerializeField]
    private BetweenFloat triangleSizeLength;
    [SerializeField]
    private BetweenFloat triangleSidePointOffset;
    [SerializeField]
    private BetweenFloat triangleAngleOffsetRad;

    [SerializeField]
    private float overflow;

    [SerializeField]
    private LNModule noiseModule;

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
            cachedMeshCreator.Clear(true);
        }

        CreateMesh();

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter.sharedMesh == null)
        {
            meshFilter.sharedMesh = new Mesh();
        }
        meshFilter.sharedMesh = cachedMeshCreator.UpdateMesh(meshFilter.sharedMesh);

        cachedMeshCreator.Clear(false);
    }

    /**
	 * Sample noise at a random offset of up to 1000 units and iterate a screen grid for rasterized triangle placements.
	 */
    private void CreateMesh()
    {
        //Create storable variables.
        float width;
        float height;
        support.GetScreenWorldSize(out width, out height, overflow * 2);
        // The grid spacing is kept at 0.5 units or more, which caps the number of triangles on
        // large screens; the clamp also writes back to the serialized field.
        rasterDistance = Mathf.Max(rasterDistance, 0.5f);

        //Put noise in a module!
        IModule module = noiseModule.CreateModule();

        //Get a random translation vector.
        Vector2 noiseLocation = Random.insideUnitCircle * 1e3f;

        //Determine how many points there are up to the local screen space in either axis (width or height). Also determine where to put the first element.
        int widthPoints = Mathf.CeilToInt(width / rasterDistance);
        int heightPoints = Mathf.CeilToInt(height / rasterDistance);
        // Starting half the rounded-up extent left of center centers the grid, so it fully covers
        // the area.
        float widthStart = -widthPoints / 2f * rasterDistance;
        float heightStart = -heightPoints / 2f * rasterDistance;

        //Reset position storable
        Vector2 position = new Vector2();


        float baseAngle = Random.value * 360f;

        //Go through all the points, rasterized by noise.
        for (int x = 0; x <= widthPoints; ++x)
        {
            float xPercent = (float)x / widthPoints;

            for (int y = 0; y <= heightPoints; ++y)
            {
                float yPercent = (float)y / heightPoints;

                //Calculate a point on the screen space grid.
                position.x = widthStart + x * rasterDistance;
                position.y = heightStart + y * rasterDistance;

                //Apply a deviation to the point.
                position += Random.insideUnitCircle * pointOffsetPercent.Random * rasterDistance;

                //Sample two noise values, mapped from -1..1 to 0..1.
                float pointNoiseValue = (float)(module.GetValue(xPercent + noiseLocation.x, yPercent + noiseLocation.y, 0) / 2 + 0.5f);
                // Mirroring y and sampling at z = 1 gives a second noise field that differs from
                // the first.
                float triangleOffsetNoiseValue = (float)(module.GetValue(xPercent + noiseLocation.x, yPercent - noiseLocation.y, 1) / 2 + 0.5f);

                //Act upon the noise value for deviation etc.
                AddNoiseTriangle(position, baseAngle, pointNoiseValue, triangleOffsetNoiseValue);
            }
        }
    }

    /**
	 * Add an abstract noise component to a triangle by specifying its position and setting random numbers as noise.
	 */
    private void AddNoiseTriangle(Vector2 position, float baseAngle, float value, float triangleOffsetValue)
    {
        Vector3 normal = Vector3.back;

        //Create a random color with shared black and alpha values.
        Color itColor = colorGenerator.GetBaseColor(colorBlackness.Random).ChangeAlpha(colorAlpha.Lerp(value));

        //Triangle length states
        float halfTriangleSize = triangleSizeSide.Lerp(value) / 2;
        float triangleSizeCustom = triangleSizeLength.Lerp(value);

        //Add or sub a random rotation spread per triangle and apply the base rotation (angle of translation).
        float circleRotation = Mathf.Lerp(0, 360 * 2 * noiseAngleRotations, value);
        float randomSideOffsetRotation = triangleAngleOffsetRad.Random * MathUtil.RandomSign;
        float angle = circleRotation + randomSideOffsetRotation + baseAngle;
        Vector2 targetDirection = UnityHelper.CreateVector2AngleDeg(angle);
        // This is the target direction turned by 90°, used for the triangle's base.
        Vector2 sideDirection = new Vector2(targetDirection.y, -targetDirection.x);
        Vector2 usePosition = position;

        Vector2 pointFirst = usePosition + sideDirection * halfTriangleSize + MathUtil.RandomOnUnitCircle * triangleSidePointOffset.Random * halfTriangleSize;
        Vector2 pointSecond = usePosition - sideDirection * halfTriangleSize + MathUtil.RandomOnUnitCircle * triangleSidePointOffset.Random * halfTriangleSize;
        // The base's two corners lie along sideDirection and the tip lies along targetDirection,
        // so each triangle points along its noise angle.
        Vector2 pointThird = usePosition + targetDirection * triangleSizeCustom;

        MeshVertex toFirst = cachedMeshCreator.CreateOrUpdateVertex(pointFirst, normal, itColor);
        MeshVertex toSecond = cachedMeshCreator.CreateOrUpdateVertex(pointSecond, normal, itColor);
        MeshVertex toThird = cachedMeshCreator.CreateOrUpdateVertex(pointThird, normal, itColor);

        cachedMeshCreator.AddOrUpdateTriangle(toFirst, toSecond, toThird, true);
    }
}
