using System;
using UnityEngine;

/// <summary>
/// Plays the music on its own AudioSource: a level's playlist, cycling through its songs, or one of
/// the menu songs and jingles. Muted while Settings.Music is off.
/// </summary>
public class MusicPlayer : PersistentSingletonMonoBehaviour<MusicPlayer>
{
	[Serializable]
	private class Playlist
	{
		[SerializeField]
		private string name;
		[SerializeField]
		private AudioClip[] clips;

		public string Name { get { return name; } }
		public AudioClip[] Clips { get { return clips; } }
	}

	[SerializeField] private Playlist[] playlists;
	[SerializeField] private AudioClip menuSong;
	[SerializeField] private AudioClip sectorOver;
	[SerializeField] private AudioClip gameOver;
	[SerializeField] private AudioClip tournamentOver;
	[SerializeField] private float volume = 1f;

	private AudioSource audioSource;
	private Playlist currentPlaylist;
	private int currentClipIndex;

	/// <summary>
	/// The playlist keeps playing when it is already the current one; an empty or unknown name
	/// keeps the current music.
	/// </summary>
	public void SwitchToPlaylist(string playlist)
	{
		if (string.IsNullOrEmpty(playlist) || (currentPlaylist != null && currentPlaylist.Name == playlist))
		{
			return;
		}
		Playlist found = Array.Find(playlists, p => p.Name == playlist);
		if (found == null)
		{
			return;
		}
		currentPlaylist = found;
		currentClipIndex = 0;
		Play(CurrentClip, false);
	}

	public void PlayMenuSong() { PlaySingle(menuSong, true); }
	public void PlaySectorOver() { PlaySingle(sectorOver, false); }
	public void PlayGameOver() { PlaySingle(gameOver, false); }
	public void PlayTournamentOver() { PlaySingle(tournamentOver, false); }

	public void Stop()
	{
		currentPlaylist = null;
		Source.Stop();
	}

	private AudioSource Source
	{
		get
		{
			if (audioSource == null)
			{
				audioSource = gameObject.AddComponent<AudioSource>();
			}
			return audioSource;
		}
	}

	private AudioClip CurrentClip
	{
		get
		{
			AudioClip[] clips = currentPlaylist.Clips;
			return clips.Length == 0 ? null : clips[currentClipIndex % clips.Length];
		}
	}

	private void Update()
	{
		Source.mute = !Settings.Instance.Music;
		// When a playlist song ends, the next one starts.
		if (currentPlaylist != null && Source.clip != null && !Source.isPlaying)
		{
			currentClipIndex++;
			Play(CurrentClip, false);
		}
	}

	private void PlaySingle(AudioClip clip, bool loop)
	{
		currentPlaylist = null;
		Play(clip, loop);
	}

	/// <summary>
	/// A null clip stops the music.
	/// </summary>
	private void Play(AudioClip clip, bool loop)
	{
		AudioSource source = Source;
		source.Stop();
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.mute = !Settings.Instance.Music;
		if (clip != null)
		{
			source.Play();
		}
	}
}
