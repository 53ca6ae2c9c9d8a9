/*
 * Runs the pause menu, which can resume on tap, restart after a confirmation popup, quit to the
 * main menu or open help. Score, Game and Popup are found by tag on first use. While help is open,
 * contentAlpha fades the menu out, and Back closes help before it will unpause.
 */
using UnityEngine;
using System.Collections;

public class PauseScreen : GuiScreen {
	private Score _scoring;
	private Game _game;
	private Popup _popup;
	
	public GuiScreen helpScreen;

	private bool showHelp = false;
	
	private float contentAlpha = 1;

	private bool isChallenge;

	public Score scoring {
		get {
			if (_scoring == null) { _scoring = Utils.GetComponentWithTag<Score>(); }
			return _scoring; 
		}
	}
	
	private Game game {
		get {
			if (_game == null) { _game = Utils.GetComponentWithTag<Game>(); }
			return _game; 
		}
	}
	private Popup popup {
		get { return _popup ?? (_popup = Utils.GetComponentWithTag<Popup>()); }
	}
	
	/// <summary>
	/// This is false while the popup waits for an answer, which disables the menu buttons behind
	/// it.
	/// </summary>
	private bool allowClick {
		get { return popup.state != Popup.State.WAITING; }
	}
	
	protected override void Initialize () {
		base.Initialize();

		isChallenge = ChallengeManager.activeChallenge != null;
	}

	protected override void OnReady () {
		enabled = false;
	}

	protected override void DrawGUI () {
		Color startColor = GUI.color;

		GUI.color = FadedColor(new Color(0, 0, 0, contentAlpha));
		GUIStyle style = GUIStyles.GetStyle("screen_title_score");
		GUI.Label(Master2D.Rectangle("PAUSE_TITLE"), translator.Translate("paused"), style);
		
		GUI.color = FadedColor(new Color(1, 1, 1, contentAlpha));
		style = GUIStyles.GetStyle("block_black");
		GUI.Label(Master2D.Rectangle("PAUSE_CONTINUE"), translator.Translate("resume_mobile"), style);

		// Outside challenges, the tap-to-resume area is drawn whenever restart was not pressed
		// this frame. In a challenge, the restart button is skipped and only the tap area is
		// drawn.
		if (!isChallenge && PelbevikButtonManager.Button(Master2D.Rectangle("PAUSE_RESTART"), translator.Translate("restart"), style, allowClick)) {
				StartCoroutine(AskRestart());
		} else {
			style = GUIStyles.GetStyle("blank");
			if (PelbevikButtonManager.Button(Master2D.Rectangle("PAUSE_TAP"), string.Empty, style, !showHelp && allowClick, ButtonType.DEFAULT)) {
				Back();
			}
		}
		
		GUIStyle buttonStyle = GUIStyles.GetStyle("button_green");
		if(PelbevikButtonManager.Button(Master2D.Rectangle("PAUSE_QUIT"), translator.Translate("_MainMenu"), buttonStyle, allowClick, ButtonType.DEFAULT)) {
			Quit();
		}

		if(PelbevikButtonManager.Button(Master2D.Rectangle("PAUSE_HELP"), translator.Translate("help"), buttonStyle, !showHelp && allowClick, ButtonType.DEFAULT)) {
			SetHelp(true);
		}

		GUI.color = startColor;
	}

	private IEnumerator AskRestart() {
		// Waits until the popup leaves its waiting state; cancelling leaves the game paused.
		yield return popup.Enable(translator.Translate("restart"), translator.Translate("restartConfirm"), Popup.Mode.DUAL_BUTTON);
		
		if (popup.state == Popup.State.CONFIRMED) {
			Restart();
		}
	}
	
	private void Restart() {
		// Back runs first so the pause is left before the game restarts.
		Back();

		game.Restart();
	}

	public override void Back () {
		base.Back();

		if (showHelp) {
			SetHelp(false);
		} else {
			game.Unpause();
		}
	}
	
	public void Quit () {
		RaceEvents.GeneralStateChanged(RaceEvents.EventType.GAME_QUIT);
		SceneLoader.LoadScene("_Load_MainMenu");
	}

	public void SetHelp (bool state) {
		showHelp = state;

		if (showHelp) {
			helpScreen.Enable();
			FadeOutContent();
		} else {
			helpScreen.Disable();
			FadeInContent();
		}
	}
	
	private void FadeInContent() {
		// The fade is started by name so that StopCoroutine with the same name can end a fade
		// still in progress.
		StopCoroutine("FadeContent");
		StartCoroutine("FadeContent", new FadeInfo(1, 0.5f));
	}
	
	private void FadeOutContent() {
		StopCoroutine("FadeContent");
		StartCoroutine("FadeContent", new FadeInfo(0, 0.5f));
	}
	
	private IEnumerator FadeContent(FadeInfo info) {
		// The fade starts from the current alpha, so reversing mid-fade continues smoothly, e.g.
		// from 0.4 up to 1 over 0.5 seconds. The final assignment lands exactly on the target.
		float start = contentAlpha;
		Timer timer = new Timer(info.duration, true);
		
		while (timer) {
			contentAlpha = Mathf.Lerp(start, info.targetValue, timer.progress);
			yield return null;
		}
		
		contentAlpha = info.targetValue;
	}
}
