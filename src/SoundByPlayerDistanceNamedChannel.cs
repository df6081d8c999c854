/*
 * Registers this distance-based sound with a named channel while the object is enabled. It
 * implements NamedChannelEmitter explicitly by forwarding to the base class's VolumePercent and
 * Pan.
 */
using UnityEngine;

public class SoundByPlayerDistanceNamedChannel : SoundByPlayerDistanceBase, NamedChannelEmitter
{
	[SerializeField]
	private string channelName;
	
	void OnEnable()
	{
		sfxManager.RegisterForChannel( channelName, this );
	}

	void OnDisable()
	{
		sfxManager.UnregisterFromChannel( channelName, this );
	}

	#region NamedChannelEmitter implementation
	float NamedChannelEmitter.VolumePercent {
		get {
			return VolumePercent;
		}
	}

	float NamedChannelEmitter.Pan {
		get {
			return Pan;
		}
	}
	#endregion
}
