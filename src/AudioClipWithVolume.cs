using System;
using UnityEngine;

/// <summary>
/// A sound as a scene sets it up: the clip, its volume and whether it is used at all.
/// </summary>
[Serializable]
public class AudioClipWithVolume
{
	[SerializeField]
	private AudioClip clip;

	[SerializeField]
	[Range(0, 1)]
	private float volume = 1;

	[SerializeField]
	private bool enabled = true;

	public AudioClip Clip
	{
		get { return clip; }
	}

	public float Volume
	{
		get { return volume; }
	}

	public bool Enabled
	{
		get { return enabled; }
	}
}
