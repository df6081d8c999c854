/*
 * Builds a background of low hills by scattering jittered points in a staggered grid over the
 * screen, Delaunay-triangulating their XY positions with MIConvexHull, and drawing each triangle
 * as a flat-shaded face through a CachedMeshCreator. When the level manager reports caught
 * entities, the effect is split between explosions and shattering. Explosions are time-sorted
 * events that raise vertex Z and then ease it back. Shattering moves and rotates whole cells away,
 * holds them there, then reforms them. Update drains due explosion events, steps every vertex and
 * cell, and rebuilds the mesh. It relies on the vertices and cells that RefreshInternal creates.
 */
using System.Collections.Generic;

using MIConvexHull;

using UnityEngine;

public class BackgroundHills : Background
{
	/// <summary>
	/// One triangle of the triangulation; it animates its own position and rotation offset, applied
	/// on top of its shared vertices' current positions.
	/// </summary>
	private class Cell
	{
		private DefaultTriangulationCell<Vertex> triangulationCell;
		private BackgroundHills parent;

		private Vector3 offsetPosition;
		private Quaternion offsetRotation;

		private Countdown shatterCountdown;
		private Countdown reformDelayCountdown;
		private Countdown reformCountdown;

		private Vector3 shatterOffsetPosition;
		private Quaternion shatterOffsetRotation;
		private bool shatteringUpdated;
		private float currentShatteringStrength;

		public Cell(DefaultTriangulationCell<Vertex> triangulationCell, BackgroundHills parent)
		{
			this.triangulationCell = triangulationCell;
			this.parent = parent;

			shatterCountdown = new Countdown(0);
			reformDelayCountdown = new Countdown(0);
			reformCountdown = new Countdown(0);

			// Registering with each corner vertex gives vertices a back-reference to every
			// triangle that uses them.
			foreach(Vertex vertex in triangulationCell.Vertices)
			{
				vertex.Cells.Add(this);
			}
		}

		/// <summary>
		/// Returns false only when idle, that is with zero strength. Phases run in order: shatter
		/// countdown, then reform delay, then reform countdown.
		/// </summary>
		public bool Update()
		{
			if (currentShatteringStrength == 0)
			{
				return false;
			}

			shatteringUpdated = true;

			float offsetPercent;
			if (shatterCountdown.TimeLeft > 0)
			{
				shatterCountdown.Update();
				offsetPercent = parent.shatterProgress.Evaluate(shatterCountdown.Percent);
			}
			else
			{
				if (reformDelayCountdown.TimeLeft > 0)
				{
					reformDelayCountdown.Update();
					// During the delay the offset is not recomputed, so the cell holds the offset
					// it reached at the end of the shatter phase.
					return true;
				}
				else if (reformCountdown.Update())
				{
					// Zeroing the strength and the targets makes the next call return false and
					// leaves offsetPosition at zero.
					currentShatteringStrength = 0;
					shatterOffsetPosition.Set(0, 0, 0);
					shatterOffsetRotation = Quaternion.identity;
				}

				offsetPercent = parent.reformProgress.Evaluate(reformCountdown.Percent);
			}

			offsetPosition = shatterOffsetPosition * offsetPercent;
			offsetRotation = Quaternion.Slerp(Quaternion.identity, shatterOffsetRotation, offsetPercent);

			return true;
		}

		/// <summary>
		/// Average of the three corners' current positions, including the Z that explosions change.
		/// </summary>
		public Vector3 Center
		{
			get
			{
				Vector3 position = new Vector3();
				for (int i = 0; i < triangulationCell.Vertices.Length; i++)
				{
					position += triangulationCell.Vertices[i].CurrentPosition;
				}
				position /= triangulationCell.Vertices.Length;

				return position;
			}
		}

