using System.Collections;
using UnityEngine;
using System.Linq;

/// <summary>
/// Cycles forever through wait, charge, fire and fade; the beam is a separate object parented to
/// this object's parent, so its position and rotation are copied from this object every frame.
/// </summary>
public class SpecializedLaser : BehaviourBase
{
  [SerializeField] private GameObject laserBeamPrefab;

  [SerializeField] private ParticleSystem particleSystemLoading;
  [SerializeField] private ParticleSystem particleSystemFiring;

  [SerializeField] private BetweenFloat extraStartWaitingTime;

  [SerializeField] private float waitingTime = 1;
  [SerializeField] private float preparationPhase1Time = 0.5f;
  [SerializeField] private float preparationPhase2Time = 0.5f;
  [SerializeField] private float preparationPhase3Time = 0.5f;

  [SerializeField] private float shootingPhaseStartTime = 1;
  [SerializeField] private float shootingPhaseHoldTime = 1;
  [SerializeField] private float shootingPhaseEndTime = 1;

  [SerializeField] private float shootingScreenShakeDuration = 3;
  [SerializeField] private float shootingScreenShakePower = 0.25f;

  [SerializeField] private float shootingPhaseEndLaserDeactivationPercent = 0.6f;

  [SerializeField] private float laserBeamStartScale = 0.1f;

  [SerializeField] private float turnSpeed = 45;

  [SerializeField] private EaseType laserBeamStartEase;
  [SerializeField] private EaseType laserBeamEndEase;

  protected Countdown countdown;

  private float beginningWaitingTimeModifier;

  private float currentLaserBeamFrom;
  private float currentLaserBeamTo;
  private EaseType currentLaserBeamEase;

  private float laserParticleSystemNormalEmissionRate;

  /// <summary>
  /// Indicates this object's angle to which it is currently rotating, 
  /// not neccessarily it's current actual angle.
  /// </summary>
  private float targetAngle;
  private float otherAngle;

  private GameObject laserBeamObject;
  private AbstractShape laserBeamShape;

  protected override void Awake()
  {
    base.Awake();

    // Captured once so each charge can start from the full emission rate after Phase 2 has scaled
    // it down to zero.
    laserParticleSystemNormalEmissionRate = particleSystemLoading.emissionRate;
    countdown = new Countdown(0);
  }

  private void Start()
  {
    CalculateAngles();
    // Instantiate and parent laserbeam.
    laserBeamObject = UnityHelper.InstantiateGameObject(laserBeamPrefab, transform.position, transform.rotation);
    // Parented to the shared parent rather than to this object, so the beam's localScale is set
    // independently of this object's own transform.
    laserBeamObject.transform.parent = transform.parent;
    laserBeamShape = laserBeamObject.GetComponentInChildren<AbstractShape>();

    // Deactivate by default.
    SetLaserVisibility(false);

    // The extra wait is drawn once per activation and cleared after the first cycle, so only the
    // first cycle is offset.
    beginningWaitingTimeModifier = extraStartWaitingTime.Lerp(TimeShiftOffset);

    StartCoroutine(StateMachineUpdate());
  }

  private void OnDestroy()
  {
    // Destroy created instance on despawning.
    Destroy(laserBeamObject);
  }

  /// <summary>
  /// Calculate the in-game angles. 
  /// One angle is the angle to which the laser will first rotate.
  /// The other is the "other" angle, between which and the first one the laser turns back and forth.
  /// </summary>
  private void CalculateAngles()
  {
    // take the angles to the two corners that are neither the nearest nor the farthest
    Vector2[] corners = MathUtil.GetCornerPoints(screenManager.Rect);
    // Ordered farthest first; Skip(1) and Skip(2) pick the two middle corners, whose angles bound
    // the sweep.
    var orderedCorners = corners.OrderByDescending(cornerPoint => Vector3.Distance(cornerPoint, transform.position));
    // the skip(1) to get the second element due to ordering; no worries every corner of the screen rect has the same distance to the screen center
    float skippedAngle = GetAngleToPoint(orderedCorners.Skip(1).First());
    float other = GetAngleToPoint(orderedCorners.Skip(2).First());
    // Starts facing midway between the two bounds so the first turn covers half the sweep.
    ingameEntity.RotationDeg = Mathf.LerpAngle(skippedAngle, other, .5f);

    if (MathUtil.RandomBool)
    {
      targetAngle = skippedAngle;
      otherAngle = other;
    }
    else
    {
      targetAngle = other;
      otherAngle = skippedAngle;
    }
  }

  private float GetAngleToPoint(Vector2 target)
  {
    return UnityHelper.GetAngleDeg(target - (Vector2)transform.position);
  }

  protected virtual void OnPoolReactivate()
  {
    // Pooled instances re-run Start to spawn a fresh beam and restart the cycle; the old beam goes.
    Destroy(laserBeamObject);
    Start();
  }

  protected virtual void OnDisable()
  {
    // Stopping the coroutine mid-cycle can leave the beam scaled; the loading particles, renderers
    // and collision are reset here.
    StopAllCoroutines();
    particleSystemLoading.Stop();
    SetLaserVisibility(false);
    laserBeamShape.IgnoreShape = true;
  }

