/*
 * Makes an enemy hop from cover to cover toward a target. The coroutine puts a full-size cover
 * under the enemy and locks a target, then loops. Each pass makes a timed, eased turn to face the
 * target and spawns a growing cover at the target, before or after the turn depending on
 * createTargetCoverBeforeRotating. It then waits the preparing time, shrinks the old cover, slides
 * to the target along an eased path and relocks. Move and Rotate are replaced by interpolations
 * keyed to currentState and the shared countdown, so the base speed and turn rate play no part
 * here.
 */
using System.Collections;
using UnityEngine;

public class SpecializedSwimmingArrowCoverJumper : SpecializedSwimmingArrowBase
{
    #region Config

    [SerializeField]
    float timeToReachTargetPerDistanceUnit = 2f;

    [SerializeField]
    float timeToReachTarget;

    [SerializeField]
    EaseType easeToReachTarget;

    [SerializeField]
    float timeToRotateTowardsTargetPerDeg;

    [SerializeField]
    float timeToRotateTowardsTarget = 1f;

    [SerializeField]
    EaseType easeToRotateTowardsTarget;

    [SerializeField]
    float preparingTime = 2f;

    [SerializeField]
    float pushingTime = 0.1f;

    [SerializeField]
    bool createTargetCoverBeforeRotating = true;

    [SerializeField]
    SupportTarget target;

    [SerializeField]
    SupportShrinkingGrowing coverPrefab;

    #endregion

    private enum State
    {
        PreparingForPushing,
        Pushing,
        RotatingToTarget,
    }

    private State currentState;
    private Vector3 jumpStartPosition;
    private float rotateAngleStart;
    SupportShrinkingGrowing currentCover, targetCover;

    /// <summary>
    /// Shrinking the covers, rather than only dropping the references, lets them animate out when
    /// the enemy goes away mid-cycle.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        if (currentCover != null)
        {
            currentCover.Shrink();
            currentCover = null;
        }
        if (targetCover != null)
        {
            targetCover.Shrink();
            targetCover = null;
        }
    }

    protected override IEnumerator StateMachineUpdate()
    {
        currentCover = CreateCover(transform.position, false);
        target.SwitchAndLockTarget();
        ingameEntity.RotationDeg = AngleToTarget;
        while (true)
        {
            if (createTargetCoverBeforeRotating)
            {
                targetCover = CreateCover(target.Target, true);
            }

            rotateAngleStart = ingameEntity.RotationDeg;
            targetAngleDeg = AngleToTarget;
            currentState = State.RotatingToTarget;
            // The duration is a base time plus a per-degree part over the shortest turn: with 1
            // and 0.01, a 90 degree turn takes 1.9.
            countdown.Reset(timeToRotateTowardsTarget + timeToRotateTowardsTargetPerDeg * Mathf.Abs(Mathf.DeltaAngle(rotateAngleStart, targetAngleDeg.Value)));

            // The coroutine holds here until entities are moving, but FixedUpdate keeps running
            // the countdown and the eased turn in the meantime.
            while (!entityManager.EntitiesMoving)
            {
                yield return null;
            }
            while (!countdown.ReachedZero)
            {
                yield return null;
            }

            if (!createTargetCoverBeforeRotating)
            {
                targetCover = CreateCover(target.Target, true);
            }

            currentState = State.PreparingForPushing;
            countdown.Reset(preparingTime + beginningWaitingTimeModifier);
            beginningWaitingTimeModifier = 0f;
            while (!countdown.ReachedZero)
            {
                yield return null;
            }

            // The target cover becomes the current cover before the jump, so the next cycle
            // shrinks it when the enemy leaves.
            currentCover.Shrink();

            currentCover = targetCover;
            targetCover = null;

            PlayPushSound();

            currentState = State.Pushing;
            jumpStartPosition = transform.position;
            // Jump time grows with distance: with the defaults of 0 and 2, a jump of 3 units takes
            // 6.
            countdown.Reset(timeToReachTarget + timeToReachTargetPerDistanceUnit * Vector2.Distance(jumpStartPosition, target.Target));
            while (!countdown.ReachedZero)
            {
                yield return null;
            }
            target.SwitchAndLockTarget();
        }
    }

    protected override void Move()
    {
        if (currentState != State.Pushing)
        {
            return;
        }
        // target.Target is read on every step, so the end of the slide follows where the target is
        // now.
        float factor = Ease.ChangeFloat(easeToReachTarget, countdown.Percent);
        ingameEntity.MoveTo(Vector2.Lerp(jumpStartPosition, target.Target, factor));
    }

    protected override void Rotate()
    {
        if (currentState != State.RotatingToTarget)
        {
            return;
        }
        float factor = Ease.ChangeFloat(easeToRotateTowardsTarget, countdown.Percent);
        // Blends from the angle at the start of the turn to targetAngleDeg as captured then;
        // LerpAngle takes the short way round. Nothing in this class clears targetAngleDeg,
        // because base Rotate is not called.
        ingameEntity.RotationDeg = Mathf.LerpAngle(rotateAngleStart, targetAngleDeg.Value, factor);
    }

    protected bool AngleDifferenceToTargetTooBig
    {
        get { return AngleDifferenceToTarget > 0.01f; }
    }

    protected float AngleDifferenceToTarget
    {
        get
        {
            return Mathf.Abs(Mathf.DeltaAngle(AngleToTarget, transform.eulerAngles.z));
        }
    }

    protected float AngleToTarget
    {
        get
        {
            Vector2 directionVector = target.Target - (Vector2)transform.position;
            return UnityHelper.GetAngleDeg(directionVector);
        }
    }

    SupportShrinkingGrowing CreateCover(Vector3 position, bool growing)
    {
        // The cover gets the enemy's z, parent and usable area, so it shares the enemy's layer and
        // bounds.
        position.z = transform.position.z;
        var cover = UnityHelper.InstantiateGameObject<SupportShrinkingGrowing>(coverPrefab, position, new Quaternion());
        cover.transform.parent = transform.parent;
        cover.GetComponent<ShapedIngameEntity>().Initialize(ingameEntity.UseableArea, ingameEntity.AreaBorder);
        if (growing)
        {
            if (SoundsEnabled)
            {
                sfxManager.PlayEnemyCoverJumperCreateCover(transform.position.x);
            }
            // Target covers start at zero size and grow, with a sound; the starting cover appears
            // at full size and is wrapped in a spawner appearance only in Normal enemy mode.
            cover.SetZeroSize();
            cover.Grow();
        }
        else
        {
            cover.SetFullSize();
            if (enemy.Mode == Enemy.EnemyMode.Normal)
            {
                entityManager.WrapInEntitySpawnerAppearing(cover.gameObject);
            }
        }
        cover.IngameEntityFrozenOverride = ingameEntity;
        return cover;
    }

    protected override bool IsPreparingForPushing
    {
        get { return currentState == State.PreparingForPushing; }
    }

    protected override bool IsPushing
    {
        get { return currentState == State.Pushing; }
    }

    protected override float PushingPercent
    {
        // The wing pose follows time passed over pushingTime, clamped, so it completes after 0.1
        // even when the jump lasts 6; 0.05 in gives 0.5.
        get { return Mathf.Clamp01(countdown.TimePassed / pushingTime); }
    }
}
