/*
 * Draws the background as a grid of flat-colored 3D boxes covering the screen, all stored in one
 * mesh that is built through a CachedMeshCreator and written to the MeshFilter. RefreshInternal
 * builds the grid and a color gradient, and in play mode it can start every box flat and grow it
 * to a random height. After each finished level and a delay, the coroutine gives all boxes new
 * heights and colors: a box first sinks to zeroHeight and then rises to its target, starting later
 * the farther it is from the center. Update steps the boxes only while the interpolating flag is
 * set, and rebuilds the mesh while any box is moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundBoxGrid : Background {
	[SerializeField]
	private float boxSize = 1f;
	[SerializeField]
	private BetweenFloat boxHeight = new BetweenFloat(1, 2);
	[SerializeField]
	private float minColorChange = 0.2f;
	[SerializeField]
	private float boxColorEndBlackness = 0.5f;

	[SerializeField]
	private bool useHeightChangeOnStart = true;
	[SerializeField]
	private bool useHeightChangeOnLevelChange = true;
	[SerializeField]
	private float heightChangeOnLevelChangeDelay = 1f;
	[SerializeField]
	private float heightChangeZeroTime = 1f;
	[SerializeField]
	private EaseType heightChangeZeroEase;
	[SerializeField]
	private float heightChangeTime = 1f;
	[SerializeField]
	private EaseType heightChangeEase;
	[SerializeField]
	private float delayPerDistanceFromCenter;
	[SerializeField]
	private float zeroHeight;
	[SerializeField]
	private float zeroSizePercent = 1f;
	[SerializeField]
	private bool useZeroColor;
	[SerializeField]
	private Color zeroColor = Color.white;

	private CachedMeshCreator cachedMeshCreator;
	private Gradient boxColor;
	/// <summary>
	/// Last gradient position picked by ChooseNewColors; the start value of -1 means the first pick
	/// is always accepted when minColorChange is at most 1.
	/// </summary>
	private float boxColorIndex = -1f;

	private List<Box> boxes;

	private LevelManager levelManager;
	/// <summary>
	/// Raised when an animation starts and recomputed each frame from the boxes, so Update skips
	/// all box and mesh work while nothing moves.
	/// </summary>
	private bool interpolating;

	/// <summary>
	/// The manager is fetched here so that OnEnable, which Unity calls after Awake, can subscribe
	/// through it.
	/// </summary>
	protected override void Awake() {
		levelManager = LevelManager.Instance;

		base.Awake();
	}

	private void OnEnable() {
		levelManager.EventLevelFinished += OnNewLevel;
	}

	private void OnDisable() {
		levelManager.EventLevelFinished -= OnNewLevel;
	}

	protected override void Update() {
		base.Update();

		// The flag is cleared first and raised again only if some box reports that it is still
		// animating; the mesh is rebuilt only in those frames.
		if (!interpolating) return;

		interpolating = false;
		for (int i = 0, iMax = boxes.Count; i < iMax; i++) {
			if (boxes[i].Update()) interpolating = true;
		}

		if (interpolating) RefreshMesh();
	}

	/// <summary>
	/// Level and score are ignored; every finished level restarts the animation for all boxes when
	/// it is enabled.
	/// </summary>
	private void OnNewLevel(int levelIndex, int score) {
		if (!useHeightChangeOnLevelChange) return;

		StartCoroutine(InterpolateToNewSettingsCoroutine());
	}

	private IEnumerator InterpolateToNewSettingsCoroutine() {
		// A zero or negative delay skips the wait, so the change starts in the same frame.
		if (heightChangeOnLevelChangeDelay > 0) yield return new WaitForSeconds(heightChangeOnLevelChangeDelay);

		InterpolateToNewSettings();
	}

	/// <summary>
	/// Builds a fresh gradient, then gives each box a new random height and gradient color, with a
	/// delay taken from its distance to the center.
	/// </summary>
	private void InterpolateToNewSettings() {
		interpolating = true;

		ChooseNewColors();

		for (int i = 0, iMax = boxes.Count; i < iMax; i++) {
			Box box = boxes[i];
			box.InterpolateTo(boxHeight.Random, boxColor.Evaluate(Random.value), box.DistanceFromCenter * delayPerDistanceFromCenter);
		}
	}

	/// <summary>
	/// One grid cell: it holds its animated height, size and color and writes its five faces into
	/// the shared mesh creator.
	/// </summary>
	private class Box {
		public Color Color;

		private BackgroundBoxGrid parent;

		private float startHeight, endHeight;
		private Color startColor, endColor;

		/// <summary>
		/// Three phases run in order: the delay, the sink to zeroHeight and the move to the new
		/// target.
		/// </summary>
		private Countdown interpolationDelayCountdown, interpolationToZeroCountdown, interpolationCountdown;

		public Vector3 PositionBottomCenter { get; private set; }
		public float Size { get; set; }
		public float Height { get; set; }
		public float DistanceFromCenter { get; private set; }

		public Box(Vector2 bottomCenter, float size, float height, Color color, BackgroundBoxGrid parent) {
			PositionBottomCenter = bottomCenter;
			Size = size;
			Height = height;
			Color = color;
			this.parent = parent;

			// Distance of the cell center from the origin, used to scale the start delay.
			DistanceFromCenter = bottomCenter.magnitude;

			interpolationDelayCountdown = new Countdown(0);
			interpolationToZeroCountdown = new Countdown(0);
			interpolationCountdown = new Countdown(0);
		}

		public bool Update() {
			// A box does no work once both animated phases have run out; a remaining delay alone
			// does not keep it active.
			if (interpolationCountdown.TimeLeft <= 0 && interpolationToZeroCountdown.TimeLeft <= 0) return false;

			// While waiting, only the delay counts down, but the box still reports itself active
			// so the grid keeps updating.
			if (interpolationDelayCountdown.TimeLeft > 0) {
				interpolationDelayCountdown.Update();
				return true;
			}

			if (interpolationToZeroCountdown.TimeLeft > 0) {
				// When the countdown's Update returns true, the box snaps to the exact zero values
				// and those become the start of the next phase; otherwise it eases toward them.
				if (interpolationToZeroCountdown.Update()) {
					Height = parent.zeroHeight;
					startHeight = Height;

					if (parent.useZeroColor) {
						Color = parent.zeroColor;
						startColor = Color;
					}

					Size = parent.boxSize * parent.zeroSizePercent;
				} else {
					float percent = interpolationToZeroCountdown.PercentEased(parent.heightChangeZeroEase);
					Height = Mathf.Lerp(startHeight, parent.zeroHeight, percent);

					if (parent.useZeroColor) {
						Color = Color.Lerp(startColor, parent.zeroColor, percent);
					}

					// Size shrinks from boxSize toward boxSize * zeroSizePercent: with 1 and 0.5
					// it is 0.75 halfway through; at a percent of 1 the size is left alone.
					if (parent.zeroSizePercent != 1) {
						Size = Mathf.Lerp(parent.boxSize, parent.boxSize * parent.zeroSizePercent, percent);
					}
				}
			} else {
				// Second phase, growing from the zero state to the target; the start color is the
				// zero color only when useZeroColor is set, otherwise it is the color the box had
				// when InterpolateTo was called.
				interpolationCountdown.Update();
				float percent = interpolationCountdown.PercentEased(parent.heightChangeEase);
				Height = Mathf.Lerp(startHeight, endHeight, percent);
				Color = Color.Lerp(startColor, endColor, percent);

				if (parent.zeroSizePercent != 1) {
					Size = Mathf.Lerp(parent.boxSize * parent.zeroSizePercent, parent.boxSize, percent);
				}
			}

			return true;
		}

		/// <summary>
		/// Takes the current state as the start and resets all three countdowns, so a call during
		/// an animation restarts from wherever the box is.
		/// </summary>
		public void InterpolateTo(float targetHeight, Color targetColor, float delay) {
			startHeight = Height;
			endHeight = targetHeight;
			startColor = Color;
			endColor = targetColor;

			interpolationCountdown.Reset(parent.heightChangeTime);
			interpolationToZeroCountdown.Reset(parent.heightChangeZeroTime);
			interpolationDelayCountdown.Reset(delay);
		}

		public void AddOrUpdate(CachedMeshCreator cachedMeshCreator) {
			// Faces lie in the x-y plane with depth on z: the bottom sits at z = -zeroHeight and
			// the top at z = -Height. For example, zeroHeight 0 and Height 1.5 give z 0 and -1.5.
			Vector3 halfX = new Vector3(Size / 2, 0), halfY = new Vector3(0, Size / 2);
			Vector3 zeroOffset = new Vector3(0, 0, parent.zeroHeight), heightOffset = new Vector3(0, 0, -parent.zeroHeight + Height);

			// bottom
			Vector3 x = PositionBottomCenter - halfX + halfY - zeroOffset;
			Vector3 y = PositionBottomCenter + halfX + halfY - zeroOffset;
			Vector3 z = PositionBottomCenter + halfX - halfY - zeroOffset;
			Vector3 w = PositionBottomCenter - halfX - halfY - zeroOffset;

			// top
			Vector3 xUp = x - heightOffset;
			Vector3 yUp = y - heightOffset;
			Vector3 zUp = z - heightOffset;
			Vector3 wUp = w - heightOffset;

			// sides
			StoreQuad(cachedMeshCreator, x, y, yUp, xUp, Vector3.up);
			// Each side quad uses the outward normal of its edge; the final quad is the top face,
			// facing -z, and no bottom face is built.
			StoreQuad(cachedMeshCreator, y, z, zUp, yUp, Vector3.right);
			StoreQuad(cachedMeshCreator, z, w, wUp, zUp, Vector3.down);
			StoreQuad(cachedMeshCreator, w, x, xUp, wUp, Vector3.left);

			// front
			StoreQuad(cachedMeshCreator, xUp, yUp, zUp, wUp, Vector3.back);
		}

		/// <summary>
		/// Every corner gets the box's current Color, so the whole box is one flat color.
		/// </summary>
		private void StoreQuad(CachedMeshCreator cachedMeshCreator, Vector3 x, Vector3 y, Vector3 z, Vector3 w, Vector3 normal) {
			MeshVertex a = cachedMeshCreator.CreateOrUpdateVertex(x, normal, Color);
			MeshVertex b = cachedMeshCreator.CreateOrUpdateVertex(y, normal, Color);
			MeshVertex c = cachedMeshCreator.CreateOrUpdateVertex(z, normal, Color);
			MeshVertex d = cachedMeshCreator.CreateOrUpdateVertex(w, normal, Color);
			cachedMeshCreator.AddOrUpdateQuad(a, b, c, d, true);
		}
	}

	private void ChooseNewColors() {
		float currentPercent = boxColorIndex;

		int badChance = 100;
		// Redraws the gradient position until it differs from the previous one by at least
		// minColorChange, and stops after 100 tries so that a value above 1 still ends the loop.
		do {
			boxColorIndex = UnityEngine.Random.value;
			
			badChance--;
			if (badChance <= 0) break;
		} while (Mathf.Abs(currentPercent - boxColorIndex) < minColorChange);

		// The gradient runs from a generated color to the same color darkened by
		// boxColorEndBlackness, fully opaque at both ends.
		Color colorStart = colorGenerator.Randomize(useNextColor: false);
		Color colorEnd = Color.Lerp(colorStart, Color.black, boxColorEndBlackness);

		boxColor = new Gradient();
		boxColor.SetKeys(new GradientColorKey[] { new GradientColorKey(colorStart, 0), new GradientColorKey(colorEnd, 1) }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
	}

	/// <summary>
	/// Rebuilds the whole grid from the current screen size and resets the mesh creator, which
	/// drops the earlier boxes and any running animations.
	/// </summary>
	protected override void RefreshInternal() {
		ChooseNewColors();

		float width, height;
		support.GetScreenWorldSize(out width, out height);

		if (boxes == null) boxes = new List<Box>();
		else boxes.Clear();

		// The loops run to these counts inclusively, which adds one cell per axis: width 10 and
		// boxSize 1 give 11 columns with centers from -4.5 to 5.5.
		int boxCountX = Mathf.CeilToInt(width / boxSize), boxCountY = Mathf.CeilToInt(height / boxSize);
		float currentX = -(boxCountX / 2f * boxSize) + boxSize / 2, currentY = -(boxCountY / 2f * boxSize) + boxSize / 2;

		Vector3 position = new Vector3();
		for (int x = 0; x <= boxCountX; x++) {
			for (int y = 0; y <= boxCountY; y++) {
				position.x = currentX + x * boxSize;
				position.y = currentY + y * boxSize;

				float randomHeight = boxHeight.Random;
				Color color = boxColor.Evaluate(Random.value);

				// The position is reused across iterations; the constructor takes a Vector2 value,
				// so each box gets its own copy.
				var box = new Box(position, boxSize, randomHeight, color, this);
				boxes.Add(box);

				// In play mode with the start animation on, each box starts in the zero state and
				// grows to its random height; in the editor the boxes appear at full height at
				// once.
				if (useHeightChangeOnStart && Application.isPlaying) {
					box.Height = zeroHeight;

					if (useZeroColor) box.Color = zeroColor;

					box.InterpolateTo(randomHeight, color, box.DistanceFromCenter * delayPerDistanceFromCenter);

					interpolating = true;
				}
			}
		}

		if (cachedMeshCreator == null) {
			// Capacities are sized from the box count only on first creation; later refreshes
			// clear the existing creator instead.
			cachedMeshCreator = new CachedMeshCreator(boxes.Count * 10, boxes.Count * 40);
		} else {
			cachedMeshCreator.Clear(true);
		}

		RefreshMesh();
	}

	/// <summary>
	/// Writes every box into the creator and uploads the result into the filter's shared mesh,
	/// creating that mesh if it is missing, then clears the creator with false before the next
	/// rebuild.
	/// </summary>
	private void RefreshMesh() {
		foreach (Box box in boxes) {
			box.AddOrUpdate(cachedMeshCreator);
		}

		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter.sharedMesh == null) meshFilter.sharedMesh = new Mesh();
		meshFilter.sharedMesh = cachedMeshCreator.UpdateMesh(meshFilter.sharedMesh);

		cachedMeshCreator.Clear(false);
	}
}
