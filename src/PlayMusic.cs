/*
 * Once level initialization is ready, crossfades the Music component tagged "Music" to playTrack.
 * An empty playTrack does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayMusic : MonoBehaviour {
	
	public string playTrack;
	
	public float volume = 1;
	
	public float fadeDruation = 1;
	
	IEnumerator Start () {
		yield return LevelInitialization.WaitUntilReady();
		
		if(!string.IsNullOrEmpty(playTrack)) {
			Music m = Utils.GetComponentWithTag<Music>("Music");
			m.CrossFadeMusic(playTrack, volume, fadeDruation);
		}
	}
}
