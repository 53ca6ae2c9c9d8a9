/*
 * Shows a modal dialog over a dimmed screen, with a title, text and zero, one or two buttons. A
 * caller starts it with Enable and can yield on the returned coroutine, which ends when state
 * leaves WAITING. The buttons set CONFIRMED or CANCELLED through Disable, for the caller to read
 * from state. Changes of title, text or mode cross-fade the text through _SetContent and FadeText.
 */
using UnityEngine;
using System.Collections;

public class Popup : GuiScreen {
	public enum Mode {
		DUAL_BUTTON, SINGLE_BUTTON, TEXT_ONLY
	}

	public enum State {
		IDLE, WAITING, CONFIRMED, CANCELLED
	}

	/// <summary>
	/// The arguments are bundled because a coroutine started by name accepts a single parameter.
	/// </summary>
	private struct ContentInfo {
		public string title;
		public string text;
		public Mode mode;
		
		public ContentInfo (string title, string text, Mode mode) {
			this.title = title;
			this.text = text;
			this.mode = mode;
		}
	}

	public Texture2D header;
	public Texture2D center;
	public Texture2D footer;
	public float backgroundOpacity = 0.9f;
	public float fadeDuration = 0.4f;

	private float textAlpha = 1;

	public State state {
		get;
		private set;
	}
	
	public Mode mode {
		get;
		private set;
	}

	public string title {
		get;
		private set;
	}

	public string text {
		get;
		private set;
	}
	
	protected override void DrawGUI () {
		Color startColor = GUI.color;

		// This is clamped each frame, so an inspector value outside 0 to 1 still gives a valid
		// alpha.
		backgroundOpacity = Mathf.Clamp01(backgroundOpacity);

		GUI.color = FadedColor(new Color(1, 1, 1, backgroundOpacity));
		GUI.DrawTexture(Master2D.screenRect, Utils.blankTexture);
		GUI.color = startColor;

		GUI.DrawTexture(Master2D.Rectangle("POPUP_BG", 0, 0), header);
		GUI.DrawTexture(Master2D.Rectangle("POPUP_BG", 0, 1), center);
		GUI.DrawTexture(Master2D.Rectangle("POPUP_BG", 0, 2), footer);

		GUI.color = FadedColor(new Color(1, 1, 1, textAlpha));

		GUIStyle popupTitleStyle = GUIStyles.GetStyle("popup_title");
		GUI.Label(Master2D.Rectangle("POPUP_TITLE"), title, popupTitleStyle);

		GUIStyle popupTextStyle = GUIStyles.GetStyle("popup_text");
		TextAnchor originalAlignment = popupTextStyle.alignment;
		popupTextStyle.alignment = TextAnchor.MiddleCenter;
		GUI.Label(Master2D.Rectangle("POPUP_TEXT"), text, popupTextStyle);
		popupTextStyle.alignment = originalAlignment;
		
		// TEXT_ONLY draws no button, so that popup closes only through Disable called from code.
		if (mode != Mode.TEXT_ONLY) {
			GUIStyle buttonStyle = GUIStyles.GetStyle("button_green");
			string confirmText = mode == Mode.DUAL_BUTTON ? "popup_confirm" : "popup_close";
			if (PelbevikButtonManager.Button(Master2D.Rectangle("POPUP_CONFIRM"), translator.Translate(confirmText), buttonStyle, ButtonType.DEFAULT)) {
				Disable(State.CONFIRMED);
			}
		}
		
		if (mode == Mode.DUAL_BUTTON) {
			if (PelbevikButtonManager.Button(Master2D.Rectangle("POPUP_CANCEL"), translator.Translate("popup_cancel"), GUIStyles.GetStyle("button_green"), ButtonType.DEFAULT)) {
				Disable(State.CANCELLED);
			}
		}

		GUI.color = startColor;
	}

	private new Coroutine Enable () {
		return null;
	}

	public new Coroutine Enable (string title, string text) {
		return Enable(title, text, Mode.SINGLE_BUTTON);
	}

	/// <summary>
	/// State and mode are set only when no popup is waiting. A second call while waiting swaps the
	/// content in place and returns a new wait on the same answer.
	/// </summary>
	public new Coroutine Enable (string title, string text, Mode mode) {
		if (state != State.WAITING) {
			state = State.WAITING;
			this.mode = mode;
		}
		FadeIn(fadeDuration);
		SetContent(title.ToUpper(), text, mode);

		return WaitForDisable();
	}

	public new Coroutine Disable () {
		return Disable(State.CANCELLED);
	}

	/// <summary>
	/// State is set before the fade so a pending _WaitForDisable ends at once; clearing the content
	/// fades the old text out.
	/// </summary>
	private new Coroutine Disable (State state) {
		this.state = state;
		SetContent(string.Empty, string.Empty);
		return FadeOut(fadeDuration);
	}

	public Coroutine WaitForDisable () {
		return StartCoroutine(_WaitForDisable());
	}

	private IEnumerator _WaitForDisable () {
		while (state == State.WAITING) {
			yield return null;
		}
	}

	private new Coroutine SetContent (string title, string text) {
		return SetContent(title, text, mode);
	}

	private Coroutine SetContent (string title, string text, Mode mode) {
		StopCoroutine("_SetContent");
		return StartCoroutine("_SetContent", new ContentInfo(title, text, mode));
	}

	/// <summary>
	/// When anything differs, the text fades to 0 over half of fadeDuration, the new content is
	/// swapped in, then it fades back to 1 over the other half, e.g. 0.2 seconds each for 0.4.
	/// Unchanged content only fades in.
	/// </summary>
	private IEnumerator _SetContent (ContentInfo info) {
		StopCoroutine("FadeText");
		if (this.title != info.title || this.text != info.text || this.mode != info.mode) {
			yield return StartCoroutine("FadeText", new FadeInfo(0, 0.5f * fadeDuration));
			this.title = info.title;
			this.text = info.text;
			this.mode = info.mode;
		}
		yield return StartCoroutine("FadeText", new FadeInfo(1, 0.5f * fadeDuration));
	}

	private IEnumerator FadeText (FadeInfo info) {
		float start = textAlpha;
		Timer t = new Timer(info.duration, true);

		while (t) {
			textAlpha = Mathf.Lerp(start, info.targetValue, t.progress);
			yield return null;
		}

		textAlpha = info.targetValue;
	}
}
