/*
 * Starts a looping managed clip after startAfterSeconds, at the listener or at this object. It
 * then fades the volume from 0 up to volume over fadeDuration, passing each step through the
 * channel volume.
 */
using System.Collections;

using UnityEngine;

public class PlayAmbient : MonoBehaviour {
	public string soundID;
	public float startAfterSeconds;
	
	private ManagedClip sound;

	public bool playAtListener;

	public float volume = 1.0f;
	public float fadeDuration = 0.4f;
	
	private IEnumerator Start() {
		sound = ManagedAudio.GetClip(this.soundID);
		
		Timer delay = new Timer(startAfterSeconds, true);
		yield return delay.Wait();

		AudioSource aus = this.playAtListener ? sound.PlayLooping() : sound.PlayLooping(this.gameObject);
		Timer fade = new Timer(this.fadeDuration, true);
		float vol = 0;
		while (fade) {
			// With volume 0.8 and progress 0.5, this step sets 0.4 before the channel scaling.
			vol = Mathf.Lerp(0, volume, fade.progress);
			float vollie = Channels.VolumeForClip(sound, vol);
			aus.volume = vollie;

			yield return null;
		}
		// Sets the full volume once the timer has run out, since the last step may land short of it.
		aus.volume = Channels.VolumeForClip(sound, volume);
	}
	
	private void OnDrawGizmosSelected() {
		// sound is set only in Start, so nothing is drawn until the component has started.
		if (sound != null) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(transform.position, sound.minDistance);
			
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(transform.position, sound.maxDistance);
		}
	}
}
