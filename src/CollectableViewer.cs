/*
 * Shows one card, activeCollectable, in detail. An owned card gets its picture, a close button
 * and, when logged in to Facebook, a give button; a locked card gets its back, its cost and a buy
 * button. Buying checks the coin balance, asks for confirmation, plays the buy sound, fades the
 * content out, records the purchase in the active profile, and fades back in. Share mode hides
 * this screen and enables the CardSharer with its friend list; CancelShareMode reverses that.
 * DrawGUI reads activeCollectable without a null check, so it must be set before this screen
 * draws.
 */
using UnityEngine;
using System.Collections;


public class CollectableViewer : GuiScreen {
	
	public Texture2D pelbevikExpressLogo;
	public Texture2D coinIcon;
	public Texture2D facebookIcon;
	public Texture2D cardBack;
	/// <summary>
	/// Degrees of tilt applied to the card around its centre.
	/// </summary>
	public float cardRotation = -3f;
	public StoreScreen store;
	public CardSharer shareScreen;
	private bool buying = false;

	[HideInInspector]
	public CollectableInfo activeCollectable;
	private Popup _popup;
	private float contentAlpha = 1f;
	
	public string buySound;
	
	/// <summary>
	/// True from entering share mode until CancelShareMode; blocks a second entry.
	/// </summary>
	public bool shareModeActive {get; private set;}
	
	private Popup popup {
		get {
			if(_popup == null) _popup = Utils.GetComponentWithTag<Popup>();
			return _popup;
		}
	}
	
	protected override void DrawGUI() {
		GUIStyle style = GUIStyles.GetStyle("screen_title");
		Color c = GUI.color;
		
		GUI.DrawTexture(Master2D.Rectangle("VIEWER_EXPRESS"), pelbevikExpressLogo, ScaleMode.ScaleToFit);
		
		if(PelbevikButtonManager.Button(Master2D.Rectangle("INTERFACE_BACK"), 
			translator.Translate("back"), 
			GUIStyles.GetStyle("button_back"), 
			ButtonType.BACK)) {
			store.CancelViewMode();
		}
		
		Rect r = Master2D.Rectangle("VIEWER_INSET");
		style = GUIStyles.GetStyle("inset_background");
		GUI.Label(r, string.Empty, style);
		style = GUIStyles.GetStyle("inset_border");
		GUI.Label(r, string.Empty, style);
		
		// GUI.color applies only to what is drawn after it, so the logo, back button and inset
		// stay opaque during buy fades; it is restored at the end.
		GUI.color = FadedColor(new Color(1f,1f,1f,contentAlpha));
		
		if(activeCollectable.purchased) DrawPurchased();
		else DrawUnpurchased();
		
		GUI.color = c;
	}
	
	private void DrawPurchased () {
		Rect r = Master2D.Rectangle("VIEWER_CARD");
		if(activeCollectable.picLoaded) {
			// Rotation changes GUI.matrix; resetting to identity keeps it off the buttons drawn
			// next.
			GUIUtility.RotateAroundPivot(cardRotation, new Vector2(r.x + r.width*0.5f, r.y + r.height*0.5f));
			GUI.DrawTexture(r, activeCollectable.picture, ScaleMode.ScaleToFit);
			GUI.matrix = Matrix4x4.identity;
		}
		else {
			GUIStyle s = GUIStyles.GetStyle("text_grey");
			TextAnchor cache = s.alignment;
			s.alignment = TextAnchor.MiddleCenter;
			GUI.Label(r, translator.Translate("loading"), s);
			s.alignment = cache;
		}
		
		if(PelbevikButtonManager.Button(Master2D.Rectangle("STORE_MENU"), 
			translator.Translate("popup_close"), 
			GUIStyles.GetStyle("button_green"), 
			ButtonType.BACK)) {
			store.CancelViewMode();
		}
		if(Facebook.IsLoggedIn()) DrawShareButton();
	}
	
	private void DrawUnpurchased() {
		Rect r = Master2D.Rectangle("VIEWER_CARD");
		
		GUIUtility.RotateAroundPivot(cardRotation, new Vector2(r.x + r.width*0.5f, r.y + r.height*0.5f));
		GUI.DrawTexture(r, cardBack, ScaleMode.ScaleToFit);
		GUI.matrix = Matrix4x4.identity;
		
		if(PelbevikButtonManager.Button(Master2D.Rectangle("STORE_MENU"), translator.Translate("buy"),
			GUIStyles.GetStyle("button_green"), ButtonType.CUSTOM)) {
			BuyCollectable(activeCollectable);
		}
		
		GUI.DrawTexture(Master2D.Rectangle("VIEWER_COINS_ICON"), coinIcon, ScaleMode.ScaleToFit);
		
		GUIStyle text = GUIStyles.GetStyle("text_black");
		TextAnchor cache = text.alignment;
		text.alignment = TextAnchor.MiddleLeft;
		GUI.Label(Master2D.Rectangle("VIEWER_COINS_TEXT"), translator.TranslateReplace("store_costs", new string[]{activeCollectable.cost.ToString(Globals.numberFormat)}), text);
		text.alignment = cache;
	}
	
