/*
 * Lets the player pick a friend and gift the currently viewed collectable card to them. The Share
 * button is enabled only once a friend is selected. Pressing it starts a coroutine that sends a
 * share request with the user, friend and card ids. When the request returns a non-empty result,
 * the coroutine posts to the friend's feed, then shows a result popup. On success it hands control
 * back to the viewer through CancelShareMode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CardSharer : FriendSelector {

	public CollectableViewer viewer;
	private bool sharing = false;
	private Popup _popup;
	
	private Popup popup {
		get {
			if(_popup == null) _popup = Utils.GetComponentWithTag<Popup>();
			return _popup;
		}
	}
	
	
	protected override void DrawGUI () {
		base.DrawGUI ();
		GUI.Label(Master2D.Rectangle("STORE_TITLE"), 
			translator.Translate("gift_title").ToUpper(), 
			GUIStyles.GetStyle("screen_title"));
			
		DrawColor (Master2D.Rectangle("STORE_TITLE_LINE"), 
			FadedColor(Globals.lineColor));
			
		bool cache = GUI.enabled;
		GUI.enabled = cache && selectedFriend != null;
		if(PelbevikButtonManager.Button(Master2D.Rectangle("STORE_MENU"), translator.Translate("Share"), GUIStyles.GetStyle("button_green"), ButtonType.FORWARD)) {
			ShareCard();
		}
		GUI.enabled = cache;
	}

	private Coroutine ShareCard() {
		return StartCoroutine(_ShareCard());
	}
	
	private IEnumerator _ShareCard() {
		// Stops before any popup if a share is already running, the user is not logged in to
		// Facebook, or no friend is chosen.
		if(sharing || !Facebook.IsLoggedIn() || selectedFriend == null) yield break;
		popup.Enable(translator.Translate("gift_title"), translator.TranslateReplace("gift_progress", new string[]{selectedFriend.name}), Popup.Mode.TEXT_ONLY);
		
		sharing = true;
		
		ShareCardRequest req = new ShareCardRequest (Facebook.user.id, selectedFriend.id, viewer.activeCollectable.id);
		yield return req.Start();
		
		// A null or empty server result counts as failure, so the feed post is skipped and the
		// error text is shown.
		bool shared = !string.IsNullOrEmpty(req.result);
		
		if(shared) {
			Hashtable post = FacebookConfig.GetGiftPost(translator, Facebook.user.name, selectedFriend.name, viewer.activeCollectable.id, req.result);
			string path = string.Format("/{0}/feed", selectedFriend.id);
			yield return Facebook.GraphRequest(path, "POST", post);
		}
		
		string feedback = shared ? "gift_success" : "gift_error";
		// The coroutine waits on what Enable returns, so sharing stays true until that finishes.
		yield return popup.Enable(translator.Translate("gift_title"), translator.Translate(feedback), Popup.Mode.SINGLE_BUTTON);
		
		if(shared) viewer.CancelShareMode();
		sharing = false;
	}
}
