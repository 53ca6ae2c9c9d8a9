/*
 * Builds the main menu scene. It adds a camera, then the help and settings screens, then the start
 * screen that is handed both of them. It also adds a help button that points at the start screen,
 * a popup, and a SetTimeScale that brings the time scale to 1 over half a second.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The main menu with its help and settings overlays; SetTimeScale puts the time scale back
	/// after a quit from the pause screen.
	/// </summary>
	static void BuildMainMenu()
	{
		AddCamera();

		MainHelpScreen help = Create("MainHelpScreen").AddComponent<MainHelpScreen>();
		help.guiDepth = 5;
		help.backgroundImage = Placeholder("help_background");
		help.mobile_steerIcon = Placeholder("help_mobile_steer");
		help.mobile_boostIcon = Placeholder("help_mobile_boost");
		help.web_steerIcon = Placeholder("help_web_steer");
		help.web_boostIcon = Placeholder("help_web_boost");

		SettingsScreen settings = Create("SettingsScreen").AddComponent<SettingsScreen>();
		settings.guiDepth = 5;
		settings.backgroundImage = Placeholder("settings_background");

		// The start screen draws at guiDepth 10, while the help and settings screens it holds use
		// 5.
		StartScreen start = Create("StartScreen").AddComponent<StartScreen>();
		start.guiDepth = 10;
		start.background = Placeholder("mainmenu_background");
		start.playButtonNormal = Placeholder("mainmenu_play");
		start.playButtonHover = Placeholder("mainmenu_play_hover");
		start.facebookIcon = Placeholder("facebook_icon");
		start.help = help;
		start.settings = settings;

		MainHelpButton helpButton = Create("MainHelpButton").AddComponent<MainHelpButton>();
		helpButton.guiDepth = 10;
		helpButton.startScreen = start;

		AddPopup();

		SetTimeScale timeScale = Create("SetTimeScale").AddComponent<SetTimeScale>();
		timeScale.fadeDuration = 0.5f;
		timeScale.targetTimeScale = 1f;
	}
}
