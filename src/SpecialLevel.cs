/*
 * Runs a guided tutorial level. On enable it spawns enemies at a fixed spot, places the player and
 * shows the controls hints and a direction arrow. Update then moves through the Phase values from
 * GoLeft to Done, checking player position, net length and net contact each frame and stepping the
 * phase forward or back. Every change goes through CurrentPhase into SetPhase, which switches the
 * hints and the arrow's target. When no catchable entities remain, the component switches level
 * and disables itself, and OnDisable restores the player's net setting and the upper-left display.
 */
using UnityEngine;

public abstract class SpecialLevel : MonoBehaviour
{
	public enum SpecialLevelType
	{
		Tutorial
	}

	public abstract SpecialLevelType Type { get; }
}

public class SpecialLevelTutorial : SpecialLevel
{
	private enum Phase
	{
		GoLeft,
		OpenNet,
		GoRight,
		CloseNet,
		Done
	}

	#region Editor data

	[SerializeField] private EnemyCreator enemyPrefab;
	[SerializeField] private float maxDistanceFromTargetLeftInPhaseOpenNet = 10.0f;
	[SerializeField] private float moveMouseHereTextVanishTime = 0.5f;

	[SerializeField] private bool setZeroPoints;
	[SerializeField] private Vector2 playerStartPosition;
	[SerializeField] private Vector2 enemyStartPosition;

	[SerializeField] private float minDistanceFromTarget;
	[SerializeField] private float minNetDistance;
	[SerializeField] private TextMesh moveMouseHereText;
	[SerializeField] private Transform targetLeft;
	[SerializeField] private Transform targetRight;
	[SerializeField] private IntroductionControls controlsLeft;
	[SerializeField] private IntroductionControls controlsRight;
	[SerializeField] private GuiTargetZone targetZoneLeft;
	[SerializeField] private GuiTargetZone targetZoneRight;
	[SerializeField] private GuiArrow arrow;
	[SerializeField] private float arrowDistance = 2.0f;
	[SerializeField] private float arrowLength = 2.0f;
	[SerializeField] private float arrowMinDistanceFromTarget = 2.0f;
	[SerializeField] private float arrowDistanceTransparencyZero = 2.0f;
	[SerializeField] private float arrowDistanceTransparencyFull = 10.0f;

	#endregion

	private LevelManager levelManager;
	private EntityManager entityManager;
	private EnemyManager enemyManager;
	private GuiManager guiManager;
	private bool allowEndpointIntersectionClosingDefault;
	private Player player;
	private Phase _currentPhase;
	private Transform target;

	public override SpecialLevelType Type
	{
		get { return SpecialLevelType.Tutorial; }
	}

	private void Awake()
	{
		levelManager = SingletonMonoBehaviour<LevelManager>.Instance;
		entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
		guiManager = SingletonMonoBehaviour<GuiManager>.Instance;
		arrow.gameObject.SetActive(false);
		controlsLeft.gameObject.SetActive(false);
		controlsRight.gameObject.SetActive(false);
		moveMouseHereText.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		System.Collections.Generic.List<GameObject> enemies = enemyManager.SpawnEnemyNormally(enemyPrefab, 0.0f, Enemy.EnemyMode.Normal, null);
		foreach (GameObject enemy in enemies)
		{
			if (setZeroPoints) { enemy.GetComponent<Enemy>().SetZeroPoints(); }
			enemy.transform.position = enemyStartPosition;
		}

		player = entityManager.Players[0];
		// The net's own setting is saved here and put back in OnDisable. This lets the tutorial
		// turn off endpoint-intersection closing without changing it for later levels.
		allowEndpointIntersectionClosingDefault = player.Net.AllowEndpointIntersectionClosing;
		player.Net.AllowEndpointIntersectionClosing = false;
		player.Teleport(playerStartPosition);

		guiManager.ShowUpperLeftDisplay = false;

		arrow.gameObject.SetActive(true);
		controlsLeft.gameObject.SetActive(true);
		controlsRight.gameObject.SetActive(true);

		// SetPhase is called directly because _currentPhase may already equal GoLeft, in which
		// case the CurrentPhase setter would return without refreshing the hints and arrow.
		_currentPhase = Phase.GoLeft;
		SetPhase(_currentPhase);

		StopAllCoroutines();
		StartCoroutine(FadeMoveMouseHereTo(0.0f, 1.0f));
	}

