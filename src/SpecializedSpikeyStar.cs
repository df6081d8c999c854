/*
 * Loops a spiked star through retracted, extending, extended and retracting phases on timers,
 * starting once entities move. For each phase, the coroutine sets the duration on a Countdown and
 * sets the star's target point distance. FixedUpdate feeds the countdown's progress into
 * SupportRegularSpikedStar each step, which moves the spikes between the two distances. When a
 * trail particle system is assigned, it takes a danger color from the start of extension until
 * retraction ends.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SupportRegularSpikedStar))]
public class SpecializedSpikeyStar : BehaviourBase
{
  /// <summary>
  /// A value from this range is added to the first retracted wait only. A value near the low end of
  /// -3 almost cancels the default 3 s wait.
  /// </summary>
  [SerializeField] private BetweenFloat extraStartWaitingTime = new BetweenFloat(-3, 1.6f);

  [SerializeField] private float waitingWhileBeingRetractedTime = 3;
  [SerializeField] private float extendingTime = .1f;
  [SerializeField] private float waitingWhileBeingExtended = 1;
  [SerializeField] private float rectractingTime = .5f;

  [SerializeField] private ParticleSystem particleSystemStab;
  [SerializeField] private ParticleSystem particleSystemTrailColorChange;

  private SupportRegularSpikedStar supportRegularSpikedStar;
  private Countdown countdown;

  private float beginningWaitingTimeModifier;

  private Color normalParticleSystemColor;
  private Color stabParticleSystemColor;

  protected override void Awake()
  {
    base.Awake();

    supportRegularSpikedStar = GetComponent<SupportRegularSpikedStar>();
    countdown = new Countdown(0);

    if (particleSystemTrailColorChange != null)
    {
      VisualSettings visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
      normalParticleSystemColor = particleSystemTrailColorChange.startColor;
      stabParticleSystemColor = visualSettings.DangerColor;
      // Alpha is copied from the trail's start color, so switching to the stab color changes the
      // hue but not the transparency.
      stabParticleSystemColor.a = normalParticleSystemColor.a;
    }
  }

  private void Start()
  {
    beginningWaitingTimeModifier = extraStartWaitingTime.Lerp(TimeShiftOffset);

    StartCoroutine(StateMachineUpdate());
  }

  protected virtual void OnPoolReactivate()
  {
    // Restarts the cycle for a reused instance and recomputes the first-wait offset.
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
      countdown.Update(DeltaTime);

      // update current distance
      supportRegularSpikedStar.SetCurrentDistancePercent(countdown.Percent);
    }
  }

  private IEnumerator StateMachineUpdate()
  {
    // Wait till entities start moving
    while (!entityManager.EntitiesMoving)
      yield return null;

    while (true)
    {
      // Fully retracted

      countdown.Reset(waitingWhileBeingRetractedTime + beginningWaitingTimeModifier);
      beginningWaitingTimeModifier = 0;
      // The current distance becomes the target, so advancing the countdown during the wait leaves
      // the spikes where they are.
      supportRegularSpikedStar.SetAndKeepCurrentTargetPointDistance();

      while (!countdown.ReachedZero)
        yield return null;

      // Extending

      if (particleSystemStab != null)
        particleSystemStab.Play();

      countdown.Reset(extendingTime);
      supportRegularSpikedStar.SetTargetPointDistance(supportRegularSpikedStar.PointDistanceExtended);
      if (SoundsEnabled)
        sfxManager.PlayEnemySpikeyStarStab(transform.position.x);

      // The trail keeps the danger color through the extended hold and the retraction, and is
      // reset only after retracting finishes.
      if (particleSystemTrailColorChange != null)
        particleSystemTrailColorChange.startColor = stabParticleSystemColor;

      while (!countdown.ReachedZero)
        yield return null;

      // Fully extended

      countdown.Reset(waitingWhileBeingExtended);
      // Holds the spikes at the extended distance for the wait.
      supportRegularSpikedStar.SetAndKeepCurrentTargetPointDistance();

      while (!countdown.ReachedZero)
        yield return null;

      // Retracting

      countdown.Reset(rectractingTime);
      supportRegularSpikedStar.SetTargetPointDistance(supportRegularSpikedStar.PointDistanceRetracted);

      while (!countdown.ReachedZero)
        yield return null;

      if (particleSystemTrailColorChange != null)
        particleSystemTrailColorChange.startColor = normalParticleSystemColor;
    }
  }
}
