using UnityEngine;

/// <summary>
///     Toggles particle system emission depending on whether the level's entities are moving.
/// </summary>
public class EnemyParticleSystem : MonoBehaviour
{
	#region Variables

	private EntityManager entityManager;

	private ParticleSystem particleSystem;

	#endregion

	#region Unity

	private void Start()
	{
		entityManager = SingletonMonoBehaviour<EntityManager>.Instance;
		particleSystem = GetComponent<ParticleSystem>();

		RefreshEmission();
	}

	private void Update()
	{
		RefreshEmission();
	}

	#endregion

	#region Stuff

	private void RefreshEmission()
	{
		// Runs every frame, so emission follows the entity movement state without any events.
		particleSystem.enableEmission = entityManager.EntitiesMoving;
	}

	#endregion
}
