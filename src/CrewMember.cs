/*
 * Plays one pit-stop animation for a spawned crew member at a scaled speed, then destroys that
 * crew member's object. Pitstop starts the animation coroutine plus a walk-sound coroutine that
 * loops while active is true. The Coroutine it returns lets a caller wait until the animation is
 * done. A second call while one is running returns null and changes nothing.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AnimationProperties))]
public class CrewMember : MonoBehaviour {
	
	public string anim_pitStop = "pitstop";
	
	private Animation _anim;
	private Animation anim { get { if (_anim == null) _anim = GetComponentInChildren<Animation>(); return _anim; } }
	
	public string sound_walk;
	public string[] sound_tool;
	
	public Transform soundPosition;
	
	private float speedMultiplier;
	
	private bool active;
	
	public Coroutine Pitstop(float speedMultiplier) {
			
		if (active) {
			return null;
		}
		
		active = true;
		
		this.speedMultiplier = speedMultiplier;
		
		StartCoroutine(DoWalkSound());
		return StartCoroutine( DoPitstop() );
	}
	
	private IEnumerator DoPitstop() {
		
		anim[anim_pitStop].speed *= speedMultiplier;
		anim.Play(anim_pitStop);
		
		// normalizedTime reaches 1 when the clip has played through at the scaled speed, e.g. a 2
		// s clip with multiplier 2 ends after about 1 s.
		while (anim[anim_pitStop].normalizedTime < 1f) {
			yield return null;
		}

		active = false;

		// Remove stops the walk-sound coroutine along with this one before the object is
		// destroyed.
		Remove();
	}

	void Remove() {
		StopAllCoroutines();
		Destroy(gameObject);
	}
	
	#region WalkingSound
	
	private bool walking;
	
	private IEnumerator DoWalkSound() {
		
		// An empty sound name means this crew member walks silently.
		if (sound_walk == string.Empty) {
			yield break;
		}
		
		var clip = ManagedAudio.GetClip(this.sound_walk);
		if (clip == null) {
			yield break;
		}
		
		var source = clip.PlayLooping(soundPosition.gameObject);
		if (source == null) {
			yield break;
		}
		
		StartWalk();
		
		while (active) {
			
			// Each frame the looping source is resumed or paused so that it follows the walking
			// flag.
			if (walking && !source.isPlaying) {
				source.Play();
			}
			
			if (!walking && source.isPlaying) {
				source.Pause();
			}
			
			yield return null;
		}
		 
		EndWalk();
	}
	
	private void StartWalk() {
		walking = true;
	}
	
	private void EndWalk() {
		walking = false;
	}
	
	#endregion
	
	#region ToolSound
	
	private void UseTool() {
		
		if ((sound_tool != null) && sound_tool.Length > 0) {
		
			var clip = ManagedAudio.GetClip(Utils.PickRandom<string>(sound_tool));
			
			if (clip != null) {
				clip.PlayOnce(soundPosition.position);
			}
		}
	}
	
	#endregion
	
}
