/*
 * Cycles a turret through wait, loading, shooting and reloading phases while turning it toward a
 * target, and fires one projectile per cycle. A coroutine sets each phase's duration on a shared
 * Countdown and picks a muzzle target size. FixedUpdate advances that countdown and eases the
 * muzzle from the previous size to the new one. LateUpdate rebuilds the shape meshes only when a
 * size change has marked them dirty. Muzzle sizes are fractions of each shape's stored default
 * point distances, so 1 is the authored size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpecializedShooter : BehaviourBase
{
  [SerializeField] private SupportTargetProjectile projectilePrefab;
  [SerializeField] private SupportTarget target;
  [SerializeField] private ShapeData[] shapes;
  [SerializeField] private BetweenFloat extraStartWaitingTime;

  [SerializeField] private float projectileStartDistance;

  [SerializeField] private float waitTime;
  [SerializeField] private float loadingTime;
  [SerializeField] private float shootingTime;
  [SerializeField] private float reloadingTime;
  [SerializeField] private float fullTurnTime;

  [SerializeField] private float loadingTargetPercent = 0.5f;
  [SerializeField] private float shootingTargetPercent = 1.2f;
  [SerializeField] private EaseType loadingEase;
  [SerializeField] private EaseType shootingEase;
  [SerializeField] private EaseType reloadingEase;

  [SerializeField] private ParticleSystem particleSystemShoot;
  [SerializeField] private int sfxIndex = -1;

  private Countdown countdown;
  private bool meshDirty;
  private float beginningWaitingTimeModifier;

  /// <summary>
  /// Start and end muzzle fractions of the current phase. Both are set to 1 in Awake, so the first
  /// loading phase shrinks from the authored size.
  /// </summary>
  private float muzzlePercentFrom;
  private float muzzlePercentTo;

  private EaseType muzzleEase;

  private float previousMuzzlePercent;

  protected override void Awake()
  {
    base.Awake();
    countdown = new Countdown(0);

    muzzlePercentFrom = 1;
    muzzlePercentTo = 1;

    // Initialization

    foreach (var shape in shapes)
      shape.Initialize();
  }

  private void Start()
  {
    // The extra time is added to the first wait only, because the coroutine zeroes it after use.
    beginningWaitingTimeModifier = extraStartWaitingTime.Lerp(TimeShiftOffset);
    StartCoroutine(StateMachineUpdate());
  }

  protected virtual void OnPoolReactivate()
  {
    Start();
  }

  protected virtual void OnDisable()
  {
    StopAllCoroutines();
  }

  private void FixedUpdate()
  {
    if (countdown.TimeLeft > 0)
    {
      // The muzzle is eased over a fixed duration of 1 using the countdown's progress. It starts
      // at muzzlePercentFrom and moves by the difference to muzzlePercentTo. Once TimeLeft reaches
      // zero the muzzle stops being updated.
      countdown.Update(DeltaTime);

      // Update muzzle
      float muzzlePercent = Ease.ChangeFloat(muzzleEase,
        countdown.Percent, muzzlePercentFrom, muzzlePercentTo - muzzlePercentFrom, 1);
      SetMuzzlePercent(muzzlePercent);
    }

    // Rotate towards target
    Vector2 toTarget = target.Target - (Vector2)transform.position;
    float angle = UnityHelper.GetAngleDeg(toTarget);
    // The turn rate is 360 degrees per fullTurnTime seconds. For example, 2 s gives 180 degrees
    // per second, scaled by DeltaTime each step.
    ingameEntity.RotateTowardsDeg(angle, 360f / fullTurnTime * DeltaTime);
  }

  private void LateUpdate()
  {
    // Update shapes' mesh
    if (meshDirty)
    {
      // Several FixedUpdate steps can change the muzzle within one frame, so rebuilding here does
      // the mesh work once per frame.
      foreach (ShapeData shape in shapes)
        shape.Refresh();

      meshDirty = false;
    }
  }

  private IEnumerator StateMachineUpdate()
  {
    while (!entityManager.EntitiesMoving)
      yield return null;

    while (true)
    {

      // The target is switched and locked at the start of each cycle, and the same target object
      // is handed to the projectile in Shoot.
      target.SwitchAndLockTarget();

      // This sets from equal to to, so the eased value stays at the previous phase's end size for
      // the whole wait.
      KeepMuzzleTarget();

      // Wait before starting the cycle (Also compensates frame activation issues)
      countdown.Reset(waitTime + beginningWaitingTimeModifier);
      beginningWaitingTimeModifier = 0;
      while (!countdown.ReachedZero)
        yield return null;


      // Loading phase: wait till muzzle has reached loading target
      countdown.Reset(loadingTime);
      // Each SetMuzzleTarget starts where the previous one ended. With the defaults the muzzle
      // goes from 1 to 0.5 while loading, from 0.5 to 1.2 while shooting, and from 1.2 back to 1
      // while reloading.
      SetMuzzleTarget(loadingTargetPercent, loadingEase);
      if (SoundsEnabled)
        sfxManager.PlayEnemyShooterLoading(sfxIndex, transform.position.x);

      while (!countdown.ReachedZero)
        yield return null;

      // Shooting phase: wait till muzzle has reached shooting target
      countdown.Reset(shootingTime);
      SetMuzzleTarget(shootingTargetPercent, shootingEase);
      if (SoundsEnabled)
        sfxManager.PlayEnemyShooterShooting(sfxIndex, transform.position.x);

      while (!countdown.ReachedZero)
        yield return null;

      // The projectile is fired only after the muzzle has finished expanding.
      Shoot();

      // Reloading phase: wait till the muzzle has reached original size again 
      countdown.Reset(reloadingTime);
      SetMuzzleTarget(1f, reloadingEase);
      while (!countdown.ReachedZero)
        yield return null;


    }
  }

  private void Shoot()
  {
    // Spawn projectile
    var projectile = enemyManager.InstantiateEnemy(projectilePrefab, CreateInitializationDataNextGroup(),
      false);
    projectile.transform.parent = transform.parent;

    // The projectile spawns projectileStartDistance ahead along the turret's local right axis,
    // which is the direction it faces.
    projectile.transform.position = transform.position + transform.right * projectileStartDistance;
    projectile.transform.rotation = transform.rotation;
    projectile.TakeCurrentTarget(target);

    UnityHelper.PlayParticleSystem(particleSystemShoot);
  }

  private void SetMuzzleTarget(float target, EaseType ease = default(EaseType))
  {
    muzzlePercentFrom = muzzlePercentTo;
    muzzlePercentTo = target;
    muzzleEase = ease;
  }

  private void KeepMuzzleTarget()
  {
    SetMuzzleTarget(muzzlePercentTo, muzzleEase);
  }

  private void SetMuzzlePercent(float percent)
  {
    // Skipping unchanged values keeps the meshes from being marked dirty while the muzzle holds
    // still.
    if (percent == previousMuzzlePercent)
      return;

    previousMuzzlePercent = percent;
    meshDirty = true; // Update meshes next late update

    foreach (ShapeData shape in shapes)
    {
      shape.Update(percent);
    }
  }

  [System.Serializable]
  private class ShapeData
  {
    [SerializeField] private ShapeRegularPolygon shape;

    /// <summary>
    /// Authored distances per sequence index, captured once in Initialize. Update scales from these
    /// rather than from the current distances, so repeated calls don't compound.
    /// </summary>
    private Dictionary<int, float> muzzleDefaultDistances;
    [SerializeField] private int muzzleIndizesStart = 1;
    [SerializeField] private int muzzleIndizesEnd = 6;

    public void Initialize()
    {
      muzzleDefaultDistances = new Dictionary<int, float>();

      // The bounds are inclusive, so the defaults 1 and 6 capture six points. Each index must
      // exist in shape.Sequence.
      for (int i = muzzleIndizesStart; i <= muzzleIndizesEnd; i++)
      {
        muzzleDefaultDistances[i] = shape.Sequence[i].distance;
      }
    }

    public void Update(float percent)
    {
      foreach (int index in muzzleDefaultDistances.Keys)
      {
        // For example, a default distance of 2 becomes 1 at percent 0.5 and 2.4 at 1.2. Refresh
        // must be called afterwards for the mesh to show the change.
        shape.Sequence[index].distance = percent * muzzleDefaultDistances[index];
      }
    }

    public void Refresh()
    {
      shape.Refresh();
    }
  }
}
