/*
 * Contract for audio sources sharing a clip, a desired volume and a channel.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ManagedAudioSet
{
	List<AudioSource> sources { get; }
	float desiredVolume { get; set; }
	AudioClip clip { get; }
	Channel channel { get; set; }
}
