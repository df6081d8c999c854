/*
 * Targets the nearest active PlayerShip, with the same rules as the player-based target. Update
 * searches again each frame unless it is locked on a ship that is still active, and LockTarget can
 * refresh first. The getters search on demand and fall back to the last position, a null player or
 * a null transform when no ship qualifies.
 */
using UnityEngine;

public class SupportTargetNearestPlayerShip : SupportTarget
{
    [SerializeField]
    private bool startLocked;

    private PlayerShip targetShip;
    private PlayerShip lockedShip;
    private bool targetLocked;
    private Vector2 lastAcceptableTargetPosition;

    void OnEnable()
    {
        if (startLocked)
        {
            LockTarget(true);
        }
    }

    void OnDisable()
    {
        targetLocked = false;
    }

    void Update()
    {
        // A lock has no hold once its ship is inactive, since searching resumes.
        if (targetLocked && IsAcceptableTarget(targetShip))
        {
            return;
        }
        RefreshTarget();
    }

    void RefreshTarget()
    {
        PlayerShip acceptableTargetShip = entityManager.PlayerShips.Nearest(transform.position, IsAcceptableTarget);
        if (acceptableTargetShip != null)
        {
            // A failed search keeps the previous ship.
            targetShip = acceptableTargetShip;
        }
    }

    public override void LockTarget(bool refreshBeforeLocking)
    {
        if (refreshBeforeLocking)
        {
            RefreshTarget();
        }
        targetLocked = true;
    }

    public override void DoneWithTarget()
    {
        targetLocked = false;
    }

    public override Vector2 Target
    {
        get
        {
            if (!EnsureAcceptableTarget())
            {
                // This is a zero vector if no ship was ever acceptable.
                return lastAcceptableTargetPosition;
            }
            lastAcceptableTargetPosition = targetShip.transform.position;
            return lastAcceptableTargetPosition;
        }
    }

    public override Player TargetPlayer
    {
        get
        {
            if (!EnsureAcceptableTarget())
            {
                return null;
            }
            // The player is read through the ship.
            return targetShip.Player;
        }
    }

    public override Transform TargetTransform
    {
        get
        {
            if (!EnsureAcceptableTarget())
            {
                return null;
            }
            return targetShip.transform;
        }
    }

    bool EnsureAcceptableTarget()
    {
        if (IsAcceptableTarget(targetShip))
        {
            return true;
        }
        RefreshTarget();
        return IsAcceptableTarget(targetShip);
    }

    bool IsAcceptableTarget(PlayerShip ship)
    {
        // A ship counts only while it is active in the hierarchy.
        return ship != null && ship.gameObject.activeInHierarchy;
    }
}
