using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sound effects. Each kind of sound holds a few clips: an index picks one (clamped to
/// the last), a negative index picks one at random. Pans run from -1 to 1 across the play area.
/// Nothing plays while Settings.Sfx is off, and the sources already playing are muted.
/// </summary>
public class SfxManager : SingletonMonoBehaviour<SfxManager>
{
	private const int NetDistanceSoundFrames = 3;

	[SerializeField] private AudioClipWithVolume[] buttonClicked;
	[SerializeField] private AudioClipWithVolume[] buttonHovered;
	[SerializeField] private AudioClipWithVolume[] eventSectorFinished;
	[SerializeField] private AudioClipWithVolume[] eventScoreHighRankingSector;
	[SerializeField] private AudioClipWithVolume[] enemyClockworkStab;
	[SerializeField] private AudioClipWithVolume[] enemyCoverJumperCreateCover;
	[SerializeField] private AudioClipWithVolume[] enemyNetbreakerCollisionWithWall;
	[SerializeField] private AudioClipWithVolume[] enemyNetbreakerReaction;
	[SerializeField] private AudioClipWithVolume[] enemySpikeyStarStab;
	[SerializeField] private AudioClipWithVolume[] enemyExplosion;
	[SerializeField] private AudioClipWithVolume[] enemyGhostlikeOn;
	[SerializeField] private AudioClipWithVolume[] enemyGhostlikeOff;
	[SerializeField] private AudioClipWithVolume[] enemyHiddenAppear;
	[SerializeField] private AudioClipWithVolume[] enemyHiddenDisappear;
	[SerializeField] private AudioClipWithVolume[] enemyMovementZigZagMove;
	[SerializeField] private AudioClipWithVolume[] enemyReplicatorReplicates;
	[SerializeField] private AudioClipWithVolume[] enemyShooterLoading;
	[SerializeField] private AudioClipWithVolume[] enemyShooterShooting;
	[SerializeField] private AudioClipWithVolume[] enemySwimmingArrowPush;
	[SerializeField] private AudioClipWithVolume[] enemyTeleporterAppear;
	[SerializeField] private AudioClipWithVolume[] enemyTeleporterVanish;
	[SerializeField] private AudioClipWithVolume[] explosionWarningFlashingStarts;
	[SerializeField] private AudioClipWithVolume[] explosionWarningFlashingTicks;
	[SerializeField] private AudioClipWithVolume[] playerNetClosesWithoutEntities;
	/// <summary>One clip per PlayerNet.DestroyedNetReason, in the enum's order.</summary>
	[SerializeField] private AudioClipWithVolume[] playerNetDestroyed;
	[SerializeField] private AudioClipWithVolume[] playerTookDamage;
	[SerializeField] private AudioClipWithVolume[] playerComboTimedOut;
	[SerializeField] private AudioClipWithVolume[] scoreStarNewAppeared;
	[SerializeField] private AudioClipWithVolume[] scoreStarPrefilledAppeared;
	/// <summary>Looped while the player takes damage.</summary>
	[SerializeField] private AudioClipWithVolume[] playerTakingDamage;
	/// <summary>Looped while the net's width changes; the clip is picked by the width.</summary>
	[SerializeField] private AudioClipWithVolume[] playerNetDistanceChanged;
	[SerializeField] private NamedChannel[] namedChannels;

	/// <summary>Every source made here, so they can be muted together.</summary>
	private readonly List<AudioSource> sources = new List<AudioSource>();
	private readonly List<AudioSource> temporarySources = new List<AudioSource>();
	/// <summary>Clip choice keeps off UnityEngine.Random, so sounds leave the game's seeded sequence alone.</summary>
	private readonly System.Random random = new System.Random();
	private Dictionary<string, NamedChannel> channels;
	private AudioSource damageSource;
	private AudioSource netDistanceSource;
	private int netDistanceChangedFrame;

	public void PlayButtonClicked() { Play(buttonClicked, -1, 0f); }
	public void PlayButtonHovered() { Play(buttonHovered, -1, 0f); }
	public void PlayEventSectorFinished() { Play(eventSectorFinished, -1, 0f); }
	/// <summary>Only placings that have a clip of their own (1 = first clip) are heard.</summary>
	public void PlayEventScoreHighRankingSector(int placingTotal) { if (eventScoreHighRankingSector != null && placingTotal <= eventScoreHighRankingSector.Length) { Play(eventScoreHighRankingSector, placingTotal - 1, 0f); } }
	public void PlayEnemyClockworkStab(float x) { Play(enemyClockworkStab, -1, ConvertPositionToPan(x)); }
	public void PlayEnemyCoverJumperCreateCover(float x) { Play(enemyCoverJumperCreateCover, -1, ConvertPositionToPan(x)); }
	public void PlayEnemyNetbreakerCollisionWithWall(float x) { Play(enemyNetbreakerCollisionWithWall, -1, ConvertPositionToPan(x)); }
	public void PlayEnemyNetbreakerReaction(float x) { Play(enemyNetbreakerReaction, -1, ConvertPositionToPan(x)); }
	public void PlayEnemySpikeyStarStab(float x) { Play(enemySpikeyStarStab, -1, ConvertPositionToPan(x)); }
	public void PlayEnemyExplosion(int sfxIndex, float x) { Play(enemyExplosion, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyGhostlikeOn(int sfxIndex, float x) { Play(enemyGhostlikeOn, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyGhostlikeOff(int sfxIndex, float x) { Play(enemyGhostlikeOff, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyHiddenAppear(int sfxIndex, float x) { Play(enemyHiddenAppear, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyHiddenDisappear(int sfxIndex, float x) { Play(enemyHiddenDisappear, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyMovementZigZagMove(int sfxIndex, float x) { Play(enemyMovementZigZagMove, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyReplicatorReplicates(int sfxIndex, float x) { Play(enemyReplicatorReplicates, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyShooterLoading(int sfxIndex, float x) { Play(enemyShooterLoading, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyShooterShooting(int sfxIndex, float x) { Play(enemyShooterShooting, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemySwimmingArrowPush(int sfxIndex, float x) { Play(enemySwimmingArrowPush, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyTeleporterAppear(int sfxIndex, float x) { Play(enemyTeleporterAppear, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayEnemyTeleporterVanish(int sfxIndex, float x) { Play(enemyTeleporterVanish, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayExplosionWarningFlashingStarts(int sfxIndex, float x) { Play(explosionWarningFlashingStarts, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayExplosionWarningFlashingTicks(int sfxIndex, float x) { Play(explosionWarningFlashingTicks, sfxIndex, ConvertPositionToPan(x)); }
	public void PlayPlayerNetClosesWithoutEntities(float x) { Play(playerNetClosesWithoutEntities, -1, ConvertPositionToPan(x)); }
	public void PlayPlayerNetDestroyed(PlayerNet.DestroyedNetReason reason, float x) { Play(playerNetDestroyed, (int)reason, ConvertPositionToPan(x)); }
	public void PlayPlayerTookDamage(float x) { Play(playerTookDamage, -1, ConvertPositionToPan(x)); }
	public void PlayerPlayerComboTimedOut(float x) { Play(playerComboTimedOut, -1, ConvertPositionToPan(x)); }
	/// <summary>The value (0 to 1, the star's place in its row) picks the clip.</summary>
	public void PlayScoreStarNewAppeared(float value) { Play(scoreStarNewAppeared, PercentIndex(scoreStarNewAppeared, value), 0f); }
	public void PlayScoreStarPrefilledAppeared(float value) { Play(scoreStarPrefilledAppeared, PercentIndex(scoreStarPrefilledAppeared, value), 0f); }

	public bool PlayerTakingDamage
	{
		set { Loop(ref damageSource, playerTakingDamage, 0, value); }
	}

	/// <summary>
	/// Called on each change of the net's width (from FixedUpdate), so the loop stops once no change
	/// came for a few frames.
	/// </summary>
	public void PlayerNetDistanceChanged(float distancePercent, float x)
	{
		netDistanceChangedFrame = Time.frameCount;
		Loop(ref netDistanceSource, playerNetDistanceChanged, PercentIndex(playerNetDistanceChanged, distancePercent), true);
		if (netDistanceSource != null)
		{
			netDistanceSource.pan = ConvertPositionToPan(x);
		}
	}

	public void RegisterForChannel(string channelName, NamedChannelEmitter emitter)
	{
		NamedChannel channel;
		if (Channels.TryGetValue(channelName, out channel))
		{
			channel.RegisterEmitter(emitter);
		}
	}

	public void UnregisterFromChannel(string channelName, NamedChannelEmitter emitter)
	{
		NamedChannel channel;
		if (Channels.TryGetValue(channelName, out channel))
		{
			channel.UnregisterEmitter(emitter);
		}
	}

	/// <summary>
	/// A looping source for the clip, not yet playing (a named channel starts and stops it).
	/// </summary>
	public AudioSource CreateAudioSource(AudioClipWithVolume clip)
	{
		AudioSource source = AddSource();
		source.clip = clip.Clip;
		source.volume = clip.Volume;
		source.loop = true;
		return source;
	}

	/// <summary>
	/// A source that is not playing now; it returns to the pool once stopped or finished.
	/// </summary>
	public AudioSource GetOrCreateTemporaryAudioSource()
	{
		foreach (AudioSource source in temporarySources)
		{
			if (!source.isPlaying)
			{
				return source;
			}
		}
		AudioSource created = AddSource();
		temporarySources.Add(created);
		return created;
	}

	public float ConvertPositionToPan(float worldX)
	{
		Rect rect = ScreenManager.Instance.Rect;
		return Mathf.Clamp((worldX - rect.center.x) / (rect.width / 2f), -1f, 1f);
	}

	/// <summary>
	/// Channels are set up on first use, since emitters can register before this Awake ran.
	/// </summary>
	private Dictionary<string, NamedChannel> Channels
	{
		get
		{
			if (channels == null)
			{
				channels = new Dictionary<string, NamedChannel>();
				foreach (NamedChannel channel in namedChannels)
				{
					channel.Initialize(this);
					channels[channel.Name] = channel;
				}
			}
			return channels;
		}
	}

	private void LateUpdate()
	{
		if (Time.frameCount - netDistanceChangedFrame > NetDistanceSoundFrames)
		{
			Loop(ref netDistanceSource, playerNetDistanceChanged, 0, false);
		}
		foreach (NamedChannel channel in Channels.Values)
		{
			channel.LateUpdate();
		}
		bool mute = !Settings.Instance.Sfx;
		foreach (AudioSource source in sources)
		{
			source.mute = mute;
		}
	}

	private AudioSource AddSource()
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.mute = !Settings.Instance.Sfx;
		sources.Add(source);
		return source;
	}

	/// <summary>
	/// Plays one clip of a kind once; gives the source, or null when nothing plays (sound off, no
	/// clips, an empty or disabled clip).
	/// </summary>
	private AudioSource Play(AudioClipWithVolume[] clips, int index, float pan)
	{
		if (clips.Length == 0 || !Settings.Instance.Sfx)
		{
			return null;
		}
		AudioClipWithVolume clip = clips[index < 0 ? random.Next(clips.Length) : Mathf.Min(index, clips.Length - 1)];
		if (clip == null || clip.Clip == null || !clip.Enabled)
		{
			return null;
		}
		AudioSource source = GetOrCreateTemporaryAudioSource();
		source.clip = clip.Clip;
		source.volume = clip.Volume;
		source.pan = pan;
		source.loop = false;
		source.Play();
		return source;
	}

	/// <summary>
	/// Starts or stops a looped sound; source holds it while it plays.
	/// </summary>
	private void Loop(ref AudioSource source, AudioClipWithVolume[] clips, int index, bool playing)
	{
		if (playing && source == null)
		{
			source = Play(clips, index, 0f);
			if (source != null)
			{
				source.loop = true;
			}
		}
		else if (!playing && source != null)
		{
			source.loop = false;
			source.Stop();
			source = null;
		}
	}

	private static int PercentIndex(AudioClipWithVolume[] clips, float percent)
	{
		return (int)(Mathf.Clamp01(percent) * (clips.Length - 1) + 0.5f);
	}
}
