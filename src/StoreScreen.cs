/*
 * Shows the store's coin total and back button, and switches between the default store screens and
 * a collectable viewer. The viewModeActive flag decides what Back does: cancel the viewer's share
 * mode, leave view mode, or fade out and load the previous screen. Entering view mode fades the
 * default screens out, waits on the last fade, then sets the viewer's collectable and fades it in;
 * leaving reverses that order.
 */
using UnityEngine;
using System.Collections;

public class StoreScreen : GuiScreen
{
	public Texture2D coinIcon;
	public GuiScreen[] defaultScreens = new GuiScreen[0];
	public CollectableViewer viewerScreen;
	
	private bool viewModeActive = false;
	private bool locked = false;
	private Popup _popup;
	private float contentAlpha = 1.0f;
	
	private Popup popup
	{
		get
		{
			if(_popup == null) _popup = Utils.GetComponentWithTag<Popup>("Popup");
			return _popup;
		}
	}
	
	protected override void OnReady()
	{
		FaderOnGUI.FadeIn();		
		FadeIn(1f);
	}
	
	protected override void DrawGUI()
	{
		// The coin icon and label are hidden while the viewer is in share mode.
		contentAlpha = viewerScreen.shareModeActive ? 0f : 1f;
		
		GUI.color = FadedColor(new Color(1f, 1f, 1f, contentAlpha));
		
		GUI.DrawTexture(Master2D.Rectangle("STORE_COINS_ICON"), coinIcon, ScaleMode.ScaleToFit);
		
		string coinString = string.Format("{0} {1}", Profile.activeProfile.GetCoins().ToString(Globals.numberFormat), translator.Translate("total"));
		GUIStyle style = GUIStyles.GetStyle("text_black");
		GUI.Label(Master2D.Rectangle("STORE_COINS_LABEL"), coinString, style);
		
		GUI.color = FadedColor(Color.white);
		
		style = GUIStyles.GetStyle("button_back");
		if(PelbevikButtonManager.Button(Master2D.Rectangle("INTERFACE_BACK"), translator.Translate("back"), style, !locked, ButtonType.BACK))
			Back();
	}
		
	public override void Back()
	{
		base.Back();
		
		if(viewModeActive)
		{
			if(viewerScreen.shareModeActive)
				viewerScreen.CancelShareMode();
			else
				CancelViewMode();
		}
		else
		{
			// Guards against repeated back presses each starting a scene load; the same flag
			// disables the back button.
			if(locked) return;
			locked = true;
			
			// Goes back to the selection screen only if the store was opened from there; any other
			// origin returns to the main menu.
			string backScene = (SceneLoader.previousScene == "_SelectionScreen") 
				? SceneLoader.previousScene : "_MainMenu";
				
			Back(backScene);
		}
	}
	
	public void Back(string scene)
	{
		StartCoroutine(_Back(scene));
	}
	
	private IEnumerator _Back(string scene)
	{
		yield return FaderOnGUI.FadeOut();
		yield return SceneLoader.LoadScene(scene);
	}
	
	public Coroutine ViewCard(CollectableInfo c)
	{
		return StartCoroutine(_ViewCard(c));
	}
	
	private IEnumerator _ViewCard(CollectableInfo c)
	{
		if(viewModeActive) yield break;
		
		viewModeActive = true;
		
		Coroutine fade = null;
		
		// All fades start together and only the last one's coroutine is awaited; with no default
		// screens, fade stays null and the yield waits one frame.
		foreach(GuiScreen gs in defaultScreens)
			fade = gs.FadeOut();
		
		yield return fade;
		
		viewerScreen.activeCollectable = c;
		yield return viewerScreen.FadeIn();
	}
	
	public Coroutine CancelViewMode()
	{
		return StartCoroutine(_CancelViewMode());
	}
	
	private IEnumerator _CancelViewMode()
	{
		if(!viewModeActive) yield break;
		
		viewModeActive = false;
		
		yield return viewerScreen.FadeOut();
		
		Coroutine fade = null;
		
		foreach(GuiScreen gs in defaultScreens)
			fade = gs.FadeIn();
		
		yield return fade;
	}
	
	private Coroutine FadeInContent(float duration)
	{
		StopCoroutine("FadeContent");
		return StartCoroutine("FadeContent", new FadableGuiElement.FadeInfo(1f, duration));
	}
	
	private Coroutine FadeOutContent(float duration)
	{
		StopCoroutine("FadeContent");
		return StartCoroutine("FadeContent", new FadableGuiElement.FadeInfo(0f, duration));
	}
	
	private IEnumerator FadeContent(FadableGuiElement.FadeInfo info)
	{
		// Interpolates from the alpha at start toward the target as the timer runs, e.g. start 1,
		// target 0, progress 0.25 gives 0.75; the final assignment lands exactly on the target.
		float start = contentAlpha;
		Timer t = new Timer(info.duration);
		while(t)
		{
			contentAlpha = Mathf.Lerp(start, info.targetValue, t.progress);
			yield return null;
		}
		contentAlpha = info.targetValue;
	}
}
