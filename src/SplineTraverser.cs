/*
 * Base for objects that move along a SplinePath. Awake takes the RageCurve from the assigned
 * RageSpline, or builds an empty one, before letting the subclass build the path from it.
 * FixedUpdate advances the head index forward by speed times delta time while entities are moving,
 * then clears the follower cache so followers are recomputed from the new head. The object
 * destroys itself when RemoveFollower drops the count to zero.
 */
using UnityEngine;
public abstract class SplineTraverser : BehaviourBase 
{    
    [SerializeField]
    protected float pointDistance = 0.1f;

    [SerializeField]
    protected float speed = 0.1f;

    [SerializeField]
    protected int density = 9;

    [SerializeField]
    protected int addPointCount = 4;

    [SerializeField] 
    protected RageSpline rageSpline;

    [SerializeField]
    protected int extraFollowerPoints = 0;

    protected RageCurve spline;
    protected SplinePath splinePath;
    protected float currentStartPosition;
    protected int followerCount = 0;
    /// <summary>
    /// Cached index per follower, null until computed after the last reset; index 0 and below read
    /// currentStartPosition instead.
    /// </summary>
    protected float?[] followerSplineIndizes;
    protected abstract SplinePath CreateSplinePath();

    public abstract Vector2 GetPosition(int index);

	protected override void Awake()
    {
        base.Awake();

        if (rageSpline == null)
        {
			spline = new RageCurve(new Vector3[0], new Vector3[0], new bool[0], new float[0]);
		}
		else
			spline = rageSpline.spline;

        splinePath = CreateSplinePath();
        followerSplineIndizes = new float?[extraFollowerPoints];
        currentStartPosition = 0;
    }

    void FixedUpdate()
    {
        if (!entityManager.EntitiesMoving)
            return;

        var deltaTime = DeltaTime;
        if (deltaTime > 0)
        {
            currentStartPosition = splinePath.MoveSplineIndex(currentStartPosition, speed * deltaTime, 1);
            ResetFollowerCache();
        }
    }

    protected void ResetFollowerCache()
    {
        for (int i = 0; i < followerSplineIndizes.Length; i++)
        {
            followerSplineIndizes[i] = null;
        }
    }

    public int AddFollower()
    {
        followerCount++;
        // Reallocating clears every cached index, and the returned value is the new follower's
        // zero-based slot.
        followerSplineIndizes = new float?[followerCount + extraFollowerPoints];
        return followerCount - 1;
    }

    public void RemoveFollower()
    {
        followerCount--;

        if (followerCount == 0)
        {
            Destroy(gameObject);
        }
    }
}
