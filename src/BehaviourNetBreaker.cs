/*
 * Waits until some player net has more than two points, then charges at it in a straight line,
 * speeding up from startSpeed, until a move is blocked. A blocked move ends the charge, plays a
 * sound and runs the wall reactions. The direction field is the whole state: setting it switches
 * two groups of behaviours and resets the speed, and Update swaps a particle trail for the charge.
 * A small pool of trail renderers lets each finished charge leave its trail behind in the world
 * while the next trail waits, hidden, at the entity.
 */
using UnityEngine;

public class BehaviourNetBreaker : BehaviourBase
{
	[SerializeField]
	private float startSpeed = 1f;

	[SerializeField]
	private float acceleration = 1f;

	[SerializeField]
	private BehaviourBase[] enableBehavioursWhileBreaking;

	[SerializeField]
	private BehaviourBase[] disableBehavioursWhileBreaking;

	[SerializeField]
	private Reaction[] reactionsHitWall;

	[SerializeField]
	private TrailRenderer trailRenderer;

	[SerializeField]
	private int trailRendererCount = 3;

	[SerializeField]
	private ParticleSystem particleSystemTrailWhenNotBreaking;

	private bool particleSystemTrailWhenNotBreakingActive = true;

	/// <summary>
	/// A null direction means idle; a value means a charge is under way.
	/// </summary>
	private Vector2? _direction;

	private float speed;

	private TrailRenderer[] trailRenderers;

	private int currentTrailRendererIndex;

	private Countdown trailRendererCountdown;

	private bool BreakingActive => _direction.HasValue;

	private Vector2? Direction
	{
		get
		{
			return _direction;
		}
		set
		{
			// A zero vector counts as no direction, so a charge never starts without a heading.
			if (value.HasValue && value.Value.magnitude == 0f)
			{
				value = null;
			}
			// Only a real change toggles the behaviour groups and resets speed, so assigning the
			// same heading again does not restart the acceleration.
			if (_direction != value)
			{
				_direction = value;
				UpdateBehaviourState();
				speed = startSpeed;
			}
		}
	}

	private bool UseTrailRenderers => trailRendererCount > 0;

	private bool ParticleSystemTrailWhenNotBreakingActive
	{
		get
		{
			return particleSystemTrailWhenNotBreakingActive;
		}
		set
		{
			if (particleSystemTrailWhenNotBreakingActive != value)
			{
				particleSystemTrailWhenNotBreakingActive = value;
				if (particleSystemTrailWhenNotBreakingActive)
				{
					UnityHelper.PlayParticleSystem(particleSystemTrailWhenNotBreaking);
				}
				else
				{
					UnityHelper.StopParticleSystem(particleSystemTrailWhenNotBreaking);
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		currentTrailRendererIndex = 0;
		// The pool is built only when there is a positive count and an enabled trail renderer. The
		// original becomes slot 0, copies fill the other slots as children, and every slot starts
		// disabled.
		if (trailRendererCount > 0 && trailRenderer != null && trailRenderer.enabled)
		{
			trailRenderer.enabled = false;
			trailRenderers = new TrailRenderer[trailRendererCount];
			trailRenderers[0] = trailRenderer;
			for (int i = 1; i < trailRenderers.Length; i++)
			{
				trailRenderers[i] = UnityHelper.InstantiateGameObject(trailRenderer);
				trailRenderers[i].transform.parent = base.transform;
				trailRenderers[i].enabled = false;
			}
			trailRendererCountdown = new Countdown(trailRenderer.time);
			// The countdown runs for one trail lifetime but starts at zero, so the first charge
			// can show its trail at once.
			trailRendererCountdown.TimeLeft = 0f;
		}
		else
		{
			// Forcing the count to zero makes UseTrailRenderers false, so the pool arrays and
			// countdown are never touched.
			trailRendererCount = 0;
			if (trailRenderer != null)
			{
				trailRenderer.enabled = false;
			}
		}
	}

	private void OnEnable()
	{
		UpdateBehaviourState();
	}

	private void OnDisable()
	{
		// Clearing the direction also switches both behaviour groups back to their idle states.
		Direction = null;
	}

	private void FixedUpdate()
	{
		if (UseTrailRenderers && trailRendererCountdown.TimeLeft > 0f)
		{
			trailRendererCountdown.Update(DeltaTime);
		}
		if (Direction.HasValue)
		{
			// The current trail is switched on only after the countdown since the last wall hit
			// has run out.
			if (UseTrailRenderers && !trailRenderers[currentTrailRendererIndex].enabled && trailRendererCountdown.ReachedZero)
			{
				trailRenderers[currentTrailRendererIndex].enabled = true;
			}
			speed += acceleration * Time.deltaTime;
			// A false result from Move is taken as hitting a wall and ends the charge.
			if (!ingameEntity.Move(Direction.Value * speed * Time.deltaTime))
			{
				Direction = null;
				if (SoundsEnabled)
				{
					sfxManager.PlayEnemyNetbreakerCollisionWithWall(base.transform.position.x);
				}
				if (UseTrailRenderers)
				{
					// Detaching leaves the used trail in the world. The index then wraps around
					// the pool, so with 3 trails slot 2 is followed by slot 0.
					trailRenderers[currentTrailRendererIndex].transform.parent = null;
					currentTrailRendererIndex = (currentTrailRendererIndex + 1) % trailRenderers.Length;
				}
				foreach (Reaction reaction in reactionsHitWall)
				{
					reaction.Execute();
				}
				if (UseTrailRenderers)
				{
					// After the reactions, the next pooled trail is reset to this entity's origin,
					// hidden for one trail lifetime while the detached one fades.
					TrailRenderer nextTrailRenderer = trailRenderers[currentTrailRendererIndex];
					nextTrailRenderer.enabled = false;
					nextTrailRenderer.transform.parent = base.transform;
					nextTrailRenderer.transform.localPosition = Vector3.zero;
					trailRendererCountdown.Reset();
				}
			}
		}
	}

	private void Update()
	{
		if (particleSystemTrailWhenNotBreaking != null)
		{
			// The particle trail plays only while no charge is active.
			ParticleSystemTrailWhenNotBreakingActive = !BreakingActive;
		}
		if (!BreakingActive)
		{
			foreach (PlayerNet playerNet in entityManager.PlayerNets)
			{
				if (playerNet != null && playerNet.PointCount > 2)
				{
					// The heading points from this entity to the net point that follows the net's
					// first point. The break makes the first qualifying net win.
					Direction = (playerNet.FirstPoint.PartOfNets[playerNet].NextNetPoint.WorldPosition - (Vector2)base.transform.position).normalized;
					if (SoundsEnabled)
					{
						sfxManager.PlayEnemyNetbreakerReaction(base.transform.position.x);
					}
					break;
				}
			}
		}
	}

	private void UpdateBehaviourState()
	{
		foreach (BehaviourBase behaviour in enableBehavioursWhileBreaking)
		{
			behaviour.enabled = BreakingActive;
		}
		foreach (BehaviourBase behaviour in disableBehavioursWhileBreaking)
		{
			behaviour.enabled = !BreakingActive;
		}
	}
}