  private void FixedUpdate()
  {
    if (countdown.TimeLeft > 0)
    {
      countdown.Update(DeltaTime);

      // While From equals To, the scale is owned by the coroutine (the Phase 2 start scale), so it
      // is left alone.
      if (currentLaserBeamFrom != currentLaserBeamTo)
      {
        float laserStrength = countdown.PercentLerp(currentLaserBeamFrom, currentLaserBeamTo, currentLaserBeamEase);
        laserBeamObject.transform.localScale = new Vector3(1, laserStrength, 1);
      }
    }

    Turn();

  }

  private void Turn()
  {
    ingameEntity.RotateTowardsDeg(targetAngle, turnSpeed * DeltaTime);

    // swap the target angles whenever one is reached to continue turning in the right direction
    if (ingameEntity.HasReachedAngleDeg(targetAngle))
    {
      // After the swap the next call turns back toward the other bound, giving an endless
      // back-and-forth sweep.
      GeneralHelper.Swap(ref targetAngle, ref otherAngle);
    }
    laserBeamObject.transform.rotation = transform.rotation;
  }

  private void Update()
  {
    // Done in Update as well as after turning so the beam follows the owner's position each frame.
    laserBeamObject.transform.position = transform.position;
  }

  private IEnumerator StateMachineUpdate()
  {
    // Wait before starting the cycle (Also compensates frame activation issues)
    while (DeltaTime == 0)
      yield return null;

    // Each pass sets From and To to 0 so FixedUpdate stops rescaling the beam while it is hidden.
    while (true)
    {
      currentLaserBeamFrom = 0;
      currentLaserBeamTo = 0;
      countdown.Reset(waitingTime + beginningWaitingTimeModifier);
      // Cleared so later cycles use only waitingTime.
      beginningWaitingTimeModifier = 0;
      while (!countdown.ReachedZero)
        yield return null;

      particleSystemLoading.emissionRate = laserParticleSystemNormalEmissionRate;
      particleSystemLoading.Play();

      // Phase 1: small
      countdown.Reset(preparationPhase1Time);
      while (!countdown.ReachedZero)
        yield return null;

      SetLaserVisibility(true);
      laserBeamShape.RefreshColors(0);

      // Phase 2: scale up
      laserBeamObject.transform.localScale = new Vector3(1, laserBeamStartScale, 1);
      countdown.Reset(preparationPhase2Time);
      while (!countdown.ReachedZero)
      {
        // Loading emission fades linearly to zero over Phase 2, for example half the normal rate
        // at 50 percent.
        particleSystemLoading.emissionRate = laserParticleSystemNormalEmissionRate * (1 - countdown.Percent);
        laserBeamShape.RefreshColors(countdown.Percent);
        yield return null;
      }

      laserBeamShape.RefreshColors(1);
      particleSystemLoading.Stop();

      // Phase 3: wait
      countdown.Reset(preparationPhase3Time);
      while (!countdown.ReachedZero)
        yield return null;


      // shooting phase
      // ------------------------------------------------------------------------------

      // shaking screen
      SetScreenShake(shootingScreenShakeDuration, shootingScreenShakePower);

      // Phase 1
      countdown.Reset(shootingPhaseStartTime);
      // The beam only becomes collidable here, when firing starts, not while it is visible during
      // charging.
      laserBeamShape.IgnoreShape = false;

      currentLaserBeamFrom = laserBeamStartScale;
      currentLaserBeamTo = 1;
      currentLaserBeamEase = laserBeamStartEase;
      UnityHelper.PlayParticleSystem(particleSystemFiring);

      while (!countdown.ReachedZero)
        yield return null;

      // Phase 2
      currentLaserBeamFrom = currentLaserBeamTo;

      countdown.Reset(shootingPhaseHoldTime);
      while (!countdown.ReachedZero)
        yield return null;

      // Phase 3
      currentLaserBeamFrom = 1;
      currentLaserBeamTo = 0;
      currentLaserBeamEase = laserBeamEndEase;
      UnityHelper.StopParticleSystem(particleSystemFiring);

      countdown.Reset(shootingPhaseEndTime);
      while (!countdown.ReachedZero)
      {
        // Collision turns off once the fade passes the threshold, for example after 60 percent of
        // shootingPhaseEndTime with the default, ahead of the visual fade.
        laserBeamShape.IgnoreShape = countdown.Percent > shootingPhaseEndLaserDeactivationPercent;

        laserBeamShape.RefreshColors(1 - countdown.Percent);
        yield return null;
      }

      // Deactivate laser beam
      laserBeamShape.IgnoreShape = true;
      SetLaserVisibility(false);
    }
  }

  /// <summary>
  /// Sets the visibility of the laser .
  /// </summary>
  /// <param name="visible">If set to <c>true</c> visible.</param>
  public void SetLaserVisibility(bool visible)
  {
    foreach (var lineRenderer in laserBeamShape.GetComponentsInChildren<Renderer>())
    {
      lineRenderer.enabled = visible;
    }
  }
}
