/*
 * A SupportTarget whose target is set from outside, either as a transform that is followed live or
 * as a fixed position, each with a player. Locking and finishing have no effect.
 */
using UnityEngine;

public class SupportTargetProjectile : SupportTarget
{
    private Vector2 targetPosition;
    private Player targetPlayer;
    private Transform targetTransform;

    public SupportTargetProjectile()
    {

    }

    public void SetTarget(Transform targetTransform, Player targetPlayer)
    {
        this.targetTransform = targetTransform;
        this.targetPlayer = targetPlayer;
    }

    public void SetTarget(Vector2 targetPosition, Player targetPlayer)
    {
        this.targetTransform = null;
        this.targetPosition = targetPosition;
        this.targetPlayer = targetPlayer;
    }

    /// <summary>
    /// A transform target is preferred and keeps being followed. Otherwise the current position is
    /// copied once.
    /// </summary>
    public void TakeCurrentTarget(SupportTarget target)
    {
        if (target.TargetTransform != null)
        {
            SetTarget(target.TargetTransform, target.TargetPlayer);
        }
        else
        {
            SetTarget(target.Target, target.TargetPlayer);
        }
    }

    public override Vector2 Target
    {
        get
        {
            // Each read caches the transform's position, so after the transform is destroyed,
            // Unity's null check makes later reads return the last cached position.
            if(targetTransform != null)
            {
                targetPosition = targetTransform.position;
            }

            return targetPosition;
        }
    }
    public override Player TargetPlayer
    {
        get
        {
            return targetPlayer;
        }
    }
    public override Transform TargetTransform
    {
        get
        {
            return targetTransform;
        }
    }
    public override void LockTarget(bool refreshBeforeLocking)
    {

    }
    public override void DoneWithTarget()
    {

    }
}
