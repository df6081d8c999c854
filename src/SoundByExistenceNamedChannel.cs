/*
 * Feeds a named sound channel for as long as the object is enabled. It registers with SfxManager
 * on enable and unregisters on disable. The volume is a fixed serialized percent, and the pan
 * follows the object's X position.
 */
using UnityEngine;

public class SoundByExistenceNamedChannel : MonoBehaviour, NamedChannelEmitter
{
	[SerializeField]
	private string channelName;
	
	SfxManager sfxManager;
	
	void Awake()
	{
		sfxManager = SfxManager.Instance;
	}
	
	void OnEnable()
	{
		sfxManager.RegisterForChannel( channelName, this );
	}

	void OnDisable()
	{
		sfxManager.UnregisterFromChannel( channelName, this );
	}
	
	[SerializeField]
	float volumePercent = 1f;
	
	public float VolumePercent
	{
		get
		{
			return volumePercent;
		}
	}
	
	public float Pan
	{
		get
		{
			return sfxManager.ConvertPositionToPan( transform.position.x );
		}
	}
}
