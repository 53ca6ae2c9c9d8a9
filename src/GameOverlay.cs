/*
 * Fades a set of GUI screens and HUD icons in and out together, and uses its own enabled flag to
 * record whether the overlay is showing. Each fader wraps one element and turns FadeIn or FadeOut
 * into a FadeTo call at its maxAlpha or minAlpha. Enable and Disable start every fade at once and
 * then wait on them in turn. Each also stops the other's coroutine by name, so the latest call
 * wins.
 */
using UnityEngine;

/// Utility class for fade-in and fade-out of GUIScreens and HUDIcons
public class GameOverlay : MonoBehaviour {
	
	// A base class for any element to fade
	[System.Serializable]
	public abstract class BaseFader {
		public float maxAlpha = 1.0f;
		public float minAlpha = 0.0f;
		public float fadeDuration = 0.75f;
		public EasingType easing;
		
		protected BaseFader () {}
		
		public Coroutine FadeIn () {
			return FadeIn(fadeDuration, easing);
		}
		public Coroutine FadeIn (float duration) {
			// Overloads with a duration but no easing argument use EasingType.none; those without
			// either use the serialized fadeDuration and easing fields.
			return FadeIn(duration, EasingType.none);
		}
		public Coroutine FadeIn (float duration, EasingType ease) {
			return FadeTo( maxAlpha, duration, ease );
		}
		public Coroutine FadeOut () {
			return FadeOut(fadeDuration, easing);
		}
		public Coroutine FadeOut (float duration) {
			return FadeOut(duration, EasingType.none);
		}
		public Coroutine FadeOut (float duration, EasingType ease) {
			return FadeTo( minAlpha, duration, ease );
		}
		
		public Coroutine FadeTo (float targetValue, float duration) {
			return FadeTo(targetValue, duration, EasingType.none);
		}
		
		public abstract Coroutine FadeTo (float targetValue, float duration, EasingType ease);
	}
	
	// Fader for HUD icons
	[System.Serializable]
	public class HUDIconFader : BaseFader {
		public HUDIcon icon;
		public HUDIconFader () : base () {}
		
		public override Coroutine FadeTo (float targetValue, float duration, EasingType ease) {
			return icon.FadeTo(targetValue, duration, ease);
		}
	}
	
	// Fader for Gui Screens
	[System.Serializable]
	public class GuiScreenFader : BaseFader {
		public GuiScreen guiScreen;
		public GuiScreenFader () : base () {}
		
		public override Coroutine FadeTo (float targetValue, float duration, EasingType ease) {
			return guiScreen.FadeTo(targetValue, duration, ease);
		}
	}

	public bool autoFade = false;
	public HUDIconFader[] hudIcons = new HUDIconFader[0];
	public GuiScreenFader[] guiScreens = new GuiScreenFader[0];
	
	protected System.Collections.IEnumerator Start () {
		// Starts hidden and waits for level setup; with autoFade it then fades in by itself.
		enabled = false;
		yield return LevelInitialization.WaitUntilReady();
		if ( autoFade ) Enable();
	}
	
	public Coroutine Enable () {
		StopCoroutine("_Disable");
		return StartCoroutine("_Enable");
	}
	System.Collections.IEnumerator _Enable () {
		// Set before the fades start, so the overlay counts as shown for the whole fade-in.
		enabled = true;
		
		int i = 0;
		// The fades run in parallel; waiting on each in turn means the coroutine ends when the
		// slowest one finishes.
		Coroutine[] fades = new Coroutine[ guiScreens.Length + hudIcons.Length];
		
		foreach( GuiScreenFader elem in guiScreens )
			fades[i++] = elem.FadeIn();
		foreach( HUDIconFader elem in hudIcons )
			fades[i++] = elem.FadeIn();
		
		foreach( Coroutine fade in fades )
			yield return fade;
	}

	public Coroutine Disable () {
		StopCoroutine("_Enable");
		return StartCoroutine("_Disable");
	}
	System.Collections.IEnumerator _Disable () {
		int i = 0;
		Coroutine[] fades = new Coroutine[ guiScreens.Length + hudIcons.Length];
		
		foreach( GuiScreenFader elem in guiScreens )
			fades[i++] = elem.FadeOut();
		foreach( HUDIconFader elem in hudIcons )
			fades[i++] = elem.FadeOut();
		
		foreach( Coroutine fade in fades )
			yield return fade;
		
		// Cleared only after every fade-out completes, which is the condition WaitForDisable polls
		// for.
		enabled = false;
	}
	
	public Coroutine WaitForDisable () {
		return StartCoroutine ( _WaitForDisable() );
	}
	System.Collections.IEnumerator _WaitForDisable () {
		// Checks once per frame.
		while( enabled )
			yield return null;
	}
}
