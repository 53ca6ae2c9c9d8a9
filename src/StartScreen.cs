/*
 * Draws the main menu and routes the play, store, highscores, settings and Facebook buttons to
 * their actions. The mode field and the loggingIn flag together drive the locked property, which
 * disables the main buttons and makes the help, settings and scene-load coroutines return early
 * while another one is running. On the first ready of the process it starts a silent Facebook
 * login behind a text-only popup. Scene changes fade to white before handing off to SceneLoader.
 */
using UnityEngine;
using System.Collections;

public class StartScreen : GuiScreen
{
	private enum Mode
	{
		IDLE,
		SHOW_SETTINGS,
		SHOW_HELP,
		LOADING_SCENE
	}
	
	public Texture2D background;
	public Texture2D playButtonNormal;
	public Texture2D playButtonHover;
	public Texture2D facebookIcon;
	
	public GuiScreen help;
	public GuiScreen settings;
	
	private Mode mode = Mode.IDLE;
	/// <summary>
	/// Set once the user presses login; until then the login button stays enabled even while the
	/// result still reads pending.
	/// </summary>
	private bool triedLogin = false;
	private bool loggingIn = false;
			
	public bool locked
	{
		get{ return mode != Mode.IDLE || loggingIn; }
	}
	
	/// <summary>
	/// Static, so the silent login is attempted only on the first ready, not each time the menu is
	/// shown again.
	/// </summary>
	private static bool firstTime = true;
	private Popup _popup;
	
	private Popup popup
	{
		get
		{
			if(_popup == null) _popup = Utils.GetComponentWithTag<Popup>();
			return _popup;
		}
	}
	
	protected override void OnReady()
	{
		Screen.sleepTimeout = 30f;
		
		if(firstTime)
		{
			firstTime = false;
			if(!Facebook.IsLoggedIn())
				StartCoroutine(TryLogin());
		}
		
		FadeIn();
		FaderOnGUI.FadeIn();
	}
	
	private IEnumerator TryLogin()
	{
		popup.Enable(translator.Translate("connecting_title"), translator.Translate("connecting_text"), Popup.Mode.TEXT_ONLY);
		
		loggingIn = true;
		
		Coroutine login = Facebook.TrySilentLogin();
		
		// The popup stays up for at least 1.5 seconds, and longer if the login coroutine started
		// above has not finished yet.
		yield return new WaitForSeconds(1.5f);
		yield return login;
		
		loggingIn = false;
		
		popup.Disable();
				
		Debug.Log("[FB] - Debug - Silent login result: "+Facebook.loginResult);
	}
	
	protected override void DrawGUI()
	{
		const string bgID = "MAINMENU_BG";
		
		GUI.DrawTexture(Master2D.Rectangle(bgID), background);
	
		GUIStyle style = GUIStyles.GetStyle("button_green");
		
		if(PelbevikButtonManager.Button(Master2D.Rectangle("MAINMENU_PLAY"), translator.Translate("play"), style, !locked, ButtonType.FORWARD))
			LoadScene("_SelectionScreen");
		
		style = GUIStyles.GetStyle("button_bright");
		if(PelbevikButtonManager.Button(Master2D.Rectangle("MAINMENU_STORE"), translator.Translate("_PelbevikStore"), style, !locked, ButtonType.FORWARD)){
			PelbevikAnalytics.SaveEvent(PelbevikAnalytics.Categories.GeneralEvent,"Open Store","Store openend");
			LoadScene("_PelbevikStore");	
		}
			
		
		if(PelbevikButtonManager.Button(Master2D.Rectangle("MAINMENU_SCORES"), translator.Translate("_Highscores"), style, !locked, ButtonType.FORWARD))
			LoadScene("_Highscores");
		
		if(PelbevikButtonManager.Button(Master2D.Rectangle("MAINMENU_SETTINGS"), translator.Translate("settings"), style, !locked, ButtonType.FORWARD))
			ViewSettings();
		
		if(Facebook.useFacebook)
		{
			bool prev = GUI.enabled;
			// Disables the Facebook controls while a user-started login is still pending; the
			// earlier GUI.enabled value is restored at the end of the block.
			GUI.enabled = prev && (!triedLogin || Facebook.loginResult != ServerResponse.PENDING);
			Rect loginRect = Master2D.Rectangle("MAINMENU_LOGIN");
			bool loggedIn = Facebook.IsLoggedIn();
			
			if(loggedIn)
			{
				if(PelbevikButtonManager.Button(loginRect, "", style, !locked, ButtonType.FORWARD))
					Facebook.Logout();
			}
			else
			{
				if(PelbevikButtonManager.Button(loginRect, "", style, !locked, ButtonType.FORWARD))
				{
					triedLogin = true;
					Facebook.Login();
				}
			}
			
			GUI.DrawTexture(Master2D.Rectangle("MAINMENU_LOGIN_ICON"), facebookIcon, ScaleMode.ScaleToFit);
			
			// The label is drawn over the button rect with the same style, so its background is
			// blanked to avoid painting a second button, then put back so later draws with this
			// style are unchanged.
			Texture2D backup = style.normal.background;
			style.normal.background = null;
			GUI.Label(Master2D.Rectangle("MAINMENU_LOGIN"), translator.Translate(loggedIn ? "logout" : "login"), style);
			style.normal.background = backup;
			
			GUI.enabled = prev;
		}
	}
	
	public Coroutine ViewSettings()
	{
		return StartCoroutine(_ViewSettings());
	}
	
	private IEnumerator _ViewSettings()
	{
		if(mode != Mode.IDLE) yield break;
		
		mode = Mode.SHOW_SETTINGS;
		yield return settings.Enable();
		
		// Returns to IDLE only if nothing else changed the mode while settings were open.
		if(mode == Mode.SHOW_SETTINGS)
			mode = Mode.IDLE;
	}
	
	public Coroutine ViewHelp()
	{
		return StartCoroutine(_ViewHelp());
	}
	
	private IEnumerator _ViewHelp()
	{
		if(mode != Mode.IDLE) yield break;
		
		mode = Mode.SHOW_HELP;
		yield return help.Enable();
		
		if(mode == Mode.SHOW_HELP)
			mode = Mode.IDLE;
	}
	
	public override void Back()
	{
		base.Back();
		
		switch(mode)
		{
			case Mode.SHOW_HELP: help.Disable(); break;
			case Mode.SHOW_SETTINGS: settings.Disable(); break;
		}
	}
	
	private Coroutine LoadScene(string scene)
	{
		return StartCoroutine(_LoadScene(scene));
	}
	
	private IEnumerator _LoadScene(string scene)
	{
		// A press while locked starts no second load; LOADING_SCENE is not cleared here, so the
		// menu stays locked until the scene changes.
		if(locked) yield break;
		
		mode = Mode.LOADING_SCENE;
		
		DisableActiveButtons();
		
		FaderOnGUI.color = Color.white;
		yield return FaderOnGUI.FadeOut();
		
		SceneLoader.LoadScene(scene);
	}
	
	protected override void OnDisable()
	{
		Facebook.RemoveLoginMenu();
	}
}
