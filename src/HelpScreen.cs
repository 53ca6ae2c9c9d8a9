/*
 * Draws the help screen: a translucent backdrop, two titled panels, general help text, and
 * steering and boost instructions with icons for either mobile or web controls.
 */
using UnityEngine;

public class HelpScreen : GuiScreen {
	
	public Texture2D backgroundImage;
	public Texture2D mobile_steerIcon, mobile_boostIcon,
	                 web_steerIcon, web_boostIcon;
	public float backgroundOpacity = 0.9f;
	
	private string steerText, boostText;
	
	public HelpScreen () : base () {}
	
	protected override void Initialize () {
		base.Initialize();
		
		string controlsType = Globals.useMobileControls ? "mobile" : "web",
			   keyText      = "help_controls_";
		// Keys are built once from the control mode, for example help_controls_mobile_steer or
		// help_controls_web_boost.
		steerText = keyText+controlsType+"_steer";
		boostText = keyText+controlsType+"_boost";
	}
	
	protected override void DrawGUI () {
		Color origColor = GUI.color;
		// Draw Background
		if ( backgroundImage != null ) {
			// The backdrop uses backgroundOpacity passed through FadedColor, and GUI.color is
			// restored afterwards so later drawing is unaffected.
			GUI.color = FadedColor( new Color(1, 1, 1, backgroundOpacity) );
			GUI.DrawTexture(Master2D.screenRect, backgroundImage );
			GUI.color = origColor;
		}
		
		
		// Draw window backgrounds
		GUIStyle s = GUIStyles.GetStyle("inset_background");
		GUI.Label(Master2D.Rectangle("HELP_TOP"), string.Empty, s);
		GUI.Label(Master2D.Rectangle("HELP_BOTTOM"),  string.Empty, s);
		
		// Draw window borders
		s		= GUIStyles.GetStyle("inset_border");
		GUI.Label(Master2D.Rectangle("HELP_TOP"), string.Empty, s);
		GUI.Label(Master2D.Rectangle("HELP_BOTTOM"),  string.Empty, s);
		
		// Draw texts
		s					 = GUIStyles.GetStyle("screen_title");
		GUI.Label(Master2D.Rectangle("HELP_TOP_TITLE"), 		translator.Translate("help_general_title").ToUpper(),  s);
		GUI.Label(Master2D.Rectangle("HELP_BOTTOM_TITLE"),		translator.Translate("help_controls_title").ToUpper(),  s);
		
		// Draw Line
		Color col 			 = FadedColor(Globals.lineColor);
		DrawColor(Master2D.Rectangle("HELP_TOP_LINE"), col);
		DrawColor(Master2D.Rectangle("HELP_BOTTOM_LINE"), col);
		
		s					 = GUIStyles.GetStyle("text_grey");
		GUI.Label(Master2D.Rectangle("HELP_TOP_TEXT"), 	  translator.Translate("help_general_text"), s );
		
		// Keep default, set temp align
		TextAnchor defAlign  = s.alignment;
		// The style object returned by GetStyle is changed in place, so its old alignment is put
		// back after these two labels.
		s.alignment 		 = TextAnchor.MiddleCenter;
		
		GUI.Label(Master2D.Rectangle("HELP_STEER_TEXT"), translator.Translate(steerText), s );
		GUI.Label(Master2D.Rectangle("HELP_BOOST_TEXT"), translator.Translate(boostText), s );
		
		// Revert alignment
		s.alignment 			= defAlign;
		
		
		// Draw help images
		Texture2D steerIcon	 = Globals.useMobileControls ? mobile_steerIcon : web_steerIcon,
				  boostIcon  = Globals.useMobileControls ? mobile_boostIcon : web_boostIcon;
		
		if(steerIcon != null) 	GUI.DrawTexture(Master2D.Rectangle("HELP_STEER_IMG"), steerIcon, ScaleMode.ScaleToFit);
		// Web controls use a separate rectangle for the boost image; a missing icon is skipped.
		if(boostIcon != null) 	GUI.DrawTexture(Master2D.Rectangle(Globals.useMobileControls ? "HELP_BOOST_IMG" :"HELP_BOOST_WEB_IMG") , boostIcon, ScaleMode.ScaleToFit);
	}
}
