/*
 * Builds a static background of squares on a jittered raster that covers the screen plus a margin;
 * a noise module decides for each point whether a square is drawn and how bright it is. Brightness
 * mixes black toward one generated color, and each corner of a square gets its own random angle
 * and size jitter. An optional BackgroundPartNoise component on the same object receives a
 * matching noise texture. The whole mesh is built once in RefreshInternal, and the squares are
 * discarded afterward.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundGradientSquaresNoise : Background {
	[SerializeField]
	private float extraRasterSize = 2f;
	[SerializeField]
	private float rasterDistance = 1f;
	[SerializeField]
	private BetweenFloat pointOffsetPercent;
	/// <summary>
	/// Depth of each square, drawn separately for each square between these bounds.
	/// </summary>
	[SerializeField]
	private BetweenFloat positionZ = new BetweenFloat(2f, 0);
	[SerializeField]
	private BetweenFloat rectScale = new BetweenFloat(.5f, 1f);
	/// <summary>
	/// Random spread added to each square's brightness before its color is mixed.
	/// </summary>
	[SerializeField]
	private float blacknessRandomDelta;
	[SerializeField]
	private AnimationCurve alphaStart;
	[SerializeField]
	private float alphaDelta;
	/// <summary>
	/// Maps the noise value, from 0 to 1, to the chance that a raster point gets a square.
	/// </summary>
	[SerializeField]
	private AnimationCurve drawChance;

	[SerializeField]
	private LibNoiseUnity.LNModule noiseModule;

	[SerializeField]
	private BetweenFloat pointSizeMultiplier;
	/// <summary>
	/// Angle jitter for each corner, as a fraction of a quarter turn.
	/// </summary>
	[SerializeField]
	private BetweenFloat pointAngleOffsetPercent;

	private CachedMeshCreator cachedMeshCreator;
	private List<Square> squares;

	private BackgroundPartNoise backgroundPartNoise;

	/// <summary>
	/// Same system as BackgroundGradientSquares except that the squares are positioned on a raster. The noise is then
	/// used to decide if the square should be drawn and how bright it is.
	/// </summary>
	private static float CircleQuarter = Mathf.PI / 2f, CircleHalf = Mathf.PI, CircleThreeQuarter = 3f / 2f * Mathf.PI, CircleFull = Mathf.PI * 2f;
	protected override void RefreshInternal() {
		// generate colors
		Color colorFrom = colorGenerator.Randomize(useNextColor: false);

		// distortion texture
		backgroundPartNoise = GetComponent<BackgroundPartNoise>();
		if (backgroundPartNoise != null) {
			backgroundPartNoise.CreateNoiseTexture(colorFrom, Color.black);
		}

		if (squares == null) squares = new List<Square>();
		else {
			squares.Clear();
			if (cachedMeshCreator != null) cachedMeshCreator.Clear(true);
		}

		float scale = support.Scale;

		float width, height;
		support.GetScreenWorldSize(out width, out height, extraRasterSize * 2);
		// Clamped and written back so the raster never uses a spacing below 0.1, which keeps the
		// point count bounded.
		rasterDistance = Mathf.Max(rasterDistance, 0.1f);

		LibNoise.IModule module = noiseModule.CreateModule();

		int rasterCountX = Mathf.CeilToInt(width / rasterDistance);
		int rasterCountY = Mathf.CeilToInt(height / rasterDistance);
		float currentX = -((float)rasterCountX) / 2 * rasterDistance;
		float currentY = -((float)rasterCountY) / 2 * rasterDistance;

		Vector3 position = new Vector3();
		var maxCount = Mathf.Max(rasterCountX, rasterCountY);
		for (int x = 0; x <= rasterCountX; x++) {
			// Both axes are divided by the larger count so the noise is sampled at the same scale
			// in x and y: counts 20 and 10 give x from 0 to 1 and y from 0 to 0.5.
			float percentX = (float)x / maxCount;
			for (int y = 0; y <= rasterCountY; y++) {
				float percentY = (float)y / maxCount;
				position.x = currentX + x * rasterDistance;
				// y is negated, so higher raster rows go downward.
				position.y = -(currentY + y * rasterDistance);

				// random offset
				position += (Vector3)UnityEngine.Random.insideUnitCircle * pointOffsetPercent.Random * rasterDistance;

				// Maps a noise output in -1..1 to the range 0..1 that the curves read.
				float value = (float)module.GetValue(percentX, percentY, 0) / 2f + .5f;
				if (UnityEngine.Random.value > drawChance.Evaluate(value)) continue;

				float alpha = alphaStart.Evaluate(value);
				if (alpha <= 0) continue;
				// Rescales the curve value into 0 to 1 - alphaDelta: 0.5 with alphaDelta 0.2 gives
				// 0.4. The value acts as a brightness that mixes black toward colorFrom, not as a
				// transparency.
				alpha = Mathf.Lerp(0, 1f - alphaDelta, alpha);

				alpha += UnityEngine.Random.Range(-blacknessRandomDelta, blacknessRandomDelta);
				var colorStart = Color.Lerp(Color.black, colorFrom, alpha);
				// Both ends share one color, so each square is flat rather than a gradient.
				var colorEnd = colorStart;
				AddGradientBox(position.x, position.y, Random(CircleFull), rectScale.Random * scale, colorStart, colorEnd);
			}
		}

		UpdateSquares();

		// The mesh is built once per refresh; the squares are then dropped, and this class has no
		// per-frame update of its own.
		squares.Clear();
	}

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

	private void AddGradientBox(float x, float y, float angle, float size, Color colorFrom, Color colorTo) {
		squares.Add(new Square(x, y, positionZ.Random, angle, size, colorFrom, colorTo, this));
	}

	private float Random(float to) {
		return Random(0, to);
	}

	private float Random(float from, float to) {
		return UnityEngine.Random.Range(from, to);
	}

	/// <summary>
	/// A raster square with a fixed depth and colors; its corners are jittered through the parent
	/// each time it is written to the mesh.
	/// </summary>
	private class Square {
		private float angle, size;
		private Color colorFrom, colorTo;
		private BackgroundGradientSquaresNoise parent;

		public Vector3 Position { get; private set; }

		public Square(float x, float y, float z, float angle, float size, Color colorFrom, Color colorTo, BackgroundGradientSquaresNoise parent) {
			Position = new Vector3(x, y, z);
			this.angle = angle;
			this.size = size;
			this.colorFrom = colorFrom;
			this.colorTo = colorTo;
			this.parent = parent;
		}

		public void AddToMeshCreator(CachedMeshCreator meshCreator) {
			Vector3 pos = Position;

			// Every corner draws its own angle jitter and size multiplier from the parent, so the
			// squares become irregular quadrilaterals.
			Vector3 p1 = pos + (Vector3)UnityHelper.CreateVector2AngleRad(angle + parent.GetrandomPointAngleOffset()) * size * parent.GetRandomPointSizeMultiplier();
			Vector3 p2 = pos + (Vector3)UnityHelper.CreateVector2AngleRad(angle - CircleQuarter + parent.GetrandomPointAngleOffset()) * size * parent.GetRandomPointSizeMultiplier();
			Vector3 p3 = pos + (Vector3)UnityHelper.CreateVector2AngleRad(angle - CircleHalf + parent.GetrandomPointAngleOffset()) * size * parent.GetRandomPointSizeMultiplier();
			Vector3 p4 = pos + (Vector3)UnityHelper.CreateVector2AngleRad(angle - CircleThreeQuarter + parent.GetrandomPointAngleOffset()) * size * parent.GetRandomPointSizeMultiplier();

			Vector3 normal = Vector3.back;

			// The corners get texture coordinates (0,0), (0,1), (1,1) and (1,0) in order, so the
			// full texture spans each quad.
			var x = meshCreator.CreateOrUpdateVertex(p1, normal, colorFrom, new Vector2(0f, 0f));
			var y = meshCreator.CreateOrUpdateVertex(p2, normal, colorFrom, new Vector2(0f, 1f));
			var z = meshCreator.CreateOrUpdateVertex(p3, normal, colorTo, new Vector2(1f, 1f));
			var w = meshCreator.CreateOrUpdateVertex(p4, normal, colorTo, new Vector2(1f, 0f));

			meshCreator.AddOrUpdateQuad(x, y, z, w, true);
		}
	}

	public float GetRandomPointSizeMultiplier() {
		return pointSizeMultiplier.Random;
	}

	public float GetrandomPointAngleOffset() {
		// A percent of 0.1 gives about 0.157 radians, roughly 9 degrees.
		return pointAngleOffsetPercent.Random * Mathf.PI / 2f;
	}
}
