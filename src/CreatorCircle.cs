/*
 * Spawns count parts rotated around this entity. Parts without an Enemy are created as children
 * during Awake; enemy parts are created by the enemy manager in Start and placed beside this
 * entity under its parent. Each part gets a rotation of start angle plus its index times the step,
 * is initialized with its index, and is kept in Parts.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatorCircle : Creator
{
	[SerializeField]
	private CreatedPart partPrefab;

	[SerializeField]
	private int count = 6;

	[SerializeField]
	private BetweenFloat startAngle = new BetweenFloat(0f, 360f);

	[SerializeField]
	public Fraction anglePercent = new Fraction();

	private bool createAsChild;

	public List<CreatedPart> Parts
	{
		get;
		private set;
	}

	public int Count => count;

	protected override void Awake()
	{
		base.Awake();
		Parts = new List<CreatedPart>();
		// The prefab decides the path: no Enemy component means a plain child part.
		createAsChild = partPrefab.GetComponent<Enemy>() == null;
		if (createAsChild)
		{
			CreateParts();
		}
	}

	private void Start()
	{
		if (!createAsChild)
		{
			CreateParts();
		}
	}

	private void CreateParts()
	{
		float angle = startAngle.Random;
		// An anglePercent of 0.1 gives 36-degree steps. A value of 0 spreads the parts evenly, for
		// example 60 degrees for 6 parts.
		float deltaAngle = anglePercent.Value * 360f;
		if (deltaAngle == 0f)
		{
			deltaAngle = 360f / count;
		}
		for (int i = 0; i < count; i++)
		{
			CreatedPart createdPart;
			if (createAsChild)
			{
				createdPart = UnityHelper.InstantiateGameObject(partPrefab, base.transform.position, default(Quaternion));
				createdPart.transform.parent = base.transform;
			}
			else
			{
				createdPart = enemyManager.InstantiateEnemy(partPrefab, CreateInitializationDataNextGroup(), true, base.transform.position);
				createdPart.transform.parent = base.transform.parent;
			}
			createdPart.transform.rotation = Quaternion.Euler(0f, 0f, angle + deltaAngle * i);
			createdPart.Initialize(this, i);
			Parts.Add(createdPart);
		}
	}
}
