// Stand-in for the Unity engine: AudioSource and AudioClip (playing state only; no sound)
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool playing;
		[NonSerialized] float startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public float pan { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }

		// Playing until the clip's length has passed in real time, or for ever when looping.
		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null) {
					return false;
				}
				return loop || Time.realtimeSinceStartup - startedAt < clip.length;
			}
		}

		public void Play()
		{
			playing = clip != null;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Stop() { playing = false; }
	}
}
