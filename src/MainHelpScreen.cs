/*
 * Help screen for the main menu, with a button that closes it through Disable.
 */
using UnityEngine;

public class MainHelpScreen : HelpScreen {
	protected override void DrawGUI () {
		base.DrawGUI();

		if (PelbevikButtonManager.Button(Master2D.Rectangle("MAINMENU_PLAY"),
									 translator.Translate("_MainMenu"),
		                             GUIStyles.GetStyle("button_green"), ButtonType.DEFAULT)) {
			Disable();
		}
	}
}
