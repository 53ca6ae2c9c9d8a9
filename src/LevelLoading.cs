/*
 * Shows a logo and rotating localized hints, then starts loading the chosen level asynchronously.
 * Start waits for level setup and the translator, sets initalized so OnGUI begins drawing, and
 * shows the first hint. After initalWait it hands the scene name to SceneLoader. SwitchHint and
 * WaitAndSwitch call each other, so the hint is replaced every timePerHint seconds.
 */
using UnityEngine;
using System.Collections;

public class LevelLoading : MonoBehaviour {
	public bool debug = false;

	public Texture2D logo;
	public ThreadPriority levelLoadingPriority = ThreadPriority.Normal;
	public float initalWait = 0.5f;
	public int numberOfHints = 6;
	public float timePerHint = 5.0f;
	public TextAnchor hintAlignment = TextAnchor.MiddleCenter;

	private Translator translator;

	private readonly string elem_logo = "LOGO";
	private readonly string elem_hint_text = "HINT_TEXT";
	private readonly string elem_hint_background = "HINT_BACKGROUND";
	private readonly string elem_hint_title = "HINT_TITLE";
	private readonly string elem_hint_line = "HINT_LINE";
	private readonly string elem_loading = "LOADING";
	private readonly string style_text = "text_grey";
	private readonly string hint_prefix = "hint_";
	private readonly string suffix_mobile = "_mobile";
	private readonly string suffix_web = "_web";
	private readonly string localizationSubject = "localization";

	private string hint;
	private GUIStyle style;
	private bool initalized = false;

	private int hintIndex = -1;

	/// <summary>
	/// Time scale is reset to 1 because the WaitForSeconds calls here run on scaled time and would
	/// never finish at 0.
	/// </summary>
	private void Awake () {
		Time.timeScale = 1;
		Application.backgroundLoadingPriority = levelLoadingPriority;
	}

	private IEnumerator Start () {
		// Minus one, the never-sleep value, keeps the screen from dimming while the level loads.
		Screen.sleepTimeout = -1;
		translator = Localization.GetTranslator(localizationSubject);

		yield return LevelInitialization.WaitUntilReady();
		yield return Localization.WaitForTranslator();

		FaderOnGUI.Clear();
		initalized = true;
		style = GetStyle();
		
		SwitchHint();

		string scene = LevelSelection.selectedLevel == null ? "_Level_City" : LevelSelection.selectedLevel.name;
		
		yield return new WaitForSeconds(initalWait);
		
		if (!debug) {
			SceneLoader.LoadSceneAsync(scene);
		}
	}

	/// <summary>
	/// This is a copy, so the alignment changes made here and in OnGUI leave the style returned by
	/// GUIStyles unchanged.
	/// </summary>
	private GUIStyle GetStyle () {
		return new GUIStyle(GUIStyles.GetStyle(style_text)) {
			alignment = hintAlignment
		};
	}

	/// <summary>
	/// A negative index means no hint has been shown yet, so any of 0 to numberOfHints - 1 is
	/// drawn; Random.Range excludes its integer upper bound. Later calls pass the previous index to
	/// Utils.PickRandomNotSame.
	/// </summary>
	private int GetRandomHintIndex (int lastIndex) {
		if (lastIndex < 0) {
			return Random.Range(0, numberOfHints);
		} else {
			return Utils.PickRandomNotSame(0, numberOfHints - 1, lastIndex);
		}
	}

	private void SwitchHint () {
		string suffix = suffix_mobile;
		hintIndex = GetRandomHintIndex(hintIndex);
		// Keys join prefix, index and suffix, e.g. index 3 gives hint_3_mobile.
		hint = translator.Translate(hint_prefix + hintIndex + suffix);
		StartCoroutine(WaitAndSwitch(timePerHint));
	}

	private IEnumerator WaitAndSwitch (float time) {
		yield return new WaitForSeconds(time);

		SwitchHint();
	}

	public void OnGUI () {
		if (!initalized) {
			return;
		}

		GUI.DrawTexture(Master2D.Rectangle(elem_logo), logo);

		GUI.Label(Master2D.Rectangle(elem_hint_background), string.Empty, GUIStyles.GetStyle("inset_background"));
		GUI.Label(Master2D.Rectangle(elem_hint_background), string.Empty, GUIStyles.GetStyle("inset_border"));

		GUI.Label(Master2D.Rectangle(elem_hint_title), translator.Translate("hint"), GUIStyles.GetStyle("screen_title"));
		GUI.color = Globals.lineColor;
		GUI.DrawTexture(Master2D.Rectangle(elem_hint_line), Utils.blankTexture);
		GUI.color = Color.white;

		GUI.Label(Master2D.Rectangle(elem_hint_text), hint, style);

		TextAnchor ora = style.alignment;
		style.alignment = TextAnchor.MiddleLeft;
		Rect rect = Master2D.Rectangle(elem_loading);
		string lText = translator.Translate("loading");
		// Width is measured before the dots are added, and the rect is shifted to centre that base
		// text, so the dots extend it rightwards without moving the word.
		float width = style.CalcSize(new GUIContent(lText)).x;
		// Time.time % 4 runs from 0 to just under 4, so the loop adds no dots below 1, then one,
		// two or three, e.g. two at 2.5.
		for (int i = 1; i < Time.time % 4; i++) {
			lText += ".";
		}
		rect.x += rect.width / 2 - (width / 2);
		GUI.Label(rect, lText, style);
		style.alignment = ora;
	}
}
