/*
 * Plays one clip through a single audio source shared by many emitters. Initialize must run first,
 * registering emitters starts and stops playback, and LateUpdate mixes their volume and pan each
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NamedChannel {
  public string Name {
    get { return name; }
  }
  
  private bool Active {
    get { return audioSource != null; }
  }
  
  public void Initialize(SfxManager sfxManager) {
    // With no enabled clip, no source is created and the channel stays inactive, so emitter calls
    // and LateUpdate do nothing.
    if (audioClip.Clip == null || !audioClip.Enabled) { return; }
    audioSource = sfxManager.CreateAudioSource(audioClip);
    emitters = new List<NamedChannelEmitter>();
  }
  
  public void LateUpdate() {
    if (!Active) { return; }
    float newVol = 0.0f;
    float newPan = 0.0f;
    foreach (NamedChannelEmitter emitter in emitters) {
      // Volume follows the loudest emitter while pan is their mean; for example, volumes 0.3 and
      // 0.8 with pans -1 and 0.5 give 0.8 and -0.25.
      newVol = Mathf.Max(newVol, emitter.VolumePercent);
      newPan += emitter.Pan;
    }
    if (emitters.Count > 0) { newPan /= emitters.Count; }
    audioSource.volume = audioClip.Volume * newVol;
    audioSource.pan = newPan;
  }
  
  public void RegisterEmitter(NamedChannelEmitter emitter) {
    if (!Active) { return; }
    emitters.Add(emitter);
    if (emitters.Count == 1) {
      audioSource.Play();
      // Starts silent until the next LateUpdate sets the mixed volume.
      audioSource.volume = 0.0f;
    }
  }
  
  public void UnregisterEmitter(NamedChannelEmitter emitter) {
    if (!Active) { return; }
    emitters.Remove(emitter);
    if (emitters.Count == 0) {
      audioSource.Stop();
    }
  }
  
  public bool Mute {
    get {
      return audioSource.mute;
    } set {
      audioSource.mute = value;
    }
  }

  [SerializeField]
  private string name;
  [SerializeField]
  private AudioClipWithVolume audioClip;

  private List<NamedChannelEmitter> emitters;
  private AudioSource audioSource;
}
