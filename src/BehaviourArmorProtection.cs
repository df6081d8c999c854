/*
 * Shapes the attached regular polygon into a four-point band of damaging points and keeps it on
 * the position of the creator passed to Initialize. RefreshForm rebuilds the point sequence from
 * the serialized distances and angle, then redraws the shape. LateUpdate follows the parent each
 * frame, and starts vanishing once the parent is null, which includes when Initialize never ran.
 * While vanishing, Update fades the colours and removes the part when the countdown ends.
 */
using UnityEngine;

public class BehaviourArmorProtection : CreatedPart {
	protected override void Awake() {
		base.Awake();
		this.shape = this.GetComponent<ShapeRegularPolygon>();
	}

	public void RefreshForm() {
		// Outside play mode the shape reference is fetched here, not taken from Awake.
		if (!Application.isPlaying) {
			this.shape = this.GetComponent<ShapeRegularPolygon>();
		}

		// A sequence of any other length is replaced by four new points; an existing four-point
		// sequence is kept and overwritten below.
		if (this.shape.Sequence.Length != 4) {
			this.shape.Sequence = new ShapeRegularPolygon.PointData[4];
			for (int i = 0; i < this.shape.Sequence.Length; ++i) {
				this.shape.Sequence[i] = new ShapeRegularPolygon.PointData();
			}
		}

		for (int i = 0; i < 4; ++i) {
			this.shape.Sequence[i].distance = this.shapeInnerDistance;
			this.shape.Sequence[i].anglePercentDivider = 1.0f;
			this.shape.Sequence[i].controlPointDistance = 0.0f;
			this.shape.Sequence[i].controlPointAngle = 0.0f;
			this.shape.Sequence[i].widthScale = 1.0f;
			this.shape.Sequence[i].pointType = PointType.Damaging;
		}
		// Points 0 and 1 sit on the outer edge and 2 and 3 on the inner edge; with the defaults
		// that is 4.45 + 0.65 = 5.1 against 4.45.
		this.shape.Sequence[0].distance = (this.shapeInnerDistance + this.shapeThickness);
		this.shape.Sequence[1].distance = (this.shapeInnerDistance + this.shapeThickness);
		this.shape.Sequence[0].controlPointDistance = 1.0f;
		this.shape.Sequence[1].controlPointDistance = 1.0f;
		this.shape.Sequence[1].anglePercentFactor = this.shapeAngle;
		this.shape.Sequence[2].anglePercentFactor = this.shapeAngle;
		this.shape.Refresh();
	}

	public override void Initialize(Creator creator, int partIndex) {
		base.Initialize(creator, partIndex);
		this.parent = creator.transform;
	}

	void Update() {
		if (this.vanishingCountdown != null) {
			if (this.vanishingCountdown.Update(this.DeltaTime)) {
				this.Remove();
			} else {
				this.shape.RefreshColors(1.0f - this.vanishingCountdown.Percent);
			}
		}
	}

	void LateUpdate() {
		// A destroyed creator's transform compares equal to null in Unity, so the part starts
		// vanishing once its creator is gone.
		if (this.parent == null) {
			this.Vanish();
		} else {
			this.transform.position = this.parent.position;
		}
	}

	private void Vanish() {
		// LateUpdate keeps calling this while the parent is null, so this return makes sure the
		// countdown starts only once.
		if (this.vanishingCountdown != null) {
			return;
		}

		this.shape.IgnoreShape = true;
		this.vanishingCountdown = new Countdown(this.vanishingTime);
		foreach (BehaviourBase behaviour in this.deactivateOnVanishing) {
			behaviour.enabled = false;
		}
	}

	[SerializeField]
	private float shapeInnerDistance = 4.45f;
	[SerializeField]
	private float shapeThickness = 0.65f;
	[SerializeField]
	private float shapeAngle = 0.07f;
	[SerializeField]
	private float vanishingTime = 1.0f;
	[SerializeField]
	private BehaviourBase[] deactivateOnVanishing;
	private ShapeRegularPolygon shape;
	private Transform parent;
	private Countdown vanishingCountdown;
}
