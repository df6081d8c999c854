/*
 * Spins the entity at a rate drawn from a range, optionally with a random sign. The rate is
 * re-rolled on Start and on pool reactivation.
 */
using UnityEngine;

public class MovementRotating : Movement
{
    [SerializeField]
    private BetweenFloat rotationSpeed;

    [SerializeField]
    private bool directionCanBeMirrored;

    private float rotationDelta;

    private void Start()
    {
        PickNewDirection();
    }

    private void OnPoolReactivate()
    {
        PickNewDirection();
    }

    private void FixedUpdate()
    {
        // The rotation is negated, so a positive rotationDelta turns the entity clockwise.
        ingameEntity.RotateDegCCW(-rotationDelta * DeltaTime);
    }

    public override void PickNewDirection()
    {
        rotationDelta = rotationSpeed.Random;

        if (directionCanBeMirrored && UnityEngine.Random.value < 0.5)
        {
            rotationDelta *= -1;
        }
    }

    public float RotationDelta
    {
        get
        {
            return rotationDelta;
        }
    }
}
