/*
 * Holds a static map of named channels, seeded with music, sfx and int, and scales each set's
 * volume by a global volume and a per-channel volume. Register picks a set's channel from its clip
 * name, and VolumeForClip and Update read that channel, so they need a registered set. Volume
 * changes, whether direct or faded, are pushed to the sources at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Channels {

	private static Dictionary<string, Channel> channelMap;
	
	static Channels() {
		channelMap = new Dictionary<string, Channel>();
		AddChannel("music");
		AddChannel("sfx");
		AddChannel("int");
	}
	
	private static float _globalVolume = 1.0f;	
	public static float globalVolume {
		get { return _globalVolume; }
		set { 
			_globalVolume = value;
			UpdateChannels();
		}
	}	
	
	public static Channel GetChannel(string name) { return channelMap[name]; }
	/// <summary>
	/// Dictionary.Add throws if the name is already a channel.
	/// </summary>
	public static void AddChannel(string channel) { channelMap.Add(channel, new ChannelData(channel)); }

	/// <summary>
	/// Matches by substring, so a clip named "sfx_door" lands on sfx; if several keys occur in the
	/// name, the first one the enumeration meets wins.
	/// </summary>
	public static Channel GetChannelFromClipName(string name) {	
		foreach (var kv in channelMap) {
			if (name.IndexOf(kv.Key) >= 0)
				return kv.Value;
		}
		// we failed to autoguess a channel for this clip.		
		Debug.LogError(name + "  is not recognized as Audio channel");
		return null;
	} 
	
	/// <summary>
	/// Clips without an AudioClip get no channel and are not tracked. A clip whose name holds no
	/// channel key goes on sfx.
	/// </summary>
	public static void Register(ManagedAudioSet mc) {
		if (mc.clip != null) {
			var channel = GetChannelFromClipName(mc.clip.name) ?? GetChannel("sfx");
			channel.Add(mc);
			mc.channel = channel;
		}
	}
	public static void Unregister(ManagedAudioSet mc) 
	{ if (mc.clip != null)
		mc.channel.Remove(mc); }
	public static Dictionary<string, Channel>.KeyCollection GetChannelNames() 
	{ return channelMap.Keys; }
	/// <summary>
	/// With global 0.5, channel 0.8 and desired 1 this gives 0.4.
	/// </summary>
	public static float VolumeForClip(ManagedAudioSet mc, float desired) 
	{ return globalVolume * mc.channel.masterVolume * desired; }
	
	public static void SetVolumeForChannel(string channel, float volume) { 
		var c = channelMap[channel];
		SetVolumeForChannel(c, volume);
	}
	
	/// <summary>
	/// Update rewrites the volume of each source in the channel, so the change is heard at once.
	/// </summary>
	public static void SetVolumeForChannel(Channel c, float volume) { 
		c.masterVolume = volume;			
		c.Update();	
	}	
	
	/// <summary>
	/// Unlike GetChannel, an unknown name logs and returns 0 instead of throwing.
	/// </summary>
	public static float GetVolumeForChannel(string channel) { 
		if (!channelMap.ContainsKey(channel)) {
			Debug.Log("Channel '"+channel+"' does not exist!");
			return 0;
		}
		return channelMap[channel].masterVolume;
	}
	
	public static void FadeVolumeForChannel(string channel, float toVolume, float duration) { 
		Coroutines.Run(FadeChannel(channelMap[channel], toVolume, duration));
	}

	private static IEnumerator FadeChannel(Channel c, float toVolume, float duration) {
		var t = new Timer(duration, true);
		var src = c.masterVolume;
		while (t) {
			SetVolumeForChannel(c, Mathf.Lerp(src, toVolume, t.progress));
			yield return null;
		}
		// Sets the exact target after the loop, since the last frame's progress may stop short of
		// 1.
		SetVolumeForChannel(c, toVolume);
	}

	public static void Update(ManagedAudioSet mas) { mas.channel.Update(mas); }
	
	private static void UpdateChannels() {
		foreach (var channel in channelMap.Values) {
			channel.Update();
		}
	}
}