	private void DrawShareButton() {
		
		bool cache = GUI.enabled;
		GUI.enabled = cache && Facebook.IsLoggedIn();
		
		GUIStyle style = GUIStyles.GetStyle("button_green");
		Rect r = Master2D.Rectangle("VIEWER_SHARE");
		if(PelbevikButtonManager.Button(r, string.Empty, style, ButtonType.FORWARD)) {
			EnterShareMode();
		}
		
		Rect rIcon = Master2D.Rectangle("VIEWER_SHARE_ICON");
		GUI.DrawTexture(rIcon, facebookIcon, ScaleMode.ScaleToFit);
		Rect rText = Master2D.Rectangle("VIEWER_SHARE_TEXT");
		// The shared style's background is removed just to draw the label without a second
		// background, then restored.
		Texture2D cacheTex = style.normal.background;
		style.normal.background = null;
		GUI.Label(rText, translator.Translate("give"), style);
		style.normal.background = cacheTex;
		
		GUI.enabled = cache;
	}

	public Coroutine EnterShareMode() {return StartCoroutine(_EnterShareMode());}
	
	private IEnumerator _EnterShareMode() {
		if(shareModeActive) yield break;
		shareModeActive = true;
		
		// In the editor share mode opens even without a login; otherwise the flag is reset so
		// entry can be tried again.
		if(Facebook.IsLoggedIn() || Application.isEditor) {
			shareScreen.Enable();
			shareScreen.LoadFriends();
			Disable();
		}
		else{
			shareModeActive = false;
		}
	}
	
	public void CancelShareMode() {
		shareModeActive = false;
		shareScreen.Disable();
		Enable();
	}
	
	private Coroutine BuyCollectable(CollectableInfo c) { return StartCoroutine(_BuyCollectable(c)); }
	
	private IEnumerator _BuyCollectable(CollectableInfo c) {
		// buying blocks a second purchase; it clears only after the popups and fades finish.
		if(buying) yield break;
		buying = true;
		if(CanBuyCollectable(c)) {
			string cost = c.cost.ToString(Globals.numberFormat);
			string current = Profile.activeProfile.GetCoins().ToString(Globals.numberFormat);
			
			string text = translator.TranslateReplace("popup_buy_text", new string[]{cost, current});
			yield return popup.Enable(translator.Translate("popup_buy_title").ToUpper(), 
				text, Popup.Mode.DUAL_BUTTON);
			// Only a confirmed popup buys; any other state leaves the card locked.
			if(popup.state == Popup.State.CONFIRMED) {
				ManagedClip clip = ManagedAudio.GetClip(buySound);
				if(clip != null) clip.PlayOnce();
				// The purchase is recorded between fade-out and fade-in, so DrawGUI switches from
				// the locked to the owned layout while the content is hidden.
				yield return FadeOutContent(0.2f);
				
				Profile.activeProfile.BuyCollectable(c);
				yield return FadeInContent(0.2f);
			}
		}
		else {
			yield return popup.Enable(translator.Translate("popup_buy_error_title"), translator.Translate("popup_buy_error_text"), Popup.Mode.SINGLE_BUTTON);
		}
		buying = false;
	}
	
	/// <summary>
	/// Equal cost and balance pass: 5 coins buy a card costing 5.
	/// </summary>
	private bool CanBuyCollectable(CollectableInfo c) {
		return c.cost <= Profile.activeProfile.GetCoins();
	}
	
	private Coroutine FadeInContent(float duration) {
		StopCoroutine("FadeContent");return StartCoroutine("FadeContent", new FadeInfo(1f, duration));
	}
	
	private Coroutine FadeOutContent(float duration) {
		StopCoroutine("FadeContent");return StartCoroutine("FadeContent", new FadeInfo(0f, duration));
	}
	
	private IEnumerator FadeContent(FadeInfo info) {
		float start = contentAlpha;
		Timer t = new Timer(info.duration);
		while(t) {
			contentAlpha = Mathf.Lerp(start, info.targetValue, t.progress);
			yield return null;
		}
		contentAlpha = info.targetValue;
	}
}