	private void OnDisable()
	{
		foreach (PlayerNet playerNet in entityManager.PlayerNets)
		{
			playerNet.CaughtEntitiesByClosingNet = false;
		}
		player.Net.AllowEndpointIntersectionClosing = allowEndpointIntersectionClosingDefault;
		guiManager.ShowUpperLeftDisplay = true;

		arrow.Hide();
		controlsLeft.Hide();
		controlsRight.Hide();
		targetZoneLeft.Hide();
		targetZoneRight.Hide();
		StopAllCoroutines();
		moveMouseHereText.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Catching every catchable entity ends the tutorial in any phase. Setting enabled to false
		// runs OnDisable, which restores the player's net and the GUI.
		if (entityManager.CatchableEntitiesCount == 0)
		{
			CurrentPhase = Phase.Done;
			levelManager.TransferScoreAndSwitchLevel(true);
			enabled = false;
			return;
		}

		// Reaching the target advances one phase: GoLeft to OpenNet, and GoRight to CloseNet.
		// OpenNet and CloseNet have no target, so only the checks below move them.
		if (target != null)
		{
			RefreshArrow();
			if (Vector2.Distance(player.transform.position, target.position) <= minDistanceFromTarget)
			{
				CurrentPhase = CurrentPhase + 1;
			}
		}

		// Once past OpenNet, a net shorter than minNetDistance that touches nothing sends the
		// tutorial back to GoLeft. The checks run in order and each change calls SetPhase, so one
		// frame can pass through several phases.
		if (CurrentPhase > Phase.OpenNet && player.TargetShipDistance < minNetDistance && !player.Net.TouchesSomething)
		{
			CurrentPhase = Phase.GoLeft;
		}

		if (CurrentPhase == Phase.OpenNet)
		{
			// A long enough or touching net moves on to GoRight. Otherwise, straying more than
			// maxDistanceFromTargetLeftInPhaseOpenNet from the left target drops back to GoLeft.
			if (player.TargetShipDistance >= minNetDistance || player.Net.TouchesSomething)
			{
				CurrentPhase = CurrentPhase + 1;
			}
			else if (Vector2.Distance(player.transform.position, targetLeft.position) > maxDistanceFromTargetLeftInPhaseOpenNet)
			{
				CurrentPhase = CurrentPhase - 1;
			}
		}

		// If the net touches something before GoRight, the tutorial jumps straight to GoRight,
		// however far the player is from the target.
		if (CurrentPhase < Phase.GoRight && player.Net.TouchesSomething)
		{
			CurrentPhase = Phase.GoRight;
		}
	}

	private Phase CurrentPhase
	{
		get { return _currentPhase; }
		set
		{
			if (_currentPhase == value) { return; }
			_currentPhase = value;
			SetPhase(_currentPhase);
		}
	}

