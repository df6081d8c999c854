using UnityEngine;

/// <summary>
/// Lets the particle systems on this object and its children finish: once none is playing and no
/// particle is left, the object is destroyed.
/// </summary>
public class ParticleSystemOneShot : MonoBehaviour
{
	private ParticleSystem[] particleSystems;

	private void Start()
	{
		particleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	private void Update()
	{
		foreach (ParticleSystem system in particleSystems)
		{
			if (system != null && (system.isPlaying || system.particleCount > 0))
			{
				return;
			}
		}
		Destroy(gameObject);
	}
}
