using UnityEngine;
using System.Collections;

public class Music : MonoBehaviour {
	
	/// <summary>
	/// The current clip we are playing.
	/// </summary>
	ManagedClip currentClip;
	
	/// <summary>
	/// The current audiosource.
	/// </summary>
	AudioSource currentSource;
	
	/// <summary>
	/// Whether we are currently running a state change.
	/// </summary>
	bool running;
	
	bool paused;
	
	public void TogglePause() {
		// Pause and Unpause do nothing when there is no source, so paused can stay unchanged.
		if(paused) {
			Unpause();
		}
		else {
			Pause();
		}
	}
	
	public void Pause() {
		if(currentSource == null) {
			return;
		}
		
		currentSource.Pause();
		paused = true;
	}
	
	public void Unpause() {
		if(currentSource == null) {
			return;
		}
		
		currentSource.Play();
		paused = false;
	}
	
	/// <summary>
	/// Stop current track and remove it from queue.
	/// </summary>
	public void Stop() {
		if(currentClip != null && currentSource != null) {
			currentClip.CleanUp(currentSource);
		}
	}
	
	/// <summary>
	/// Crossfades the current playing clip with a provided one.
	/// </summary>
	/// <param name='clipname'>
	/// The new clip.
	/// </param>
	/// <param name='volume'>
	/// The new clip's volume.
	/// </param>
	/// <param name='crossfadeDuration'>
	/// Crossfade duration.
	/// </param>
	public Coroutine CrossFadeMusic(string clipname, float volume, float crossfadeDuration) {
		return StartCoroutine(
			CrossfadeImpl(ManagedAudio.GetClip(clipname), volume, crossfadeDuration));
	}
	
	/// <summary>
	/// Fades the out currently playing music.
	/// </summary>
	/// <param name='crossfadeDuration'>
	/// Crossfade duration.
	/// </param>
	public Coroutine FadeOutAll(float crossfadeDuration){
		return StartCoroutine(
			CrossfadeImpl(null, 0, crossfadeDuration));
	}
	
	/// <summary>
	/// Fades to a specific volume for a specific amount of time.
	/// </summary>
	/// <param name='to'>
	/// Volume to fade to.
	/// </param>
	/// <param name='duration'>
	/// Fade duration.
	/// </param>
	public Coroutine Fade(float to, float duration) {
		return StartCoroutine(FadeImpl(to, duration));
	}
	
	IEnumerator FadeImpl(float to, float duration) {
		//As we may be faded before, wait for completition
		while(running) {
			yield return null;
		}
		
		//Start fading
		running = true;
		
		if(currentClip != null && currentSource != null) {
			currentClip.FadeVolumeFor(currentSource, to, duration);
		}
		
		//Wait for the duration to play new clip
		yield return new WaitForSeconds(duration);
		
		//We are done
		running = false;
		yield break;
	}
	
	IEnumerator CrossfadeImpl(ManagedClip newClip, float to, float duration) {
		//No concurrent crossfades!
		while(running) {
			yield return null;
		}
		
		running = true;
		
		//If the new clip is equal to the current clip just to a fade
		if(newClip == currentClip && currentClip != null && currentSource != null) {
			yield return currentClip.FadeVolumeFor(currentSource, to, duration);
		}
		else {
			//Else fade current clip to 0 and the new one to the target volume
			ManagedClip prevClip = currentClip;
			AudioSource prevSource = currentSource;
			
			currentClip = newClip;
			// Cleared first so that a null newClip (as from FadeOutAll) leaves no current source
			// behind.
			currentSource = null;
			
			if(currentClip != null) {
				currentSource = currentClip.PlayLooping(gameObject, true);
				//Initially set volume to 0 so we can fade in
				currentSource.volume = Channels.VolumeForClip(currentClip, 0);
				currentClip.FadeVolumeFor(currentSource, to, duration);
			}
			
			if(prevClip != null) {
				// The old source fades out over the same duration as the new one fades in, giving
				// an overlap of equal length.
				prevClip.FadeVolumeFor(prevSource, 0, duration);
			}
			
			//Wait for the duration to play new clip
			yield return new WaitForSeconds(duration);
			
			//Stop and clean up previous clip
			if(prevClip != null && prevSource != null) {
				// Cleanup happens only after the wait, so the old source keeps playing until its
				// fade is over.
				prevClip.CleanUp(prevSource);
			}
		}
		
		//Unblock
		running = false;
		yield break;
	}
}
