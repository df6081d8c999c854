/*
 * A SupportTarget that picks a random point at a set distance from this object, inside the ingame
 * entity's usable area. The point is chosen on the first read of Target and kept until
 * DoneWithTarget or LockTarget(true) clears it.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class SupportTargetRandomAtDistance : SupportTarget
{
    private Vector2? targetPosition;
    [SerializeField]
    private BetweenFloat distanceBySmallerAreaSize = new BetweenFloat(.4f, .6f);
    [SerializeField]
    private int triesBeforeHalfing = 100;
    [SerializeField]
    private int triesBeforeGivingUp = 1000;

    public SupportTargetRandomAtDistance()
    {

    }

    public override Vector2 Target
    {
        get
        {
            if (targetPosition == null)
            {
                FindTargetPosition();
            }

            return (Vector2) targetPosition;
        }
    }
    public override Player TargetPlayer
    {
        get
        {
            return null;
        }
    }
    public override Transform TargetTransform
    {
        get
        {
            return null;
        }
    }
    public override void LockTarget(bool refreshBeforeLocking)
    {
        if(refreshBeforeLocking)
        {
            targetPosition = null;
        }
    }
    public override void DoneWithTarget()
    {
        targetPosition = null;
    }

    /// <summary>
    /// In a 10×6 area the smaller side is 6, and a factor of 0.5 gives a distance of 3. Every 100
    /// misses halve the distance (3, then 1.5, then 0.75). After 1000 misses, a random position
    /// anywhere in the area is used.
    /// </summary>
    private void FindTargetPosition()
    {
        int tries = triesBeforeHalfing;
        int giveUpTries = triesBeforeGivingUp;
        float smallerAreaSize = Mathf.Min(ingameEntity.UseableArea.width, ingameEntity.UseableArea.height);
        float distance = distanceBySmallerAreaSize.Random * smallerAreaSize;

        while (targetPosition == null)
        {
            // Candidates lie on a circle of radius distance around the current position.
            Vector2 candidate = (Vector2)transform.position + MathUtil.RandomOnUnitCircle * distance;
            if (ingameEntity.UseableArea.Contains(candidate))
            {
                targetPosition = candidate;
            }
            else
            {
                tries--;
                if (tries == 0)
                {
                    tries = triesBeforeHalfing;
                    distance /= 2;
                }

                giveUpTries--;
                if (giveUpTries == 0)
                {
                    targetPosition = GeneralHelper.RandomPosition(ingameEntity.UseableArea, 0);
                }
            }
        }
    }
}