	private void SetPhase(Phase phase)
	{
		switch (phase)
		{
			case Phase.GoLeft:
				controlsLeft.Hide();
				controlsRight.Hide();
				target = targetLeft;
				targetZoneLeft.Show();
				targetZoneRight.Hide();
				break;
			case Phase.OpenNet:
				controlsLeft.Show();
				controlsRight.Hide();
				target = null;
				targetZoneLeft.Hide();
				targetZoneRight.Hide();
				break;
			case Phase.GoRight:
				controlsLeft.Hide();
				controlsRight.Hide();

				// The side to steer to depends on where the net trails. If the first net point
				// after the ship lies at or left of the enemy start x, the arrow points to
				// targetRight; otherwise it points to targetLeft. For example, with the enemy at x
				// = 0 and that point at x = -3, the player is sent right.
				IngameEntityPoint firstNetPointBehindShip = player.Net.FirstPoint.PartOfNets[player.Net].NextNetPoint;
				Vector2 firstNetPointBehindWorldPosition = firstNetPointBehindShip.WorldPosition;
				if (firstNetPointBehindWorldPosition.x <= enemyStartPosition.x)
				{
					target = targetRight;
					targetZoneLeft.Hide();
					targetZoneRight.Show();
				}
				else
				{
					target = targetLeft;
					targetZoneLeft.Show();
					targetZoneRight.Hide();
				}
				break;
			case Phase.CloseNet:
				controlsLeft.Hide();
				controlsRight.Show();
				target = null;
				targetZoneLeft.Hide();
				targetZoneRight.Hide();
				break;
			case Phase.Done:
				controlsLeft.Hide();
				controlsRight.Hide();
				target = null;
				targetZoneLeft.Hide();
				targetZoneRight.Hide();
				break;
			default:
				throw new System.NotImplementedException(phase.ToString());
		}

		if (target == null)
		{
			arrow.Hide();
		}
		else
		{
			arrow.Show();
			RefreshArrow();
		}

		// Leaving GoLeft fades the hint text out. The check skips this once the text object has
		// been deactivated.
		if (CurrentPhase > Phase.GoLeft && moveMouseHereText.gameObject.activeSelf)
		{
			StopAllCoroutines();
			StartCoroutine(FadeMoveMouseHereTo(1.0f, 0.0f));
		}
	}

	private void RefreshArrow()
	{
		Vector3 direction = target.position - player.transform.position;
		float distanceToNavigationTarget = direction.magnitude;
		Vector3 normalizedDirection = direction / distanceToNavigationTarget;

		float distanceCorrection = 0.0f;
		// The arrow normally starts arrowDistance ahead of the player. When the target is nearer
		// than arrowDistance + arrowLength + arrowMinDistanceFromTarget, the arrow is pulled back
		// by the shortfall, so its tip stays arrowMinDistanceFromTarget short of the target. With
		// the defaults 2, 2, 2 and a target 4 away, the correction is 2 and the arrow runs from
		// the player to 2 units ahead.
		float restDistanceFromNavigationTarget = arrowDistance + arrowLength + arrowMinDistanceFromTarget;
		if (distanceToNavigationTarget < restDistanceFromNavigationTarget)
		{
			distanceCorrection = restDistanceFromNavigationTarget - distanceToNavigationTarget;
		}

		Vector3 arrowStart = player.transform.position + normalizedDirection * (arrowDistance - distanceCorrection);
		Vector3 arrowEnd = arrowStart + normalizedDirection * arrowLength;
		arrow.Refresh(arrowStart, arrowEnd);
		// InverseLerp gives 0 at arrowDistanceTransparencyZero or closer and 1 at
		// arrowDistanceTransparencyFull or farther; with the defaults, a target 6 away gives 0.5.
		arrow.SetTransparency(Mathf.InverseLerp(arrowDistanceTransparencyZero, arrowDistanceTransparencyFull, distanceToNavigationTarget));
	}

	private System.Collections.IEnumerator FadeMoveMouseHereTo(float fromAlpha, float toAlpha)
	{
		Color colorFrom = UnityHelper.ChangeAlpha(moveMouseHereText.color, fromAlpha);
		Color colorTo = UnityHelper.ChangeAlpha(moveMouseHereText.color, toAlpha);
		Countdown countdown = new Countdown(moveMouseHereTextVanishTime);
		// The text is activated first so that a fade-in is visible, and it ends inactive after
		// fading to 0. The fade advances by entityManager.EntityDeltaTime.
		moveMouseHereText.gameObject.SetActive(true);
		while (!countdown.Update(entityManager.EntityDeltaTime))
		{
			moveMouseHereText.renderer.material.color = Color.Lerp(colorFrom, colorTo, countdown.Percent);
			yield return null;
		}
		moveMouseHereText.gameObject.SetActive(toAlpha != 0.0f);
	}
}
