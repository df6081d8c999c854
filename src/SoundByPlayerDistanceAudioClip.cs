/*
 * Plays a looping clip on a temporary SfxManager audio source while the object is enabled. Each
 * frame the volume and pan are updated from the distance-based values in the base class. If the
 * clip is missing or disabled, no source is taken.
 */
using UnityEngine;

public class SoundByPlayerDistanceAudioClip : SoundByPlayerDistanceBase
{
	[SerializeField]
	private AudioClipWithVolume audioClipWithVolume;
	
	private AudioSource audioSource;
	
	void OnEnable()
	{
		if( audioClipWithVolume.Clip == null || !audioClipWithVolume.Enabled )
		{
			return;
		}
		
		audioSource = sfxManager.GetOrCreateTemporaryAudioSource();
		audioSource.clip = audioClipWithVolume.Clip;
		// The source starts silent, and LateUpdate sets its real volume.
		audioSource.volume = 0;
		audioSource.loop = true;
		audioSource.Play();
	}
	
	void OnDisable()
	{
		if( audioSource == null )
		{
			return;
		}

		audioSource.loop = false;
		audioSource.Stop();
		// Clearing the reference makes LateUpdate and a repeat OnDisable do nothing until the next
		// enable.
		audioSource = null;
	}
	
	void LateUpdate()
	{
		if( audioSource == null )
		{
			return;
		}

		audioSource.volume = audioClipWithVolume.Volume * VolumePercent;
		audioSource.pan = Pan;
	}
}
