/*
 * Makes an enemy swim in random directions inside its area. The coroutine picks a heading, waits
 * the preparing time and pushes at full speed. It then swims with a speed that fades to zero and
 * is scaled down near the borders. Finally it sets a new targetAngleDeg and waits until the base
 * Rotate has turned to it and cleared it.
 */
using System.Collections;
using UnityEngine;

public class SpecializedSwimmingArrowNormal : SpecializedSwimmingArrowBase
{
    private enum State
    {
        PreparingForPushing,
        Pushing,
        Swimming,
        ChooseNewDirection,
    }

    [SerializeField]
    protected float speed = 5f;

    [SerializeField]
    protected float preparingTime = 2f;

    [SerializeField]
    protected float pushingTime = 0.1f;

    [SerializeField]
    protected float swimmingTime = 4f;

    [SerializeField]
    private float offsetFromBorder = 1f;

    [SerializeField]
    private int newAngleTriesUntilHalfingDistanceTravelling = 10;

    [SerializeField]
    private int newAngleTriesUntilAborting = 50;

    [SerializeField]
    EaseType outwardsSpeedFactorEase;

    private State currentState;

    protected override IEnumerator StateMachineUpdate()
    {
        // The first heading is set at once; later headings are turned to over time.
        ingameEntity.RotationDeg = ChooseNewAngleDeg();
        while (true)
        {
            currentState = State.PreparingForPushing;
            countdown.Reset(preparingTime + beginningWaitingTimeModifier);
            beginningWaitingTimeModifier = 0f;
            while (!entityManager.EntitiesMoving)
            {
                yield return null;
            }
            while (!countdown.ReachedZero)
            {
                yield return null;
            }

            currentState = State.Pushing;
            countdown.Reset(pushingTime);
            currentSpeed = speed;

            PlayPushSound();

            while (!countdown.ReachedZero)
            {
                yield return null;
            }

            currentState = State.Swimming;
            countdown.Reset(swimmingTime);
            yield return null;

            while (!countdown.ReachedZero)
            {
                currentSpeed = speed * (1f - countdown.Percent) * PushingOutwardsSpeedFactor;
                yield return null;
            }

            currentState = State.ChooseNewDirection;
            currentSpeed = 0f;
            targetAngleDeg = ChooseNewAngleDeg();
            // Relies on base Rotate setting targetAngleDeg to null once the angle is reached.
            while (targetAngleDeg != null)
            {
                yield return null;
            }
        }
    }

    float ChooseNewAngleDeg()
    {
        // The estimated travel is the full push plus half the swim at full speed: 5 * (0.1 + 2) =
        // 10.5 with the defaults.
        float pushDistance = speed * (pushingTime + swimmingTime / 2f);
        int tries = 0;
        var area = ingameEntity.UseableArea;
        // The area is shrunk by offsetFromBorder on each side, so a 20 by 10 area with an offset
        // of 1 becomes 18 by 8.
        area.x += offsetFromBorder;
        area.y += offsetFromBorder;
        area.width -= offsetFromBorder*2f;
        area.height -= offsetFromBorder*2f;

        Vector2 randomPoint;
        do
        {
            randomPoint = MathUtil.RandomOnUnitCircle;
            tries++;
            // On the 51st try the loop stops without testing, and that last random direction is
            // returned.
            if (tries > newAngleTriesUntilAborting)
            {
                break;
            }
            // Every tenth try halves the distance, and the halved value already applies to that
            // try's test, so tries 10, 20 and so on become easier to pass.
            if (tries % newAngleTriesUntilHalfingDistanceTravelling == 0)
            {
                pushDistance /= 2f;
            }
        } while (!area.Contains((Vector2)transform.position + randomPoint * pushDistance));

        return UnityHelper.GetAngleDeg(randomPoint);
    }

    public float PushingOutwardsSpeedFactor
    {
        get
        {
            // The factor comes from border proximity measured along the facing direction, then
            // passes through outwardsSpeedFactorEase.
            float factor = UnityHelper.GetBorderProximity(ingameEntity.UseableArea, offsetFromBorder, transform.position, transform.right);
            return Ease.ChangeFloat(outwardsSpeedFactorEase, factor);
        }
    }

    protected override bool IsPreparingForPushing
    {
        get { return currentState == State.PreparingForPushing; }
    }

    protected override bool IsPushing
    {
        get { return currentState == State.Pushing; }
    }
}
