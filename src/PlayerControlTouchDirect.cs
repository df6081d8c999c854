using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Two-finger touch where each finger owns one ship and the ships sit on the line between the
/// fingers.
/// </summary>
public class PlayerControlTouchDirect : PlayerControlBase {
	private const int NeededFingers = 2;

	[SerializeField] private float shipClosedDistance = 1;

	[SerializeField] private ShapePolygon helpingLinesPrefab;
	private ShapePolygon helpingLines;

	private PointInputManager pointInputManager;

	/// <summary>
	/// Where did finger was pressed.
	/// </summary>
	private Vector2[] touchPositions;
	/// <summary>
	/// Where do ship try to move/is moving.
	/// </summary>
	private Vector2[] targetPositions;
	private Dictionary<int, int> fingerIdToIndex;

	/// <summary>
	/// Used to prevent OnDestroy calling when component not started and link events not ready.
	/// </summary>
	private bool started;



	protected override void Awake() {
		base.Awake();
        pointInputManager = SingletonMonoBehaviour<PointInputManager>.Instance;
		fingerIdToIndex = new Dictionary<int, int>();
	}

	private void OnDestroy() {
		if (started) {
			pointInputManager.EventTouchBegan -= OnTouchBegan;
	        pointInputManager.EventTouchUpdate -= OnTouchUpdate;
	        pointInputManager.EventTouchEnded -= OnTouchEnded;
		}
	}

	private void Start() {
		helpingLines = UnityHelper.InstantiateGameObject<ShapePolygon>(helpingLinesPrefab, Vector3.forward * helperCameraOffset);
		helpingLines.Point = new Vector3[4];
		helpingLines.transform.parent = transform;

		targetPositions = new Vector2[player.PlayerShips.Length];
		touchPositions = new Vector2[player.PlayerShips.Length];
		for (int i = 0; i < touchPositions.Length; i++) {
			// Starting positions are the ships themselves, so the helper lines begin at sensible
			// points.
			touchPositions[i] = player.PlayerShips[i].transform.position;
		}

		// Set before subscribing, matching the unsubscribe guard in OnDestroy.
		started = true;

		pointInputManager.EventTouchBegan += OnTouchBegan;
        pointInputManager.EventTouchUpdate += OnTouchUpdate;
        pointInputManager.EventTouchEnded += OnTouchEnded;
	}

	protected void OnEnable() {
		if (helpingLines != null) {
			helpingLines.renderer.enabled = true;
		}
	}

	protected void OnDisable() {
		if (helpingLines != null) {
			helpingLines.renderer.enabled = false;
		}
	}
    
	private void FixedUpdate() {
		// force only 2 fingers, nothing will work otherwise
		if (!AllFingersDown) {
			return;
		}

		float originalShipDistance = player.TargetShipDistance;

		Vector2 touchDelta = touchPositions[1] - touchPositions[0];
		float touchDistance = touchDelta.magnitude;

		// Targets are recomputed only when the fingers are apart, as only then they give a direction.
		// Otherwise the previous targets stay.
		if (touchDistance > 0) {
			// центр/опора
			Vector2 touchCenter = (touchPositions[0] + touchPositions[1]) / 2;
			// единичный вектор, направленный от одного пальца к другому
			Vector2 directionNormal = touchDelta / touchDistance;
			// расстояние между кораблями равно расстоянию между пальцами
			float distance = ClampShipDistance(touchDistance - shipClosedDistance);
			// кораблы выходят от опоры, на отрезке равном половине дистанции
			float distanceHalf = distance / 2;
			
			targetPositions[0] = touchCenter - directionNormal * distanceHalf; // left finger (top-left is min)
			targetPositions[1] = touchCenter + directionNormal * distanceHalf; // right finger (bottom-right is max)
		}

		// move ships towards their targets
		// ETA при расстоянии в 100 при speedPerSec = 20 будет равно 5 секунд
		// Если увеличится дистанция между кораблями, они будут лететь к меньше дистанции со скоростью speedPerSec
		float shipMaxDistanceDelta = player.CurrentMaxSpeed * Time.deltaTime;

		for (int i = 0; i < player.PlayerShips.Length; i++) {
			Transform tr = player.PlayerShips[i].transform;
			Vector2 targetPosition = targetPositions[i];
			// The target keeps the player's z offset, as PlayerShip.MoveTo does.
			tr.position = Vector3.MoveTowards(tr.position, (Vector3)targetPosition + player.Offset, shipMaxDistanceDelta);
		}

		// This object stays at the ships' midpoint.
		transform.position = (player.PlayerShips[0].transform.position + player.PlayerShips[1].transform.position) / 2;

		player.SetTotalScoreWorldPosition(transform.position);

		// Read after the ships have moved, so DistanceChanged sees the distance before and after.
		float newShipDistance = player.TargetShipDistance;
		DistanceChanged(newShipDistance, originalShipDistance);
	}

	void LateUpdate() {
		helpingLines.Point[0] = player.PlayerShips[0].transform.position;
		helpingLines.Point[1] = touchPositions[0];
		helpingLines.Point[2] = touchPositions[1];
		helpingLines.Point[3] = player.PlayerShips[1].transform.position;
		helpingLines.Refresh();
	}

	private void OnTouchBegan(int fingerId, Touch touch) {
		// A third finger is ignored while two are assigned.
		if (AllFingersDown) {
			// Никакие иные пальцы не могут управлять кораблями.
			return;
		}

		Vector2 touchPosition = mainCamera.ScreenToWorldPoint(touch.position);

		int fingerIndex;
		// If one finger is down, this is second
		if (FingersDown == 1) {
			// Ищет какой палец нажат, 0 или 1 и становится противоположной.
			fingerIndex = (fingerIdToIndex.ContainsValue(0) ? 1 : 0);
		} else {
			// Проверяет какой палец ближе всего к косику, слева или справа. Быстрый метод nearest.
            float distanceSqr0 = (touchPosition - (Vector2)player.PlayerShips[0].transform.position).sqrMagnitude;
            float distanceSqr1 = (touchPosition - (Vector2)player.PlayerShips[1].transform.position).sqrMagnitude;

			// The first finger claims the nearer ship, and a tie goes to ship 0.
			fingerIndex = (distanceSqr0 <= distanceSqr1 ? 0 : 1);
		}

		// Сохраняет в меню fingerId как касание.
		fingerIdToIndex[fingerId] = fingerIndex;
		touchPositions[fingerIndex] = touchPosition;
	}

	private void OnTouchUpdate(int fingerId, Touch touch) {
		// Fingers that were never assigned, such as a rejected third finger, are ignored.
		if (!fingerIdToIndex.ContainsKey(fingerId)) {
			return;
		}
		int fingerIndex = fingerIdToIndex[fingerId];

		touchPositions[fingerIndex] = mainCamera.ScreenToWorldPoint(touch.position);
	}

	private void OnTouchEnded(int fingerId) {
		// Lifting a finger stops FixedUpdate until two fingers are down again. The last touch
		// positions are kept.
		fingerIdToIndex.Remove(fingerId);
	}



	public override bool CheckActivation() {
		return pointInputManager.UseTouch;
	}

	private bool AllFingersDown {
		get { return FingersDown == NeededFingers; }
	}

	/// <summary>
	/// Сколько пальцев касалось экрана выше этого метода.
	/// </summary>
	private int FingersDown {
		get { return fingerIdToIndex.Count; }
	}
}
