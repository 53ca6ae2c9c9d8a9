/*
 * Wraps IMGUI buttons and toggles so that a click plays a sound chosen by ButtonType. The shorter
 * overloads fill in GUIStyle.none, ButtonType.DEFAULT and enabled true, then reach the full Button
 * or Toggle. Clips are looked up by name in ManagedAudio, and a missing clip is simply not played.
 */
using UnityEngine;

public static class PelbevikButtonManager {

	private static readonly string backSound = "interface_back";
	private static readonly string forwardSound = "interface_forward";
	private static readonly string defaultSound = "interface_default";
	private static readonly string selectionSound = "interface_selection";
	
	public static bool Button(Rect r, string text){
		return Button(r, text, GUIStyle.none);
	}

	public static bool Button(Rect r, string text, ButtonType type){
		return Button(r, text, GUIStyle.none, type);
	}
	
	public static bool Button(Rect r, string text, GUIStyle style) {
		return Button(r, text, style, ButtonType.DEFAULT);
	}
	
	public static bool Button(Rect r, string text, GUIStyle style, ButtonType type) {
		return Button(r, text, style, true, type);
	}
	
	public static bool Button(Rect r, string text, GUIStyle style, bool enabled) {
		return Button(r, text, style, enabled, ButtonType.DEFAULT);
	}
	
	public static bool Button(Rect r, string text, GUIStyle style, bool enabled, ButtonType type) {
		bool btn = false;
		// A disabled button is drawn as a label in the same style, so it keeps its place on screen
		// but cannot be clicked and plays no sound.
		if(enabled){
			btn = GUI.Button(r, text, style);
		}else{
			GUI.Label(r, text, style);
		}

		if(btn){
			PlayButtonSound(type);
		}
		return btn;
	}
	
	public static bool Toggle(Rect r, bool value, string text, GUIStyle style){
		return Toggle(r, value, text, style, true);
	}
	
	public static bool Toggle(Rect r, bool value, string text, GUIStyle style, bool enabled){
		return Toggle(r, value, text, style, enabled, ButtonType.DEFAULT);
	}
	
	public static bool Toggle(Rect r, bool value, string text, GUIStyle style, ButtonType type){
		return Toggle(r, value, text, style, true, type);
	}
	
	public static bool Toggle(Rect r, bool value, string text, GUIStyle style, bool enabled, ButtonType type){
		bool toggle = false;

		// The toggle is drawn even when disabled. A changed value plays a sound only when enabled,
		// and a disabled toggle always reports false. Callers get the new state rather than a
		// change flag, so they compare it with the value they passed in.
		toggle = GUI.Toggle(r, value, text, style);
		if(enabled && toggle != value){
			PlayButtonSound(type);
		}

		return toggle && enabled;
	}

	private static void PlayButtonSound(ButtonType type){

		switch(type){
		case ButtonType.BACK:
			PlaySound(backSound);
			break;
		case ButtonType.FORWARD:
			PlaySound(forwardSound);
			break;
		case ButtonType.SELECTION:
			PlaySound(selectionSound);
			break;
		// Any type without its own case, DEFAULT included, plays the default sound.
		default:
			PlaySound(defaultSound);
			break;
		}

	}

	private static void PlaySound(string id){
		ManagedClip clip = ManagedAudio.GetClip(id);
		if(clip != null){
			clip.PlayOnce();
		}
	}
}
