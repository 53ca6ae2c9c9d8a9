using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// a single audio channel (music, sfx, int) and the clips assigned to it
public class ChannelData : Channel {

	public List<ManagedAudioSet> clips;
	
	private float volume;
	private string _name = string.Empty;

	public ChannelData(string n) {
		_name = n;
		clips = new List<ManagedAudioSet>();
		masterVolume = 1.0f;
	}
	
	public float masterVolume {
		get { return volume; }
		set { volume = value;  }
	}
	
	public string name {
		get { return _name; }
	}
	
	public ManagedAudioSet this [int index] {
		get { return clips[index]; }
	}
	
	public int Count {
		get { return clips.Count; }
	}
	
	public void Add(ManagedAudioSet clip) { clips.Add(clip); }
	public void Remove(ManagedAudioSet clip) { clips.Remove(clip); }
	
	public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration) {
		// No source means no coroutine is started and null is returned.
		if (aus == null) return null;
		// The source's volume already holds the global, channel and clip volumes, so the fade starts
		// from what is left of it once they are taken out; a silent source fades from 0.
		float full = Channels.VolumeForClip(mas, mas.desiredVolume);
		return Coroutines.Run(Fade(mas, aus, full > 0 ? aus.volume / full : 0, tgt, duration));
	}
	public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration) {
		return Coroutines.Run(Fade(mas, aus, src, tgt, duration));
	}
	
	/// <summary>
	/// The fade factor multiplies the global, channel and clip volumes rather than replacing them.
	/// For example, global 0.5, channel 0.8, desired 1, lerp 0→1 at progress 0.5 gives 0.5 × 0.8 ×
	/// 1 × 0.5 = 0.2. If the source is destroyed, the fade stops.
	/// </summary>
	private IEnumerator Fade(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration) {
		var timer = new Timer(duration);
		while (timer) {
			if (aus) aus.volume = Channels.globalVolume * masterVolume * mas.desiredVolume * Mathf.Lerp(src, tgt, timer.progress);
			else yield break;
			yield return null;
		}
		// Set the exact end value, since the last loop frame may land short of progress 1.
		if (aus) aus.volume = Channels.globalVolume * masterVolume * mas.desiredVolume * tgt;
	}
	
	/// <summary>
	/// Writes the unfaded product, so any fade factor on these sources is not kept.
	/// </summary>
	public void Update(ManagedAudioSet mas) {
		foreach (var src in mas.sources) {
			if (src) {
				src.volume = Channels.globalVolume * masterVolume * mas.desiredVolume;
			}
		}
	}
	
	public void Update() {
		foreach (ManagedAudioSet mas in clips)
			Update(mas);
	}
	
}