		public bool ReadyForShattering
		{
			// True when the cell is idle, or when Shatter was called but Update has not yet run
			// since then. A cell hit by several entities in one catch event can therefore be
			// re-targeted, though Shatter only accepts a larger strength.
			get { return currentShatteringStrength == 0 || shatteringUpdated == false; }
		}

		public void AddOrUpdate(CachedMeshCreator cachedMeshCreator)
		{
			Vertex[] vertices = triangulationCell.Vertices;

			Color color = Color.white;
			Vector3 center = this.Center;

			Vector3 pos0 = AddOffset(vertices[0].CurrentPosition, center);
			Vector3 pos1 = AddOffset(vertices[1].CurrentPosition, center);
			Vector3 pos2 = AddOffset(vertices[2].CurrentPosition, center);

			// Each face gets a single normal, so all three mesh vertices share it and the face is
			// flat-shaded. Flipping ensures the normal's Z is never positive, whatever the corner
			// winding.
			Vector3 normal = Vector3.Cross(pos1 - pos0, pos2 - pos0).normalized;
			if (normal.z > 0)
			{
				normal *= -1;
			}

			MeshVertex meshVertexA = cachedMeshCreator.CreateOrUpdateVertex(pos0, normal, color, new Vector2());
			MeshVertex meshVertexB = cachedMeshCreator.CreateOrUpdateVertex(pos1, normal, color, new Vector2());
			MeshVertex meshVertexC = cachedMeshCreator.CreateOrUpdateVertex(pos2, normal, color, new Vector2());

			cachedMeshCreator.AddOrUpdateTriangle(meshVertexA, meshVertexB, meshVertexC, true);
		}

		private Vector3 AddOffset(Vector3 currentPosition, Vector3 center)
		{
			// Rotation is about the cell's own center, so the triangle turns in place before being
			// translated.
			if (offsetRotation != Quaternion.identity)
			{
				currentPosition = (offsetRotation * (currentPosition - center)) + center;
			}

			return currentPosition + offsetPosition;
		}

		public void Shatter(Vector3 direction, float strength, float delay)
		{
			if (currentShatteringStrength >= strength)
			{
				return;
			}

			shatterCountdown.Reset(parent.shatterTime.Random);
			reformDelayCountdown.Reset(parent.reformDelayTime.Random);
			reformCountdown.Reset(parent.reformTime.Random);

			// For example, direction (0.6, 0.8, 0), strength 0.5 and shatterDistancePerStrength 1
			// give a target offset of (0.3, 0.4, 0).
			shatterOffsetPosition = direction * strength * parent.shatterDistancePerStrength;
			// Euler takes degrees and onUnitSphere components lie in [-1, 1], so each angle of
			// this random rotation is within ±1 degree.
			shatterOffsetRotation = Quaternion.Euler(Random.onUnitSphere);
			currentShatteringStrength = strength;
			shatteringUpdated = false;
		}
	}

	/// <summary>
	/// Grid point fed to the triangulator through IVertex.Position, which returns the fixed seeded
	/// XY array.
	/// </summary>
	private class Vertex : IVertex
	{
		private double[] defaultVertexPositionArray = new double[2];

		private Vector3 defaultPosition;
		private Vector3 currentPosition;
		/// <summary>
		/// Only Z ever moves at runtime; X and Y stay at the seeded values, so the triangulation
		/// built from Position stays valid for the whole layout.
		/// </summary>
		private BackgroundHills parent;

		public Vertex(Vector3 position, BackgroundHills parent)
		{
			this.defaultPosition = position;
			this.currentPosition = position;

			this.defaultVertexPositionArray[0] = position.x;
			this.defaultVertexPositionArray[1] = position.y;

			this.parent = parent;
			this.Cells = new List<Cell>();
		}

		public List<Cell> Cells { get; private set; }

