/*
 * Base for OnGUI elements that fade: subclasses draw in DrawGUI while GUI.color carries the
 * element's alpha. Start begins _Start, which zeroes the alpha and waits for level initialization
 * and the translator before calling OnReady. Initialize runs in the same Start call, before those
 * waits finish. Every FadeIn/FadeOut/FadeTo overload ends in FadeTo, which restarts the single
 * coroutine named Fade.
 */
using UnityEngine;
using System.Collections;

public abstract class FadableGuiElement : MonoBehaviour {
	public struct FadeInfo {
		public float targetValue;
		public float duration;
		public EasingType ease;
		
		public FadeInfo (float targetValue, float duration) : this(targetValue, duration, EasingType.none) {}
		public FadeInfo (float targetValue, float duration, EasingType ease) {
			this.targetValue = targetValue;
			this.duration = duration;
			this.ease = ease;
		}
	}
	
	public int guiDepth;

	private float _guiAlpha = 0f;
	public float guiAlpha {
		get {
			return _guiAlpha;
		}
		private set {
			_guiAlpha = value;
			// Ties the component's enabled state to visibility, so OnGUI stops running while the
			// alpha is 0 or below.
			enabled = _guiAlpha > 0f;
		}
	}
	
	private float maxAlpha = 1f;
	
	protected void Start () {
		// StartCoroutine runs _Start up to its first yield at once, so the alpha is already 0 when
		// Initialize runs.
		StartCoroutine(_Start());
		Initialize();
	}
	
	protected virtual void Initialize () {}
	
	private IEnumerator _Start () {
		guiAlpha = 0f;
		yield return LevelInitialization.WaitUntilReady();
		yield return Localization.WaitForTranslator();
		OnReady();
	}
	
	protected void OnGUI () {
		GUI.depth = guiDepth;
		GUI.color = FadedColor(Color.white);
		DrawGUI();
	}
	
	protected virtual void OnReady () {}
	protected virtual void DrawGUI () {}

	public Coroutine FadeIn () {
		return FadeIn(0.75f);
	}
	public Coroutine FadeIn (float duration) {
		return FadeIn(duration, EasingType.none);
	}
	public Coroutine FadeIn (float duration, EasingType ease) {
		return FadeTo(1f, duration, ease);
	}
	
	public Coroutine FadeOut () {
		return FadeOut(0.5f);
	}
	public Coroutine FadeOut (float duration) {
		return FadeOut(duration, EasingType.none);
	}
	public Coroutine FadeOut (float duration, EasingType ease) {
		return FadeTo(0f, duration, ease);
	}

	public Coroutine FadeTo (float targetValue, float duration) {
		return FadeTo(targetValue, duration, EasingType.none);
	}
	public Coroutine FadeTo (float targetValue, float duration, EasingType ease) {
		// Stopping by name matches the string-based start on the next line, so a new fade replaces
		// one still running.
		StopCoroutine("Fade");
		return StartCoroutine("Fade", new FadeInfo(targetValue * maxAlpha, duration, ease));
	}
	
	IEnumerator Fade (FadeInfo info) {
		// Fades begin from the current alpha, so an interrupted fade continues smoothly toward the
		// new target.
		float start = guiAlpha;
		Timer timer = new Timer(info.duration, true);
		EasingFunction e = EasingFunction.Create(info.ease);
		// Without an easing function, progress is used linearly.
		if (e == null) {
			while (timer) {
				guiAlpha = Mathf.Lerp(start, info.targetValue, timer.progress);
				yield return null;
			}
		} else {
			while (timer) {
				float t = e.Ease(timer.progress);
				guiAlpha = Mathf.Lerp(start, info.targetValue, t);
				yield return null;
			}
		}
		// Sets the exact target after the loop, whatever progress the last frame reached.
		guiAlpha = info.targetValue;
	}

	public Color FadedColor (Color c) {
		// Example: with guiAlpha 0.5, a color with alpha 0.8 comes back with alpha 0.4.
		c.a *= guiAlpha;
		return c;
	}
}
