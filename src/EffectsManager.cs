/*
 * Turns gameplay events into screen shake. In Awake it subscribes to the level manager's catch
 * event and to the damage and death events of each Player present then. Each handler works out a
 * duration and power and passes them to SetScreenShake, which scales them by the user's setting.
 * LateUpdate advances the shake every frame and writes its offset and rotation onto the main
 * camera.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EffectsManager : SingletonMonoBehaviour<EffectsManager>
{
	[SerializeField]
	private ScreenShake screenShake;

	[SerializeField]
	private float screenShakeCaughtEnemiesDuration = 3f;

	[SerializeField]
	private float screenShakeCaughtEnemiesPower;

	[SerializeField]
	private float screenShakeCaughtEnemiesExtraPowerPerEnemy;

	[SerializeField]
	private float screenShakePlayerDamageDuration = 0.5f;

	[SerializeField]
	private float screenShakePlayerDamageDurationPerDamage;

	[SerializeField]
	private float screenShakePlayerDamageDurationMax = 1f;

	[SerializeField]
	private float screenShakePlayerDamagePower = 0.5f;

	[SerializeField]
	private float screenShakePlayerDamagePowerPerDamage;

	[SerializeField]
	private float screenShakePlayerDamagePowerMax = float.PositiveInfinity;

	[SerializeField]
	private float screenShakePlayerDiedDuration;

	[SerializeField]
	private float screenShakePlayerDiedPower;

	[SerializeField]
	private bool debugOutput = true;

	private Settings settings;

	private LevelManager levelManager;

	private Transform mainCameraTransform;

	private void Awake()
	{
		levelManager = SingletonMonoBehaviour<LevelManager>.Instance;
		settings = PersistentSingletonMonoBehaviour<Settings>.Instance;
		levelManager.EventPlayerCaughtEnemies += OnPlayerCaughtEnemies;
		// Only players that exist at this moment get subscribed.
		foreach (Player player in UnityHelper.FindObjectsOfType<Player>())
		{
			player.EventTakesDamage += OnPlayerTakesDamage;
			player.EventDied += OnPlayerDied;
		}
		mainCameraTransform = Camera.main.transform;
	}

	private void LateUpdate()
	{
		screenShake.Update();
		float z = mainCameraTransform.position.z;
		// The camera's x and y are replaced by the shake offset rather than added to it, so the
		// camera rests at the origin; only z is kept.
		mainCameraTransform.position = new Vector3(screenShake.CurrentOffset.x, screenShake.CurrentOffset.y, z);
		mainCameraTransform.rotation = screenShake.CurrentRotation;
	}

	private void OnPlayerCaughtEnemies(Player player, int scoringUniqueEntitiesCount, int comboBefore, List<ICatchableEntity> caughtEntities)
	{
		// The first scoring entity gives the base power and each further one adds more. Three
		// entities give base + 2 × extra per enemy.
		int extraEnemies = Mathf.Max(0, scoringUniqueEntitiesCount - 1);
		SetScreenShake(screenShakeCaughtEnemiesDuration, screenShakeCaughtEnemiesPower + extraEnemies * screenShakeCaughtEnemiesExtraPowerPerEnemy);
	}

	private void OnPlayerTakesDamage(Player player, float damage)
	{
		// Damage is divided by the player's DamageMultiplier before scaling. With 0.5 base, 0.02
		// per damage, damage 10 and multiplier 2, the duration is 0.6, then capped at the maximum.
		float duration = screenShakePlayerDamageDuration + damage * screenShakePlayerDamageDurationPerDamage / player.DamageMultiplier;
		float power = screenShakePlayerDamagePower + damage * screenShakePlayerDamagePowerPerDamage / player.DamageMultiplier;
		SetScreenShake(Mathf.Min(duration, screenShakePlayerDamageDurationMax), Mathf.Min(power, screenShakePlayerDamagePowerMax));
	}

	private void OnPlayerDied(Player player)
	{
		SetScreenShake(screenShakePlayerDiedDuration, screenShakePlayerDiedPower);
	}

	public void SetScreenShake(float duration, float power)
	{
		// Zero or negative values do nothing. With the field defaults of zero, the death shake
		// stays off unless it is set.
		if (duration <= 0f || power <= 0f)
		{
			return;
		}
		if (settings.ScreenShakeIntensity <= 0f)
		{
			return;
		}
		power *= settings.ScreenShakeIntensity;
		// A weaker request is ignored while a stronger shake runs; a stronger one replaces the
		// power and restarts the duration.
		if (power > screenShake.CurrentPower)
		{
			screenShake.Power = power;
			screenShake.StartShake(duration);
		}
	}
}
