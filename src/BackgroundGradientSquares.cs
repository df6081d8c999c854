/*
 * Fills the background with many rotated, semi-transparent gradient squares: a faint layer across
 * an area larger than the screen, plus random clusters of brighter squares and a few black
 * shadows. RefreshInternal creates the squares, and each Update moves and spins them when movement
 * is on and rebuilds the whole mesh. When a player net catches entities, nearby squares are pushed
 * away from each caught entity for a random time and return along a curve. If both movement and
 * explosions are off, the squares are dropped after the first mesh build and the mesh stays as it
 * is.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundGradientSquares : Background {
	[SerializeField]
	private BetweenFloat rectScale = new BetweenFloat(0.5f, 1f);
	[SerializeField]
	private BetweenFloat areaSize = new BetweenFloat(0.5f, 2f);
	/// <summary>
	/// Margin passed as overflow * 2 to the screen size, so squares are also placed beyond the
	/// screen edges.
	/// </summary>
	[SerializeField]
	private float overflow = 3f;
	[SerializeField]
	private bool move = true;
	[SerializeField]
	private float maxSpeed = 0.1f;
	[SerializeField]
	private float maxRotationSpeed = 10f;

	[SerializeField]
	private bool explosions = true;
	[SerializeField]
	private float explosionMaxRadius = 2f;
	[SerializeField]
	private AnimationCurve explosionStrengthCurve;
	[SerializeField]
	private BetweenFloat explosionStrengthRandomMultiplier;
	[SerializeField]
	private BetweenFloat explosionReadjustTime;
	[SerializeField]
	private AnimationCurve explosionReadjustCurve;

	[SerializeField]
	private int backgroundBoxCount = 100;
	[SerializeField]
	private int areaCount = 30;

	private EntityManager entityManager;
	private CachedMeshCreator cachedMeshCreator;
	private List<Square> squares;

	protected override void Awake() {
		entityManager = EntityManager.Instance;

		base.Awake();
	}

	/// <summary>
	/// Generate background using squares with random positions, rotations and gradient.
	/// </summary>
	private static float CircleQuarter = Mathf.PI / 2f, CircleHalf = Mathf.PI, CircleThreeQuarter = 3f / 2f * Mathf.PI, CircleFull = Mathf.PI * 2f;

	private void Start() {
		// Subscribes only when explosions are on at Start; turning them on later does not
		// subscribe.
		if (!explosions) return;

		foreach (PlayerNet net in entityManager.PlayerNets) {
			net.EventEntitiesCaught += OnEntitiesCaught;
		}
	}

	private void OnEntitiesCaught(Player player, List<ICatchableEntity> caughtEntities) {
		if (!explosions) return;

		// Distances are compared squared, and the square root is taken only for squares inside the
		// radius.
		float explosionMaxRadiusSqr = explosionMaxRadius * explosionMaxRadius;
		foreach (ICatchableEntity entity in caughtEntities) {
			Vector2 pos = entity.transform.position;

			foreach (Square square in squares) {
				// A square that was already pushed is skipped until its readjust countdown ends,
				// so within one catch only the first nearby entity moves it.
				if (square.HasOffset) continue;

				Vector2 dir2D = square.Position - pos;
				float dis2DSqr = dir2D.sqrMagnitude;

				if (dis2DSqr < explosionMaxRadiusSqr) {
					var dis = Mathf.Sqrt(dis2DSqr);

					// Strength is the curve value at the normalized distance, times a random
					// multiplier: radius 2 and distance 1 evaluate the curve at 0.5. The push
					// points away from the entity.
					float distance01 = dis / explosionMaxRadius;
					float strength = explosionStrengthCurve.Evaluate(distance01) * explosionStrengthRandomMultiplier.Random;
					square.AddOffset(dir2D.normalized * strength, explosionReadjustTime.Random, explosionReadjustCurve);
				}
			}
		}
	}

	/// <summary>
	/// One rotated gradient square with its own drift, spin and temporary explosion offset;
	/// Position holds the undisturbed position, and the offset is applied only when the mesh is
	/// built.
	/// </summary>
	private class Square {
		private float angle, size;
		private Color c;
		private float alphaFrom, alphaTo;

		private Vector2 velocity;
		private float rotationSpeed;

		private Vector2 offset;
		private Countdown offsetStrengthCountdown;
		private AnimationCurve offsetStrengthCurve;

		public Vector2 Position { get; private set; }

		public Square(float x, float y, float angle, float size, Color c, float alphaFrom, float alphaTo, Vector2 velocity, float rotationSpeed) {
			Position = new Vector2(x, y);
			this.angle = angle;
			this.size = size;
			this.c = c;
			this.alphaFrom = alphaFrom;
			this.alphaTo = alphaTo;
			this.velocity = velocity;
			this.rotationSpeed = rotationSpeed;

			offsetStrengthCountdown = new Countdown(0);
		}

		/// <summary>
		/// Velocity comes from the unit circle and rotationSpeed lies between -1 and 1, so maxSpeed
		/// and maxRotationSpeed set the top speeds; the angle is in radians because it feeds Cos
		/// and Sin.
		/// </summary>
		public void Update(float maxSpeed, float maxRotationSpeed) {
			Position += velocity * Time.deltaTime * maxSpeed;
			angle += rotationSpeed * Time.deltaTime * maxRotationSpeed;

			if (offsetStrengthCountdown.TimeLeft > 0) offsetStrengthCountdown.Update();
		}

		public void AddToMeshCreator(CachedMeshCreator meshCreator) {
			Vector2 pos = Position;
			// The offset is scaled by the curve over the remaining time and ignored once the
			// countdown ends; the next push drops it then.
			if (offsetStrengthCountdown.TimeLeft > 0) pos += offset * offsetStrengthCurve.Evaluate(offsetStrengthCountdown.Percent);

			// Both colors keep the hue of c; their alpha is the alpha of c scaled by alphaFrom and
			// alphaTo.
			var colorFrom = c.ChangeAlpha(c.a * alphaFrom);
			var colorTo = c.ChangeAlpha(c.a * alphaTo);

			Vector3 normal = Vector3.back;

			// Corners lie at angle, angle - 90°, angle - 180° and angle - 270° on a circle of
			// radius size, so size is the half-diagonal. The first two take colorFrom and the last
			// two colorTo, which gives a gradient across the square.
			var x = meshCreator.CreateOrUpdateVertex(pos + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * size, normal, colorFrom);
			var y = meshCreator.CreateOrUpdateVertex(pos + new Vector2(Mathf.Cos(angle - CircleQuarter), Mathf.Sin(angle - CircleQuarter)) * size, normal, colorFrom);
			var z = meshCreator.CreateOrUpdateVertex(pos + new Vector2(Mathf.Cos(angle - CircleHalf), Mathf.Sin(angle - CircleHalf)) * size, normal, colorTo);
			var w = meshCreator.CreateOrUpdateVertex(pos + new Vector2(Mathf.Cos(angle - CircleThreeQuarter), Mathf.Sin(angle - CircleThreeQuarter)) * size, normal, colorTo);

			meshCreator.AddOrUpdateQuad(x, y, z, w, true);
		}

		public void AddOffset(Vector2 extraOffset, float explosionReadjustTime, AnimationCurve explosionReadjustCurve) {
			// A fresh push discards any offset left over from an expired countdown; while an
			// offset is live, pushes add up and restart the countdown.
			if (!HasOffset) offset = Vector2.zero;
			offset += extraOffset;
			offsetStrengthCountdown.Reset(explosionReadjustTime);
			offsetStrengthCurve = explosionReadjustCurve;
		}

		public bool HasOffset { get { return offsetStrengthCountdown.TimeLeft > 0; } }
	}

	/// <summary>
	/// Runs every frame while squares exist; with move off the squares get zero speeds, but the
	/// mesh is still rebuilt so explosion offsets show.
	/// </summary>
	protected override void Update() {
		base.Update();

		if (squares == null || squares.Count == 0) return;

		for (int i = 0; i < squares.Count; i++) {
			Square square = squares[i];
			square.Update(move ? maxSpeed : 0, move ? maxRotationSpeed : 0);
		}
		UpdateSquares();
	}

	protected override void RefreshInternal() {
		if (squares == null) squares = new List<Square>();
		else {
			squares.Clear();
			if (cachedMeshCreator != null) cachedMeshCreator.Clear(true);
		}

		float width, height;
		support.GetScreenWorldSize(out width, out height, overflow * 2);
		float halfWidth = width / 2f;
		float halfHeight = height / 2f;
		float scale = support.Scale;

		// generate colors
		Color c = colorGenerator.Randomize(useNextColor: false);

		// create background
		for (int i = 0; i < backgroundBoxCount; i++) {
			// Faint base layer: alpha goes from 0 on one side of each square to at most 0.2 on the
			// other, across the whole enlarged area.
			AddGradientBox(Random(-halfWidth, halfWidth), Random(-halfHeight, halfHeight), Random(CircleFull), rectScale.Random * scale,
				c, 0, Random(0.02f, 0.2f)
			);
		}

		// create areas
		for (int i = 0; i < areaCount; i++) {
			float areaWidth = areaSize.Random * scale, areaHeight = areaSize.Random * scale;
			// The cluster origin is chosen so the whole cluster lies inside the enlarged area.
			float areaX = Random(0, width - areaWidth) - halfWidth;
			float areaY = Random(0, height - areaHeight) - halfHeight;
			// Later areas get more squares. For i = 10 the value is drawn from 1 to 5 and
			// truncated. For i = 0 and 1 the value lies below 1, except exactly at 1, so it
			// truncates to 0.
			int lightCount = (int)Random(1, i / 2f);

			// add white
			for (int j = 0; j < lightCount; j++) {
				AddGradientBox(Random(areaX, areaX + areaWidth), Random(areaY, areaY + areaHeight), Random(CircleFull), rectScale.Random * scale,
					c, Random(0, 0.4f), Random(0.2f, 1f)
				);
			}

			// add shadow
			for (int j = 0; j < lightCount / 4; j++) {
				// A quarter of the light count, by integer division, becomes black shadow squares;
				// fewer than 4 lights give none.
				AddGradientBox(Random(areaX, areaX + areaWidth), Random(areaY, areaY + areaHeight), Random(CircleFull), rectScale.Random * scale,
					Color.black, 0, Random(0.04f, 1f)
				);
			}
		}

		UpdateSquares();

		// With neither movement nor explosions the mesh is final, so the list is emptied and
		// Update returns early from then on.
		if (!move && !explosions) squares.Clear();
	}

	/// <summary>
	/// Rebuilds the mesh from all squares on each call; the capacities come from the square count
	/// when the creator is first made.
	/// </summary>
	private void UpdateSquares() {
		if (cachedMeshCreator == null) {
			int count = squares.Count;
			cachedMeshCreator = new CachedMeshCreator(count * 2, count * 4);
		}

		for (int i = 0; i < squares.Count; i++) {
			Square square = squares[i];
			square.AddToMeshCreator(cachedMeshCreator);
		}

		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter.sharedMesh == null) meshFilter.sharedMesh = new Mesh();
		meshFilter.sharedMesh = cachedMeshCreator.UpdateMesh(meshFilter.sharedMesh);

		cachedMeshCreator.Clear(false);
	}

	private void AddGradientBox(float x, float y, float angle, float size, Color c, float alphaFrom, float alphaTo) {
		// Each square gets a random drift inside the unit circle and a spin between -1 and 1;
		// UnityEngine.Random is written out in full because the Random methods in this class hide
		// the class name.
		squares.Add(new Square(x, y, angle, size, c, alphaFrom, alphaTo, UnityEngine.Random.insideUnitCircle, Random(-1f, 1f)));
	}

	private float Random(float to) {
		return Random(0, to);
	}

	private float Random(float from, float to) {
		return UnityEngine.Random.Range(from, to);
	}
}
