/*
 * Extends the star's spikes while any player ship is near and retracts them when none is, without
 * a timed cycle. Update checks the ships each frame. The PlayerInsideTrigger setter reacts only to
 * changes, restarting the Countdown and setting the target distance. FixedUpdate then feeds the
 * countdown's progress to SupportRegularSpikedStar and fades in the trigger circle.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(SupportRegularSpikedStar))]
public class SpecializedSpikeyStarDefensive : BehaviourBase
{
  [SerializeField] private ShapeCircle triggerCircle;
  [SerializeField] private float shipRadiusMultiplicator;
  [SerializeField] private ParticleSystem particleSystemTrailColorChange;

  [SerializeField] private float triggerRadius = 7;
  [SerializeField] private float extendingTime = .1f;
  [SerializeField] private float rectractingTime = .5f;
  [SerializeField] private float circleAppearingTime = .5f;

  private SupportRegularSpikedStar supportRegularSpikedStar;
  private Countdown countdown;

  private bool playerInsideTrigger;

  private Color normalParticleSystemColor;
  private Color stabParticleSystemColor;

  private Countdown circleAppearingCountdown;


  protected override void Awake()
  {
    base.Awake();

    supportRegularSpikedStar = GetComponent<SupportRegularSpikedStar>();

    // The visible circle is sized to the same radius that Update tests against.
    triggerCircle.Scale = triggerRadius;
    triggerCircle.Refresh();

    countdown = new Countdown(0);

    // If circleAppearingTime is zero or below, no fade countdown is created and the circle's
    // colors are left as they are.
    if (circleAppearingTime > 0)
    {
      circleAppearingCountdown = new Countdown(circleAppearingTime);
      triggerCircle.RefreshColors(0);
    }


    if (particleSystemTrailColorChange != null)
    {
      VisualSettings visualSettings = SingletonMonoBehaviour<VisualSettings>.Instance;
      normalParticleSystemColor = particleSystemTrailColorChange.startColor;
      stabParticleSystemColor = visualSettings.DangerColor;
      stabParticleSystemColor.a = normalParticleSystemColor.a;
    }
  }

  private void FixedUpdate()
  {
    if (circleAppearingCountdown != null)
    {

      if (circleAppearingCountdown.Update(DeltaTime))
      {
        triggerCircle.RefreshColors(1);
        // Dropping the countdown ends the fade permanently, so later steps skip it.
        circleAppearingCountdown = null;
      }
      else
      {
        triggerCircle.RefreshColors(circleAppearingCountdown.Percent);
      }
    }


    if (countdown.TimeLeft > 0)
    {
      countdown.Update(DeltaTime);

      // update current distance
      supportRegularSpikedStar.SetCurrentDistancePercent(countdown.Percent);
    }
  }

  private void Update()
  {
    // A ship counts as inside when its centre is closer than triggerRadius plus its scaled radius.
    // For example, 7 + 1 × 0.5 gives 7.5.
    PlayerInsideTrigger =
      entityManager.PlayerShips.Any(
        ship => Vector2.Distance(ship.transform.position, transform.position) < triggerRadius + ship.Radius * shipRadiusMultiplicator);
  }

  protected bool PlayerInsideTrigger
  {
    get { return playerInsideTrigger; }
    set
    {
      // Update assigns this every frame, so without this check the countdown would be reset every
      // frame.
      if (playerInsideTrigger == value)
        return;

      playerInsideTrigger = value;

      if (particleSystemTrailColorChange != null)
        particleSystemTrailColorChange.startColor = playerInsideTrigger ? stabParticleSystemColor : normalParticleSystemColor;

      if (playerInsideTrigger)
      {
        countdown.Reset(extendingTime);
        supportRegularSpikedStar.SetTargetPointDistance(supportRegularSpikedStar.PointDistanceExtended);
        if (SoundsEnabled)
          sfxManager.PlayEnemySpikeyStarStab(transform.position.x);

      }
      else
      {
        countdown.Reset(rectractingTime);
        supportRegularSpikedStar.SetTargetPointDistance(supportRegularSpikedStar.PointDistanceRetracted);
      }
    }
  }

}
