/*
 * Sends a score challenge to a chosen friend from the game-over flow. OnReady caches the parent
 * overlay and the Score component, which Back and Challenge use later. Challenge first marks
 * gameoverScreen.challengeResult as PENDING, then sends the score with level and vehicle ids. On a
 * non-empty server result it posts to the friend's feed, shows success, awards coins and goes
 * back; otherwise it shows an error. The final outcome is written back to challengeResult.
 */
using UnityEngine;
using System.Collections;


public sealed class ChallengeScreen : FriendSelector {

	/// <summary>
	/// Coins added to the active profile after each challenge whose request returned a non-empty
	/// result.
	/// </summary>
	public const int COINS_PER_CHALLENGE = 3;
	public GameOverScreen gameoverScreen;
	
	private GameOverlay parentOverlay;
	private Score score;
	private bool challenging = false;
	private CoinCounter _coins;
	private Popup _popup;
	
	private CoinCounter coins {
		get {
			if(_coins == null) _coins = Utils.GetComponentWithTag<CoinCounter>("Coins");
			return _coins;
		}
	}
	
	public Popup popup {
		get {
			if(_popup == null) _popup = Utils.GetComponentWithTag<Popup>();
			return _popup;
		}
	}
	
	protected override void OnReady () {
		base.OnReady ();
		parentOverlay = GetComponent<GameOverlay>();
		score = Utils.GetComponentWithTag<Score>();
	}
	
	protected override void DrawGUI ()
	{
		base.DrawGUI ();
		
		bool cache = GUI.enabled;
		GUIStyle style = GUIStyles.GetStyle("screen_title");
		
		string title = translator.Translate("challenge_title");
		GUI.Label(Master2D.Rectangle("FRIENDS_TITLE"), title, style);
		DrawColor (Master2D.Rectangle("FRIENDS_LINE"),
			FadedColor(Globals.lineColor));
		
		style = GUIStyles.GetStyle("button_green");
		GUI.enabled = cache && selectedFriend != null;
		if(PelbevikButtonManager.Button(Master2D.Rectangle("CHALLENGE_NEXT"), translator.Translate("challenge_confirm"), style, ButtonType.FORWARD)) {
			StartCoroutine(Challenge(selectedFriend));
		}
		
		GUI.enabled = cache;
		
		style = GUIStyles.GetStyle("button_back");
		if(PelbevikButtonManager.Button(Master2D.Rectangle("INTERFACE_BACK"), translator.Translate("back"), style, ButtonType.BACK)) {
			Back();
		}
	}
	
	/// <summary>
	/// Hides this overlay and re-enables the game-over overlay; Challenge also calls this after a
	/// success.
	/// </summary>
	public override void Back ()
	{
		base.Back();
		parentOverlay.Disable();
		gameoverScreen.overlay.Enable();
	}
	
	IEnumerator Challenge (Person p)
	{
		// The challenging flag blocks a second challenge while one runs; it clears only at the
		// very end, after every popup has been waited on.
		if(challenging || !Facebook.IsLoggedIn()) yield break;
		challenging = true;
		
		gameoverScreen.challengeResult = ServerResponse.PENDING;
		
		popup.Enable(translator.Translate("challenge_title"), translator.Translate("challenge_progress"), Popup.Mode.TEXT_ONLY);
		
		// Level and vehicle ids fall back to 0 when nothing was selected.
		int levelId = LevelSelection.selectedLevel == null ? 0 : LevelSelection.selectedLevel.id;
		int vehicleId = VehicleSelection.selectedVehicle == null ? 0 : VehicleSelection.selectedVehicle.id;
		
		SetChallengeRequest req = new SetChallengeRequest(Facebook.user.id, p.id, score.score, levelId, vehicleId);
		
		yield return req.Start();
		
		if(string.IsNullOrEmpty(req.result)) {
			yield return popup.Enable(translator.Translate("challenge_title"), translator.Translate("challenge_error"), Popup.Mode.SINGLE_BUTTON);
		}
		else {
			Hashtable post = FacebookConfig.GetChallengePost(translator, Facebook.user, p, score.score, levelId,vehicleId, req.result);
			string path = string.Format("/{0}/feed", p.id);
			yield return Facebook.GraphRequest(path, "POST", post);
			Debug.Log(string.Format("Challenge post result: {0}", JSON.JsonEncode(Facebook.graphResult)));
			
			yield return popup.Enable(translator.Translate("challenge_title"), translator.Translate("challenge_success"), Popup.Mode.SINGLE_BUTTON);
			
			Profile.activeProfile.AddCoins(COINS_PER_CHALLENGE);
			// Back runs before challengeResult is set to SUCCESS below, so the game-over overlay
			// is enabled while the result still reads PENDING.
			Back();
		}
		gameoverScreen.challengeResult = string.IsNullOrEmpty(req.result) ? ServerResponse.ERROR : ServerResponse.SUCCESS;
		challenging = false;
	}
}
