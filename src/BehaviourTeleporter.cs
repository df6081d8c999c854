/*
 * Runs a looping coroutine once entities start moving. The entity stays visible for stayingTime,
 * then disables the listed behaviours, stops its trail, shrinks, turns ghostlike, stays hidden for
 * hiddenTime, jumps to a random spot in its usable area, grows back and plays the appear effect.
 * The first stay is shifted by an amount chosen from extraStartWaitingTime using TimeShiftOffset.
 * TeleportImmediately restarts the loop so that the next stay takes no time.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SupportShrinkingGrowing))]
public class BehaviourTeleporter : BehaviourBase
{
	[SerializeField]
	private BehaviourBase[] disableBehavioursWhileTeleporting;

	[SerializeField]
	private BetweenFloat extraStartWaitingTime = new BetweenFloat(-3f, 1f);

	[SerializeField]
	private ParticleSystem particleSystemVanish;

	[SerializeField]
	private ParticleSystem particleSystemAppear;

	[SerializeField]
	private ParticleSystem particleSystemTrail;

	[SerializeField]
	private float stayingTime = 4f;

	[SerializeField]
	private float hiddenTime = 1f;

	[SerializeField]
	private int sfxIndex = -1;

	private SupportShrinkingGrowing supportShrinkingGrowing;

	private float beginningWaitingTimeModifier;

	private bool started;

	protected override void Awake()
	{
		base.Awake();
		supportShrinkingGrowing = GetComponent<SupportShrinkingGrowing>();
	}

	private void Start()
	{
		// For example, an amount of -3 shortens the first stay from 4 to 1 second.
		beginningWaitingTimeModifier = extraStartWaitingTime.Lerp(TimeShiftOffset);
		StartCoroutine(StateMachineUpdate());
		started = true;
	}

	private void OnEnable()
	{
		// Restarting after a disable reruns Start because OnDisable stopped the coroutine; a stop
		// while shrunk and ghostlike is undone first.
		if (started)
		{
			supportShrinkingGrowing.SetFullSize();
			Start();
		}
	}

	protected virtual void OnDisable()
	{
		StopAllCoroutines();
	}

	public void TeleportImmediately()
	{
		StopAllCoroutines();
		// Adding -stayingTime to stayingTime makes the next stay zero, so the vanish phase starts
		// straight away.
		beginningWaitingTimeModifier = -stayingTime;
		StartCoroutine(StateMachineUpdate());
	}

	private IEnumerator StateMachineUpdate()
	{
		while (!entityManager.EntitiesMoving)
		{
			yield return null;
		}
		Countdown countdown = new Countdown(0f);
		while (true)
		{
			// Despite the field's name, these behaviours are turned on for the visible phase and
			// off for the teleport.
			foreach (BehaviourBase behaviour in disableBehavioursWhileTeleporting)
			{
				behaviour.enabled = true;
			}
			UnityHelper.PlayParticleSystem(particleSystemTrail);
			countdown.Reset(stayingTime + beginningWaitingTimeModifier);
			// The modifier affects only the first stay after a start.
			beginningWaitingTimeModifier = 0f;
			while (!countdown.Update())
			{
				yield return null;
			}
			foreach (BehaviourBase behaviour in disableBehavioursWhileTeleporting)
			{
				behaviour.enabled = false;
			}
			UnityHelper.StopParticleSystem(particleSystemTrail);
			if (SoundsEnabled)
			{
				sfxManager.PlayEnemyTeleporterVanish(sfxIndex, base.transform.position.x);
			}
			supportShrinkingGrowing.Shrink();
			// Ghostlike is set only after the shrink has finished and is cleared only after the
			// move.
			while (supportShrinkingGrowing.SizeChanging)
			{
				yield return null;
			}
			ingameEntity.Ghostlike = true;
			UnityHelper.PlayParticleSystem(particleSystemVanish);
			countdown.Reset(hiddenTime);
			while (!countdown.Update())
			{
				yield return null;
			}
			MoveToNewPosition();
			ingameEntity.Ghostlike = false;
			if (SoundsEnabled)
			{
				sfxManager.PlayEnemyTeleporterAppear(sfxIndex, base.transform.position.x);
			}
			supportShrinkingGrowing.Grow();
			while (supportShrinkingGrowing.SizeChanging)
			{
				yield return null;
			}
			UnityHelper.PlayParticleSystem(particleSystemAppear);
		}
	}

	private void MoveToNewPosition()
	{
		// The position is picked from the whole usable area with a margin of 0.
		Vector2 position = GeneralHelper.RandomPosition(ingameEntity.UseableArea, 0f);
		ingameEntity.TeleportTo(position);
	}
}
