/*
 * Abstract source of a target position, player and transform; SwitchAndLockTarget releases the
 * current target and then refreshes and locks one.
 */
using UnityEngine;

public abstract class SupportTarget : BehaviourBase
{
    public abstract Vector2 Target { get; }
    public abstract Player TargetPlayer { get; }
    public abstract Transform TargetTransform { get; }

    public abstract void LockTarget(bool refreshBeforeLocking);

    public abstract void DoneWithTarget();

    public void SwitchAndLockTarget()
    {
        DoneWithTarget();
        LockTarget(true);
    }
}
