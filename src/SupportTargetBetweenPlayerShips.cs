/*
 * Targets the nearest active Player. While unlocked, or once the locked player stops being
 * acceptable, Update searches again every frame; a lock keeps the current player until
 * DoneWithTarget. The getters also search on demand and fall back to the last known position when
 * no player qualifies.
 */
using UnityEngine;

public class SupportTargetBetweenPlayerShips : SupportTarget
{
    [SerializeField]
    private bool startLocked;

    private Player targetPlayer;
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
        if (targetLocked && IsAcceptableTarget(targetPlayer))
        {
            return;
        }
        RefreshTarget();
    }

    void RefreshTarget()
    {
        Player acceptableTargetPlayer = entityManager.Players.Nearest((transform.position), IsAcceptableTarget);
        if (acceptableTargetPlayer != null)
        {
            // A failed search keeps the previous player rather than clearing it.
            targetPlayer = acceptableTargetPlayer;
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
                // With no acceptable player, the last position read is returned, which is a zero
                // vector if none was ever read.
                return lastAcceptableTargetPosition;
            }
            lastAcceptableTargetPosition = targetPlayer.transform.position;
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
            return targetPlayer;
        }
    }

    public override Transform TargetTransform
    {
        get { return null; }
    }

    bool EnsureAcceptableTarget()
    {
        if (IsAcceptableTarget(targetPlayer))
        {
            return true;
        }
        RefreshTarget();
        return IsAcceptableTarget(targetPlayer);
    }

    bool IsAcceptableTarget(Player player)
    {
        // Players that are inactive in the hierarchy count as unavailable.
        return player != null && player.gameObject.activeInHierarchy;
    }
}
