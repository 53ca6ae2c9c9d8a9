using System.Collections.Generic;
using UnityEngine;
using UnityHost;
using Xunit;
using static PlayerHost;

/// <summary>
/// The game's audio as its scenes join it: a ManagedAudio object registers the clips on their
/// channels, and the sounds and the music play through them.
/// </summary>
public class AudioTests
{
	public AudioTests()
	{
		NewProcess(NewPrefsFile());
		new GameObject("Main Camera").AddComponent<AudioListener>();
	}

	static AudioElement Sound(string id, string asset, float volume)
	{
		AudioElement sound = new AudioElement();
		sound.name = id;
		sound.clip = Host.CreateClip(asset, 2f);
		sound.baseVolume = volume;
		return sound;
	}

	/// <summary>
	/// The tagged object that registers the clips, set up before its Awake as a scene file has it.
	/// </summary>
	static void AddManagedAudio(params AudioElement[] clips)
	{
		Add<ManagedAudio>("Audio", audio => {
			audio.gameObject.tag = "ManagedAudio";
			audio.audioClips = new List<AudioElement>(clips);
		});
	}

	[Fact]
	public void ClipWhoseNameHoldsNoChannelPlaysOnTheSfxChannel()
	{
		AddManagedAudio(Sound("horn", "horn", 1f));
		Channels.SetVolumeForChannel("sfx", 0.5f);

		AudioSource source = ManagedAudio.GetClip("horn").PlayOnce();
		Assert.True(source.isPlaying);
		Assert.Equal(0.5f, source.volume, 0.001f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CrossfadeFadesTheOldTrackOutFromTheVolumeItPlaysAt()
	{
		AddManagedAudio(Sound("track_a", "music_a", 0.5f), Sound("track_b", "music_b", 0.5f));
		Music music = new GameObject("Music").AddComponent<Music>();
		music.CrossFadeMusic("track_a", 1f, 0.5f);
		Host.RunFor(1f);
		AudioSource a = ManagedAudio.GetClip("track_a").sources[0];
		Assert.Equal(0.5f, a.volume, 0.001f);

		music.CrossFadeMusic("track_b", 1f, 1f);
		Assert.Equal(0.5f, a.volume, 0.001f);
		Host.RunFor(0.5f);
		Assert.Equal(0.25f, a.volume, 0.001f);
		Assert.Equal(0.25f, ManagedAudio.GetClip("track_b").sources[0].volume, 0.001f);
	}
}
