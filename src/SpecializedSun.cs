/*
 * Repeatedly spawns a ring of sun projectiles, readies them together, then releases them one at a
 * time in random order, followed by a cooldown. The coroutine runs its own local Countdown and
 * advances it with DeltaTime each frame. At fixed points of the cycle it moves the projectiles on
 * by calling NextStep and Ready. The projectiles list holds the unfired ones and is empty by the
 * end of each cycle, so each spawn starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecializedSun : BehaviourBase
{
  [SerializeField] private int projectileCount = 6;

  [SerializeField] private MovementProjectileSun projectilePrefab;

  [SerializeField] private float delayAfterSpawning = 1;
  [SerializeField] private float delayAfterReadying = 2;
  [SerializeField] private float delayBetweenShots = .5f;
  [SerializeField] private float cooldownDelay = 3;

  [SerializeField] private BetweenFloat extraStartWaitingTime = new BetweenFloat(0, 2);

  /// <summary>
  /// Unfired projectiles of the current cycle. Each one moves to the coroutine's fired list when it
  /// is released.
  /// </summary>
  List<MovementProjectileSun> projectiles;

  private float beginningWaitingTimeModifier;

  protected override void Awake()
  {
    base.Awake();

    projectiles = new List<MovementProjectileSun>();
  }

  private void Start()
  {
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

  private IEnumerator StateMachineUpdate()
  {
    // Wait before starting the cycle (Also compensates frame activation issues)
    while (DeltaTime == 0)
      yield return null;

    Countdown countdown = new Countdown(0);

    List<MovementProjectileSun> firedProjectiles = new List<MovementProjectileSun>();

    while (true)
    {
      SpawnProjectiles();

      // 1. Wait till sun has arrived
      countdown.Reset(this.delayAfterSpawning + beginningWaitingTimeModifier);
      beginningWaitingTimeModifier = 0;
      // Update returns true once the countdown runs out, so this waits the full delay. The extra
      // start time applies to the first cycle only.
      while (!countdown.Update(DeltaTime))
        yield return null;


      // 2. Make sun ready
      foreach (MovementProjectileSun projectile in projectiles)
      {
        projectile.NextStep();
      }

      countdown.Reset(this.delayAfterReadying);
      while (!countdown.Update(DeltaTime))
        yield return null;


      // 3. Nova gets triggered

      while (projectiles.Count > 0)
      {

        // Set off a random projectile
        MovementProjectileSun projectile = GeneralHelper.RandomElement(projectiles);
        // Removing the projectile before the wait means each one fires once, and the loop ends
        // when all have been fired.
        projectiles.Remove(projectile);
        firedProjectiles.Add(projectile);
        projectile.Ready();

        countdown.Reset(this.delayBetweenShots);
        while (!countdown.Update(DeltaTime))
          yield return null;

        // let it arrive at the lock position
        projectile.NextStep();
      }

      // 4. Remove fired projectiles that got destroyed

      if (firedProjectiles.Count > 0)
      {
        // Unity's == treats destroyed objects as null, so this drops projectiles that were
        // destroyed after firing.
        firedProjectiles.RemoveAll(projectile => projectile == null);
        yield return null;
      }

      // 5. Wait Cooldown

      countdown.Reset(this.cooldownDelay);
      while (!countdown.Update(DeltaTime))
        yield return null;

    }
  }
  private void SpawnProjectiles()
  {
    float randomAngleOffset = Random.Range(0f, 360f);
    // For example, 6 projectiles give 60 degree steps. With a random offset of 100 they sit at
    // 100, 160 and so on up to 400 degrees, evenly spread around the sun.
    float angleSteps = 360f / projectileCount;

    for (int i = 0; i < projectileCount; i++)
    {
      // let it arrive at the incoming position
      var projectile = enemyManager.InstantiateEnemy(projectilePrefab, CreateInitializationDataNextGroup(),
        false);

      projectile.transform.position = transform.position;
      projectile.transform.parent = transform.parent;
      projectile.Initialize(this, randomAngleOffset + i * angleSteps);

      projectiles.Add(projectile);
    }
  }
}
