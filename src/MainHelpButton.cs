/*
 * Shows the start screen's help button, which opens its help view. A coroutine polls
 * startScreen.locked each frame and calls Disable or Enable only when the lock changes.
 */
using UnityEngine;
using System.Collections;

public class MainHelpButton : GuiScreen {
	public StartScreen startScreen;

	private bool wasLocked = false;
	
	protected override void OnReady() {
		base.OnReady();
		StartCoroutine(CheckState());
		FadeIn();
	}

	private IEnumerator CheckState () {
		while (true) {
			if (startScreen.locked && !wasLocked) {
				Disable();
			} else if (!startScreen.locked && wasLocked) {
				Enable();
			}
			
			wasLocked = startScreen.locked;
			yield return null;
		}
	}

	protected override void DrawGUI() {
		if(PelbevikButtonManager.Button(Master2D.Rectangle("INTERFACE_BACK"), translator.Translate("help"), GUIStyles.GetStyle("button_back"), !startScreen.locked, ButtonType.DEFAULT)) {
			startScreen.ViewHelp();
		}
	}
}