		public bool Update()
		{
			// Example: default Z 0, current Z 10, multiplier -10 and deltaTime 0.016 give a step
			// of 1.6, so Z becomes 8.4.
			float diff = defaultPosition.z - currentPosition.z;
			// The step is proportional to the remaining gap, so Z eases back to its default. The
			// multiplier's size alone counts, as a negative step would move away from the target.
			currentPosition.z = Mathf.MoveTowards(currentPosition.z, defaultPosition.z, Mathf.Abs(diff * parent.explosionPullBackVelocityMultiplier) * Time.deltaTime);
			// Always reports a change, so any non-empty grid makes the owner rebuild the mesh
			// every frame.
			return true;
		}

		public Vector3 CurrentPosition
		{
			get { return currentPosition; }
		}

		#region IVertex Members
		public double[] Position
		{
			get
			{
				return defaultVertexPositionArray;
			}
		}
		#endregion

		public void AddImpulse(float targetPositionZ)
		{
			// Using Max means overlapping explosions do not stack; the vertex is lifted only to
			// the highest target it receives.
			currentPosition.z = Mathf.Max(currentPosition.z, targetPositionZ);
		}
	}

	/// <summary>
	/// Delayed Z impulse for one vertex. Ordering by absolute execution time lets the owner keep a
	/// sorted queue.
	/// </summary>
	private class VertexExplosionEvent : System.IComparable<VertexExplosionEvent>
	{
		private Vertex target;
		private float strength;
		private float explosionTime;

		public VertexExplosionEvent(Vertex target, float strength, float explosionDelayFromNow)
		{
			this.target = target;
			this.strength = strength;
			this.explosionTime = Time.time + explosionDelayFromNow;
		}

		public bool TimeReached
		{
			get { return Time.time >= explosionTime; }
		}

		public void Execute(float explosionHoleVelocityY)
		{
			// For example, strength 0.5 with explosionTargetPosition 10 lifts the vertex to at
			// least Z 5.
			target.AddImpulse(strength * explosionHoleVelocityY);
		}

		public int CompareTo(VertexExplosionEvent other)
		{
			return this.explosionTime.CompareTo(other.explosionTime);
		}
	}

	#region Prefab Settings
	[SerializeField]
	private EntityLight entityLightPrefab;
	[SerializeField]
	private float extraRasterSize;
	[SerializeField]
	private float rasterDistance;
	[SerializeField]
	private BetweenFloat pointOffsetPercent;
	[SerializeField]
	private BetweenFloat hillOffset;

	[SerializeField]
	private bool useDirectionalLight;
	[SerializeField]
	private Light directionalLight;

	[SerializeField]
	private AnimationCurve explosionStrengthByDistancePercent;
	[SerializeField]
	private AnimationCurve explosionDelayByDistancePercent;
	[SerializeField]
	private AnimationCurve shatterRangeMultiplierByCaughtEnemyCount;
	[SerializeField]
	private AnimationCurve shatterStrengthMultiplierByCaughtEnemyCount;
	[SerializeField]
	private AnimationCurve shatterChanceByDistance;
	[SerializeField]
	private AnimationCurve shatterStrengthByDistancePercent;
	[SerializeField]
	private AnimationCurve shatterDelayByDistancePercent;
	[SerializeField]
	private AnimationCurve shatterProgress;
	[SerializeField]
	private AnimationCurve reformProgress;
	[SerializeField]
	private BetweenFloat shatterTime;
	[SerializeField]
	private BetweenFloat reformDelayTime;
	[SerializeField]
	private BetweenFloat reformTime;
	[SerializeField]
	private float shatterDeltaZOffset;
	#endregion

	[SerializeField]
	private float entityLightRangePerRadius = 2;
	[SerializeField, Range(0, 1)]
	private float emissiveColorIntensity = 1;
	[Range(0, 2), SerializeField]
	private float directionalLightIntensity = 1;

