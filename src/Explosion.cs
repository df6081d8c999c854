/*
 * Plays an explosion that grows, holds and fades on one shared countdown. FixedUpdate eases the
 * shape's scale from 0 up to the radius passed to Initialize, then waits, then fades the colors
 * and destroys the object. It moves to the next phase each time countdown.Update returns true.
 * Update rebuilds the mesh at most once per frame after a scale change.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{

	enum Phase
	{
		Exploding,
		Staying,
		Vanishing
	}

	[SerializeField]
	private AbstractShape shape;

	[SerializeField]
	private float explodingTime;

	[SerializeField]
	private float stayingTime;

	[SerializeField]
	private float vanishingTime;

	[SerializeField]
	private EaseType explodingEase;

	[SerializeField]
	private float[] sizeToIndexList;
	
	[SerializeField]
	private ParticleSystem particleSystemExplosion = null;
	
	private Countdown countdown;

	private ShapedIngameEntity ingameEntity;

	private float targetScale;

	private bool meshDirty;

	private Phase currentPhase;

	// Use this for initialization
	void Awake()
	{
		ingameEntity = GetComponent<ShapedIngameEntity>();

		countdown = new Countdown(explodingTime);
		currentPhase = Phase.Exploding;

		// Starts at zero size until the first exploding step scales it up.
		shape.Scale = 0;
		shape.Refresh();
	}

	public void Initialize(float radius, bool soundsEnabled)
	{
		targetScale = radius;
		
		if (soundsEnabled)
		{
			int index = 0;
			// Takes the first threshold the radius does not exceed; thresholds {1, 3} with radius
			// 5 run past the end and give index 2.
			for(; index < this.sizeToIndexList.Length; index++)
			{
				if (radius <= this.sizeToIndexList[index])
					break;
			}
			
			SfxManager sfxManager = SfxManager.Instance;
			sfxManager.PlayEnemyExplosion(index, transform.position.x);
		}
		
		particleSystemExplosion.startSpeed *= radius;
		particleSystemExplosion.Play();
		
	}

	void FixedUpdate()
	{
		bool hasChanged = countdown.Update();
		switch (currentPhase)
		{
			case Phase.Exploding:
				shape.Scale = Ease.ChangeFloat(explodingEase, countdown.Percent, 0, 1f, 1) * targetScale;
				meshDirty = true;
				if (hasChanged)
				{
					countdown.Reset(stayingTime);
					currentPhase = Phase.Staying;
				}
				break;

			case Phase.Staying:
				if (hasChanged)
				{
					// Removes only the entity component; the object itself lives on for the fade.
					Destroy(ingameEntity);
					ingameEntity = null;
					countdown.Reset(vanishingTime);
					currentPhase = Phase.Vanishing;
				}
				break;

			default: // Vanishing
				shape.RefreshColors(1 - countdown.Percent);
				if (hasChanged)
					Destroy(gameObject);
				break;
		}
	}

	void Update()
	{
		if (meshDirty)
		{
			shape.Refresh();
			meshDirty = false;
		}
	}

}
