/*
 * Fades the screen by drawing Utils.blankTexture over it in OnGUI at GUI depth -1000, tinted with
 * the static color and the current alpha. Its lazily created singleton survives scene loads. Every
 * fade goes through Fade, which stops any running fade and starts _Fade from the current alpha, so
 * a new call takes over mid-fade.
 */
using UnityEngine;
using System.Collections;

public class FaderOnGUI : MonoBehaviour {
	public const int FADE_DEPTH = -1000;
	public const float DEFAULT_TIME = 0.3f;

	public static Color color = Color.black;

	private static FaderOnGUI _instance = null;
	public static FaderOnGUI instance {
		get {
			if (_instance == null) {
				GameObject g = new GameObject("FaderOnGUI");
				_instance = g.AddComponent<FaderOnGUI>();
				DontDestroyOnLoad(g);
			}
			return _instance;
		}
	}
	
	private float _faderAlpha = 0f;
	public static bool fading { get; private set; }
	
	private float faderAlpha {
		get {
			return _faderAlpha;
		}
		set {
			_faderAlpha = value;
			// A zero alpha disables the component, so OnGUI stops drawing.
			enabled = _faderAlpha > 0f;
		}
	}

	public static void Clear () {
		// With zero duration the assignment after the loop sets the alpha directly.
		FadeTo(0f, 0f);
	}

	public static void Maxxed () {
		FadeTo(1f, 0f);
	}

	public static Coroutine FadeIn () {
		return FadeIn(DEFAULT_TIME);
	}
	public static Coroutine FadeIn (float time) {
		return FadeTo(0f, time);
	}
	public static Coroutine FadeOut () {
		return FadeOut(DEFAULT_TIME);
	}
	public static Coroutine FadeOut (float time) {
		return FadeTo(1f, time);
	}
	public static Coroutine FadeTo (float to, float time) {
		return instance.Fade(to, time);
	}

	private Coroutine Fade (float targetValue, float duration) {
		StopAllCoroutines();
		return StartCoroutine(_Fade(targetValue, duration));
	}
	IEnumerator _Fade (float targetAlpha, float time) {
		fading = true;
		float startAlpha = faderAlpha;
		Timer t = new Timer(time, true);
		while (t) {
			faderAlpha = Mathf.Lerp(startAlpha, targetAlpha, t.progress);
			yield return null;
		}
		faderAlpha = targetAlpha;
		fading = false;
	}
	
	
	protected void OnGUI () {
		// Extends 10 pixels beyond each screen edge so the edges are covered.
		Rect rect = new Rect(-10, -10, Screen.width+20, Screen.height+20);
		GUI.depth = FADE_DEPTH;
		GUI.color = new Color(color.r, color.g, color.b, faderAlpha);
		GUI.DrawTexture(rect, Utils.blankTexture);
	}
}