	[SerializeField]
	private bool explosions = true;
	[SerializeField]
	private float explosionMaxRadius = 5;
	[SerializeField]
	private float explosionAddMaxRadiusByEntitySize = 1;
	[SerializeField]
	private float explosionTargetPosition = 10;
	[SerializeField]
	private float explosionPullBackVelocityMultiplier = -10;

	[SerializeField]
	private bool shattering = true;
	[SerializeField]
	private float shatterMaxRadius = 5;
	[SerializeField]
	private float shatterAddMaxRadiusByEntitySize = 1;
	[SerializeField]
	private float shatterDistancePerStrength = 1;

	private EntityManager entityManager;
	private LevelManager levelManager;
	private CachedMeshCreator cachedMeshCreator;
	private List<Vertex> vertices;
	private List<Cell> cells;
	private List<VertexExplosionEvent> vertexExplosionEvents = new List<VertexExplosionEvent>();

	/// <summary>
	/// Awake runs before OnEnable, so the managers are assigned before the event subscriptions use
	/// them.
	/// </summary>
	protected override void Awake()
	{
		this.entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		this.levelManager = SingletonMonoBehaviour<LevelManager>.Instance;

		base.Awake();
	}

	private void OnEnable()
	{
		this.entityManager.EventCatchableEntityAdded += OnCatchableEntityAdded;
		this.levelManager.EventPlayerCaughtEnemies += OnEntitiesCaught;
	}

	private void OnDisable()
	{
		this.entityManager.EventCatchableEntityAdded -= OnCatchableEntityAdded;
		this.levelManager.EventPlayerCaughtEnemies -= OnEntitiesCaught;
	}

	private void OnCatchableEntityAdded(ICatchableEntity catchableEntity)
	{
		if (entityLightPrefab == null)
		{
			return;
		}

		// One light is spawned per non-ignored shape of the entity. Its Z comes from the prefab,
		// so all lights share one depth while X and Y follow the shape.
		AbstractShape[] shapes = catchableEntity.transform.GetComponentsInChildren<AbstractShape>();
		foreach (AbstractShape shape in shapes)
		{
			if (shape.IgnoreShape)
			{
				continue;
			}

			Vector3 entityPosition = shape.transform.position;
			entityPosition.z = entityLightPrefab.transform.position.z;

			EntityLight entityLight = UnityHelper.InstantiateGameObject<EntityLight>(entityLightPrefab, entityPosition, new Quaternion());
			entityLight.gameObject.SetActive(true);
			entityLight.Initialize(shape, entityLightRangePerRadius);
		}
	}

	protected override void Update()
	{
		base.Update();

		// Because OnEntitiesCaught sorts the list, the loop can stop at the first event whose time
		// has not come.
		while (vertexExplosionEvents.Count > 0 && vertexExplosionEvents[0].TimeReached)
		{
			vertexExplosionEvents[0].Execute(explosionTargetPosition);
			vertexExplosionEvents.RemoveAt(0);
		}

		bool changed = false;

		int vertexCount = vertices.Count;
		for (int i = 0; i < vertexCount; i++)
		{
			if (vertices[i].Update())
			{
				changed = true;
			}
		}

		int cellCount = cells.Count;
		for (int i = 0; i < cellCount; i++)
		{
			if (cells[i].Update())
			{
				changed = true;
			}
		}

		if (changed)
		{
			RefreshMesh();
		}
	}

