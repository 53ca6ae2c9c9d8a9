/*
 * Shows the settings panel, with on and off toggles for music and sound effects and a button that
 * closes it. Initialize reads both stored flags, which default to on. SetMusic and SetSound apply
 * a choice by fading the matching audio channel to full or silent over 0.2 seconds and writing the
 * flag back.
 */
using UnityEngine;

public class SettingsScreen : GuiScreen {
	public Texture2D backgroundImage;
	public float backgroundOpacity = 0.9f;
	
	private bool visible;
	
	private bool music;
	private bool sound;
	
	protected override void Initialize ()
	{
		base.Initialize ();
		
		// Applying the stored values here also writes them straight back and sets the channel
		// volumes.
		SetMusic(EncryptedPrefs.GetBool("st_music", true));
		SetSound(EncryptedPrefs.GetBool("st_sfx", true));
	}
	
	protected override void DrawGUI() {
		Color GUIColor = GUI.color;

		if (backgroundImage != null) {		
			GUI.color = FadedColor(new Color(1, 1, 1, backgroundOpacity));
			GUI.DrawTexture(Master2D.screenRect, backgroundImage);
			GUI.color = GUIColor;
		}
		
		GUIStyle buttonStyle = GUIStyles.GetStyle("button_green");
		if (PelbevikButtonManager.Button(Master2D.Rectangle("MAINMENU_PLAY"), translator.Translate("_MainMenu"), buttonStyle, ButtonType.BACK)) {
			Disable();
		}
		
		GUIStyle insetStyle = GUIStyles.GetStyle("inset_background");
		GUI.Label(Master2D.Rectangle("SETTINGS_INSET"), string.Empty, insetStyle);
		
		insetStyle = GUIStyles.GetStyle("inset_border");
		GUI.Label(Master2D.Rectangle("SETTINGS_INSET"), string.Empty, insetStyle);

		GUIStyle titleStyle = GUIStyles.GetStyle("screen_title");

		// Pauses the editor when no translator is set, before the Translate calls below use it.
		if (translator == null) {
			Debug.Log("No translator");
			Debug.Break();
		}
		GUI.Label(Master2D.Rectangle("SETTINGS_MUSIC_TITLE"), translator.Translate("settings_music").ToUpper(), titleStyle);
		GUI.Label(Master2D.Rectangle("SETTINGS_SOUND_TITLE"), translator.Translate("settings_sound").ToUpper(), titleStyle);

		Color lineColor = FadedColor(Globals.lineColor);
		DrawColor(Master2D.Rectangle("SETTINGS_MUSIC_LINE"), lineColor);
		DrawColor(Master2D.Rectangle("SETTINGS_SOUND_LINE"), lineColor);

		GUIStyle toggleStyle = GUIStyles.GetStyle("button_toggle");

		// Each pair passes the current value to the on toggle and its negation to the off toggle.
		// The guards make pressing the already active option do nothing, so no fade or write is
		// repeated.
		if (PelbevikButtonManager.Toggle(Master2D.Rectangle("SETTINGS_MUSIC_ON"), music, translator.Translate("settings_on"), toggleStyle)) {
			if (!music) { SetMusic(true); }
		}
		
		if (PelbevikButtonManager.Toggle(Master2D.Rectangle("SETTINGS_MUSIC_OFF"), !music, translator.Translate("settings_off"), toggleStyle)) {
			if (music) { SetMusic(false); }
		}
		
		if (PelbevikButtonManager.Toggle(Master2D.Rectangle("SETTINGS_SOUND_ON"), sound, translator.Translate("settings_on"), toggleStyle)) {
			if (!sound) { SetSound(true); }
		}
		
		if (PelbevikButtonManager.Toggle(Master2D.Rectangle("SETTINGS_SOUND_OFF"), !sound, translator.Translate("settings_off"), toggleStyle)) {
			if (sound) { SetSound(false); }
		}
	}
	
	private void SetMusic(bool on) {
		music = on;
		Channels.FadeVolumeForChannel("music", (on ? 1 : 0), 0.2f);
		// The flag is stored as the boolean's string form, under the same key Initialize reads.
		EncryptedPrefs.Set("st_music", music.ToString());
	}
	
	private void SetSound(bool on) {
		sound = on;
		Channels.FadeVolumeForChannel("sfx", (on ? 1 : 0), 0.2f);
		EncryptedPrefs.Set("st_sfx", sound.ToString());
	}
}
