/*
 * Help shown from the pause menu; its close button goes through pauseScreen.SetHelp(false) so the
 * pause content fades back in.
 */
using UnityEngine;

public class PauseHelpScreen : HelpScreen {
	public PauseScreen pauseScreen;


	protected override void DrawGUI () {
		base.DrawGUI();

		if (PelbevikButtonManager.Button(Master2D.Rectangle("PAUSE_HELP"),
		                                              translator.Translate("popup_close"),
		                                              GUIStyles.GetStyle("button_green"), ButtonType.DEFAULT)) {
			pauseScreen.SetHelp(false);
		}
	}
}