	private void OnEntitiesCaught(Player player, int scoringUniqueEntitiesCount, int comboBefore, List<ICatchableEntity> caughtEntities)
	{
		if (shattering == false && explosions == false)
		{
			return;
		}

		// Both curves are keyed by the count of caught entities. For example, a shatter share of
		// 0.7 leaves an explosion share of 0.3.
		float shatterRangeMultiplier = shatterRangeMultiplierByCaughtEnemyCount.Evaluate(scoringUniqueEntitiesCount);

		float shatterStrengthPercent = shatterStrengthMultiplierByCaughtEnemyCount.Evaluate(scoringUniqueEntitiesCount);
		float explosionStrengthPercent = 1 - shatterStrengthPercent;

		// With one effect turned off, the other effect takes the full strength (explosion) or
		// keeps its curve value (shatter), and the disabled effect gets zero.
		if (shattering == false)
		{
			shatterStrengthPercent = 0;
			explosionStrengthPercent = 1;
		}
		else if (explosions == false)
		{
			explosionStrengthPercent = 0;
		}

		foreach (ICatchableEntity catchableEntity in caughtEntities)
		{
			float boundingRadius = catchableEntity.BoundingRadius;

			float explosionMaxRadius = this.explosionMaxRadius + (boundingRadius * this.explosionAddMaxRadiusByEntitySize);
			// Only the shatter radius is scaled by the caught-count multiplier; both radii grow
			// with the entity's bounding radius.
			float shatterMaxRadius = (this.shatterMaxRadius + (boundingRadius * this.shatterAddMaxRadiusByEntitySize)) * shatterRangeMultiplier;

			float explosionMaxRadiusSqr = explosionMaxRadius * explosionMaxRadius;
			float shatterMaxRadiusSqr = shatterMaxRadius * shatterMaxRadius;

			// Distances are measured in the XY plane only, so vertex and cell Z do not affect who
			// is hit.
			Vector2 position = catchableEntity.transform.position;

			if (explosionStrengthPercent > 0)
			{
				foreach (Vertex vertex in vertices)
				{
					Vector2 diff = (Vector2)vertex.CurrentPosition - position;
					float distanceSqr = diff.sqrMagnitude;

					if (distanceSqr < explosionMaxRadiusSqr)
					{
						float distance = Mathf.Sqrt(distanceSqr);
						// percentDistance lies in [0, 1) here, because only points inside the
						// radius reach this line.
						float percentDistance = distance / explosionMaxRadius;
						float strength = explosionStrengthByDistancePercent.Evaluate(percentDistance) * explosionStrengthPercent;
						float delay = explosionDelayByDistancePercent.Evaluate(percentDistance);

						vertexExplosionEvents.Add(new VertexExplosionEvent(vertex, strength, delay));
					}
				}
			}

			if (shatterStrengthPercent > 0)
			{
				foreach (Cell cell in cells)
				{
					if (cell.ReadyForShattering == false)
					{
						continue;
					}

					Vector2 diff = (Vector2)cell.Center - position;

					float distanceSqr = diff.sqrMagnitude;

					if (distanceSqr < shatterMaxRadiusSqr)
					{
						float distance = Mathf.Sqrt(distanceSqr);
						float percentDistance = distance / shatterMaxRadius;

						// The curve gives a hit probability. For example, a value of 0.25 lets
						// about a quarter of eligible cells shatter.
						if (Random.value > shatterChanceByDistance.Evaluate(percentDistance))
						{
							continue;
						}

						float strength = shatterStrengthByDistancePercent.Evaluate(percentDistance) * shatterStrengthPercent;
						float delay = shatterDelayByDistancePercent.Evaluate(percentDistance);

						Vector3 direction = cell.Center - (Vector3)position;
						// The push points away from the entity in XY, with a fixed Z component
						// added before normalizing. With offset 0, a cell 3 right and 4 up moves
						// along (0.6, 0.8, 0).
						direction.z = shatterDeltaZOffset;
						direction.Normalize();

						cell.Shatter(direction, strength, delay);
					}
				}
			}
		}

		// New events are appended in vertex order, so sorting by time restores the order that
		// Update's front-of-list loop needs.
		vertexExplosionEvents.Sort();
	}

