/*
 * Contract for an audio channel that holds ManagedAudioSet entries under a master volume, updates
 * them, and fades a single source toward a target volume.
 */
using UnityEngine;

public interface Channel
{
	float masterVolume { get; set; }	
	string name { get; }
	void Add(ManagedAudioSet clip);
	void Remove(ManagedAudioSet clip);
	void Update();
	void Update(ManagedAudioSet clip);
	Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration);
	Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration);
}
