/*
 * Turns up to two touches into ship control: one finger steers as the pointer handled by the
 * mouse-control base, the other sets the target ship distance by dragging up or down. The touch
 * events record each finger's role in fingerIdToIndex, and FixedUpdate eases the ship distance
 * toward the value the distance finger set before passing it to the base ship positioning. Two
 * polygons mark the left and right side strips where a first touch starts a distance drag; they
 * are hidden while a distance finger is down. Start creates the strips and subscribes to the input
 * events, so touches are only handled after it has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerControlTouchMouse : PlayerControlMouse {
	private const int NeededFingers = 2;
	/// <summary>
	/// Role values stored in fingerIdToIndex: 0 steers like the mouse pointer, 1 drags the ship
	/// distance.
	/// </summary>
	private const int IndexMousePointer = 0, IndexDistance = 1;

	[SerializeField]
	private ShapePolygon shipDistanceChangeRegionPrefab;

	[SerializeField]
	private float touchDistanceFull = 10f;

	[SerializeField]
	private float shipDistanceChangeBorder = 2f;

	[SerializeField]
	private bool stopMovementWhenTouchEnded = true;
	[SerializeField]
	private bool stopDistanceChangeWhenTouchEnded = true;

	private Dictionary<int, int> fingerIdToIndex;
	/// <summary>
	/// Touch y that maps to a distance of zero, chosen when a distance finger lands so that its
	/// starting point maps to the current distance.
	/// </summary>
	private float touchPositionDistanceYZero;
	private float targetShipDistance;

	private ShapePolygon[] shipDistanceChangeRegions;	//0=left, 1=right

	private Rect innerSteerRect;

	/// <summary>
	/// Set at the end of Start so OnDestroy only unsubscribes handlers that were actually
	/// subscribed.
	/// </summary>
	private bool started;

	protected override void Awake() {
		base.Awake();

		this.fingerIdToIndex = new Dictionary<int, int>();

		this.screenManager.EventAspectRatioChanged += OnAspectRatioChanged;
	}

	private void OnDestroy() {
		if(this.started) {
			pointInputManager.EventTouchBegan -= OnTouchBegan;
			pointInputManager.EventTouchUpdate -= OnTouchUpdate;
			pointInputManager.EventTouchEnded -= OnTouchEnded;
		}
	
		this.screenManager.EventAspectRatioChanged -= OnAspectRatioChanged;

		if(shipDistanceChangeRegions != null) {
			foreach(ShapePolygon sp in shipDistanceChangeRegions) {
				GameObject.Destroy(sp.gameObject);
			}
		}
	}

	protected override void Start() {
		base.Start();

		this.shipDistanceChangeRegions = new ShapePolygon[NeededFingers];
		for(int c = 0; c < NeededFingers; c++) {
			this.shipDistanceChangeRegions[c] = UnityHelper.InstantiateGameObject<ShapePolygon>(this.shipDistanceChangeRegionPrefab, Vector3.forward * helperCameraOffset);
		}
		// The rect must be computed first, because the strip corners are built from it.
		this.UpdateInnerSteerRect();
		this.UpdateDistanceLinePosition();

		pointInputManager.EventTouchBegan += OnTouchBegan;
		pointInputManager.EventTouchUpdate += OnTouchUpdate;
		pointInputManager.EventTouchEnded += OnTouchEnded;

		this.started = true;
	}

	protected override void OnEnable() {
		base.OnEnable();

		this.targetShipDistance = player.TargetShipDistance;

		this.UpdateDistanceLineVisibility();
	}

	protected override void OnDisable() {
		base.OnDisable();

		if(shipDistanceChangeRegions != null) {
			foreach(ShapePolygon sp in shipDistanceChangeRegions) {
				sp.renderer.enabled = false;
			}
		}
	}

	protected override void FixedUpdate() {
		player.UpdateShipDistance();

		this.MoveTowardsTargetPosition();

		// Example: if the clamped player target is 3, the dragged target is 5 and change speed
		// times the step is 0.5, this step passes 3.5 as current and 3 as target; with no drag
		// both are equal.
		float target = this.ClampShipDistance(player.TargetShipDistance);

		float current = target;
		if(this.targetShipDistance != current) {
			current = Mathf.MoveTowards(current, this.targetShipDistance, Mathf.Abs(player.GetChangeSpeed(Mathf.Sign(this.targetShipDistance - current)) * Time.deltaTime));
		}

		base.UpdateShipPositions(current, target);
	}

	/// <summary>
	/// Left empty without calling the base, so the base per-frame handling does not run; input
	/// comes through the touch events and movement through FixedUpdate.
	/// </summary>
	protected override void Update() {

	}

	private void OnTouchBegan(int fingerId, Touch touch) {
		if(AllFingersDown) {
			return;
		}

		Vector2 position = mainCamera.ScreenToWorldPoint(touch.position);

		// A later finger takes whichever role is still free. A first finger outside the inner
		// steering rect, that is in a side strip, becomes the distance finger instead of the
		// pointer.
		int index = fingerIdToIndex.ContainsValue(IndexMousePointer) ? IndexDistance : IndexMousePointer;
		if(FingersDown == 0 && !innerSteerRect.Contains(position)) {
			index = IndexDistance;
		}

		this.fingerIdToIndex[fingerId] = index;

		this.UpdateDistanceLineVisibility();

		if(index == IndexMousePointer) {
			// Roles are recorded even while the component is disabled; only the pointer move waits
			// for enabled.
			if(enabled) {
				UpdateMousePositionIngame(position, false);
			}
		} else {
			float distance = player.TargetShipDistance;
			// Example: max distance 5, current target 2.5, touchDistanceFull 10 and a touch at y 3
			// give a zero point of 3 - 2.5 / 5 * 10 = -2.
			this.touchPositionDistanceYZero = position.y - distance / player.MaxShipDistance * this.touchDistanceFull;
		}
	}

	private void OnTouchUpdate(int fingerId, Touch touch) {
		if(!this.enabled) {
			return;
		}

		if(!this.fingerIdToIndex.ContainsKey(fingerId)) {
			return;
		}

		Vector2 position = mainCamera.ScreenToWorldPoint(touch.position);
		int index = fingerIdToIndex[fingerId];

		if(index == IndexMousePointer) {
			UpdateMousePositionIngame(position, false);
		} else {
			// Continuing the example, dragging to y 4 gives (4 - -2) / 10 * 5 = 3. FixedUpdate
			// clamps the player's target, not this value.
			this.targetShipDistance = (position.y - touchPositionDistanceYZero) / this.touchDistanceFull * player.MaxShipDistance;
		}
	}

	private void OnTouchEnded(int fingerId) {
		if(!fingerIdToIndex.ContainsKey(fingerId)) {
			return;
		}

		int index = this.fingerIdToIndex[fingerId];

		if(index == IndexMousePointer) {
			if(stopMovementWhenTouchEnded) {
				ResetMousePositionIngame();
			}
		} else {
			if(stopDistanceChangeWhenTouchEnded) {
				// Resetting to the player's own target makes FixedUpdate stop easing toward the
				// released finger's value.
				this.targetShipDistance = player.TargetShipDistance;
			}
		}

		this.fingerIdToIndex.Remove(fingerId);

		this.UpdateDistanceLineVisibility();
	}

	private void OnAspectRatioChanged() {
		this.UpdateInnerSteerRect();
		this.UpdateDistanceLinePosition();
	}

	private void UpdateInnerSteerRect() {
		this.innerSteerRect = screenManager.Rect;
		// Example: a screen rect from x -8 to 8 with a border of 2 leaves an inner steering rect
		// from -6 to 6.
		this.innerSteerRect.xMin += this.shipDistanceChangeBorder;
		this.innerSteerRect.xMax -= this.shipDistanceChangeBorder;
	}

	private void UpdateDistanceLineVisibility() {
		if(shipDistanceChangeRegions == null) {
			return;
		}

		// The strips are shown only while no finger holds the distance role.
		bool draw = fingerIdToIndex.ContainsValue(IndexDistance);

		foreach(ShapePolygon sp in shipDistanceChangeRegions) {
			sp.renderer.enabled = !draw;
		}
	}

	private void UpdateDistanceLinePosition() {
		if(shipDistanceChangeRegions == null) {
			return;
		}

		// The left strip runs from the inner rect's left edge outward by the border width over the
		// full height; the right strip mirrors it at the right edge.
		shipDistanceChangeRegions[0].Point[0] = new Vector3(this.innerSteerRect.xMin, this.innerSteerRect.yMin);
		shipDistanceChangeRegions[0].Point[1] = new Vector3(this.innerSteerRect.xMin, this.innerSteerRect.yMax);
		shipDistanceChangeRegions[0].Point[2] = new Vector3(this.innerSteerRect.xMin - this.shipDistanceChangeBorder, this.innerSteerRect.yMax);
		shipDistanceChangeRegions[0].Point[3] = new Vector3(this.innerSteerRect.xMin - this.shipDistanceChangeBorder, this.innerSteerRect.yMin);
		shipDistanceChangeRegions[0].Refresh();
		
		shipDistanceChangeRegions[1].Point[0] = new Vector3(this.innerSteerRect.xMax, this.innerSteerRect.yMin);
		shipDistanceChangeRegions[1].Point[1] = new Vector3(this.innerSteerRect.xMax, this.innerSteerRect.yMax);
		shipDistanceChangeRegions[1].Point[2] = new Vector3(this.innerSteerRect.xMax + this.shipDistanceChangeBorder, this.innerSteerRect.yMax);
		shipDistanceChangeRegions[1].Point[3] = new Vector3(this.innerSteerRect.xMax + this.shipDistanceChangeBorder, this.innerSteerRect.yMin);
		shipDistanceChangeRegions[1].Refresh();
	}

	public override bool CheckActivation() {
		// This control is chosen when the input manager reports touch use.
		return this.pointInputManager.UseTouch;
	}

	private bool AllFingersDown {
		get {
			return this.FingersDown == NeededFingers;
		}
	}

	private int FingersDown {
		get {
			return this.fingerIdToIndex.Count;
		}
	}
}