	protected override void RefreshInternal()
	{
		float screenWidth, screenHeight;
		// The extra raster size is doubled as a margin, so the grid extends past the visible area
		// on every side.
		support.GetScreenWorldSize(out screenWidth, out screenHeight, extraRasterSize * 2);

		Color color = colorGenerator.Randomize(false);

		directionalLight.enabled = useDirectionalLight;
		if (useDirectionalLight)
		{
			// Rotate is relative, so each refresh adds another random turn to the light's current
			// rotation.
			directionalLight.transform.Rotate(0, 0, Random.value * 360, Space.Self);
			directionalLight.color = color;
			directionalLight.intensity = directionalLightIntensity;
		}

		// The clamped spacing is written back to the field and stays at least 1 for later
		// refreshes.
		this.rasterDistance = Mathf.Max(this.rasterDistance, 1);

		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		Color emissiveColor = Color.Lerp(Color.black, color, this.emissiveColorIntensity);
		// Changing sharedMaterial alters the material asset shared by every renderer that uses it.
		meshRenderer.sharedMaterial.SetColor("_Emission", emissiveColor);

		vertices = new List<Vertex>();
		int horCount = Mathf.CeilToInt(screenWidth / rasterDistance);
		int verCount = Mathf.CeilToInt(screenHeight / rasterDistance);
		// Centers the grid on the origin. For example, width 10 and spacing 2 give horCount 5,
		// offset -5, and columns at -5, -3, …, 5.
		float horOffset = -horCount / 2f * rasterDistance;
		float verOffset = -verCount / 2f * rasterDistance;

		Vector3 tempVertex = new Vector3();
		for (int i = 0; i <= horCount; i++)
		{
			int verStart = 0;
			float verOddOffset = 0;
			// Odd columns are shifted by half a spacing and start one row lower, which produces a
			// staggered, roughly triangular layout with full coverage at the edges.
			if (i % 2 == 1)
			{
				verStart = -1;
				verOddOffset = rasterDistance / 2;
			}

			for (int j = verStart; j <= verCount; j++)
			{
				tempVertex.x = horOffset + (i * rasterDistance);
				tempVertex.y = verOffset + (j * rasterDistance) + verOddOffset;
				tempVertex.z = hillOffset.Random;

				// The Vector2 jitter converts with Z 0, so only X and Y are displaced, by up to
				// pointOffsetPercent times the spacing.
				tempVertex += (Vector3)Random.insideUnitCircle * pointOffsetPercent.Random * rasterDistance;

				vertices.Add(new Vertex(tempVertex, this));
			}
		}

		// The triangulation uses the seeded XY positions, so it stays valid while Z and the cell
		// offsets change at runtime.
		ITriangulation<Vertex, DefaultTriangulationCell<Vertex>> triangulation = Triangulation.CreateDelaunay<Vertex>(vertices, null);

		if (cells == null)
		{
			cells = new List<Cell>();
		}
		else
		{
			cells.Clear();
		}

		foreach (DefaultTriangulationCell<Vertex> triangulationCell in triangulation.Cells)
		{
			cells.Add(new Cell(triangulationCell, this));
		}

		if (cachedMeshCreator == null)
		{
			cachedMeshCreator = new CachedMeshCreator(cells.Count, cells.Count * 3);
		}
		else
		{
			cachedMeshCreator.Clear(true);
		}

		RefreshMesh();

		// Pending events point at the discarded vertices, so they are dropped.
		vertexExplosionEvents.Clear();
	}

	/// <summary>
	/// Pushes every cell's current geometry into the cached creator and writes it into the filter's
	/// shared mesh, creating that mesh on first use.
	/// </summary>
	private void RefreshMesh()
	{
		foreach (Cell cell in cells)
		{
			cell.AddOrUpdate(cachedMeshCreator);
		}

		MeshFilter meshFilter = GetComponent<MeshFilter>();

		if (meshFilter.sharedMesh == null)
		{
			meshFilter.sharedMesh = new Mesh();
		}

		meshFilter.sharedMesh = cachedMeshCreator.UpdateMesh(meshFilter.sharedMesh);
		cachedMeshCreator.Clear(false);
	}
}
