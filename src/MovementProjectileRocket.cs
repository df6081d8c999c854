/*
 * Steers a projectile toward a moving target point on every physics step. It turns at a fixed rate
 * and moves faster the more closely its heading lines up with the target.
 */
using UnityEngine;

public class MovementProjectileRocket : Movement
{
    [SerializeField]
    private SupportTarget target;

    [SerializeField]
    private BetweenFloat speed = new BetweenFloat(10, 20);

    [SerializeField]
    private EaseType speedByDeltaAngleEase;

    [SerializeField]
    private float fullTurnTime;

    private void FixedUpdate()
    {
        var relativeDirection = target.Target - (Vector2)transform.position;
        var targetAngle  =UnityHelper.GetAngleDeg(relativeDirection);
        // The turn rate is 360 / fullTurnTime degrees per second. For example, a fullTurnTime of 2
        // turns the projectile 180° each second.
        ingameEntity.RotateTowardsDeg(targetAngle, 360 / fullTurnTime * DeltaTime);
        var absoluteAngleToTarget = Mathf.Abs(Mathf.DeltaAngle(ingameEntity.RotationDeg, targetAngle));
        // The speed fraction is 1 when the projectile faces the target (0° off) and 0 when it
        // faces away (180° off). The fraction is eased, then mapped into the speed range.
        var changedSpeed = speed.Lerp(Ease.ChangeFloat(speedByDeltaAngleEase, 1 - (absoluteAngleToTarget / 180), 0, 1, 1));
        ingameEntity.Move(transform.right * changedSpeed * DeltaTime);
    }

    public override void PickNewDirection()
    {
    }
}
