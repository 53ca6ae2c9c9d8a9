/*
 * Shows the end-of-race results screen: the score, coins from distance and achievements counting
 * up into the total, an achievements board, and buttons to post to Facebook, start a challenge,
 * replay or go back to the main menu. OnEnable snapshots the coin figures and starts a delayed
 * count-up coroutine. DrawGUI, called by the GuiScreen base, switches between the results view and
 * the achievements board on the showingAchievements flag. The board reveals newly unlocked cups
 * one at a time by draining achievementsToUnlock, whose entries the drawing code treats as still
 * locked. Posting runs as a coroutine guarded by the posting and posted flags. It starts from the
 * post button or, in challenge mode, from the GAME_ENDED race event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameOverScreen : GuiScreen {
	
	/// <summary>
	/// Faded out as a whole when the player picks play again.
	/// </summary>
	public GameOverlay overlay;
	/// <summary>
	/// Enabled when a logged-in player starts a challenge, after this screen alone has faded out.
	/// </summary>
	public GameOverlay challengeScreen;
	
	public Texture2D coinIcon;
	
	private Score _scoring = null;
	/// <summary>
	/// Finds the component tagged "Score" on first use and caches it; a failed lookup leaves null,
	/// so the search repeats on the next access.
	/// </summary>
	public Score scoring {get{ if( _scoring==null ){_scoring=Utils.GetComponentWithTag<Score>("Score");}return _scoring;}}
	
	private CoinCounter _coins = null;
	/// <summary>
	/// Same lazy lookup as scoring, for the object tagged "Coins".
	/// </summary>
	public CoinCounter coins {get{ if( _coins==null ){_coins=Utils.GetComponentWithTag<CoinCounter>("Coins");}return _coins;}}
	
	private AchievementCounter _achievementsCounter;
	public AchievementCounter achievementsCounter{ 
		get{ return _achievementsCounter != null ? _achievementsCounter 
		                                         : _achievementsCounter = Utils.GetComponentWithTag<AchievementCounter>(); }
	}
	
	private Popup _popup = null;
	public Popup popup { get{ if( _popup==null ){ _popup = Utils.GetComponentWithTag<Popup>();} return _popup; } }

	public Texture2D facebookIcon;
	public string sound_coinAdded;
	public string sound_playAgain;
	
	public Texture2D lockedAchievementIcon;
	public Texture2D unlockedAchievementIcon;
	public Texture2D newAchievementBanner;
	
	/// <summary>
	/// Only read and reset here: any value other than UNKNOWN makes the lower block show the
	/// challenge bonus, and GAME_START puts it back to UNKNOWN.
	/// </summary>
	[HideInInspector]
	public ServerResponse challengeResult = ServerResponse.UNKNOWN;

	/// <summary>
	/// Indexed by cup slot 0 to 2 (bronze, silver, gold); shorter achievement lists start at a
	/// higher slot, so a list of two gets silver and gold.
	/// </summary>
	private Color[] cupColors = new Color[] { new Color( 1.0f, 0.5f,   0),   // Bronze Color
	                                          Color.white,   // Silver Color
	                                          new Color( 1.0f, 0.9f,   0) };// Gold Color
	
	/// <summary>
	/// Delay before the count-up starts, then one coin per step; 20 coins take 2 + 20 × 0.2 = 6
	/// seconds.
	/// </summary>
	private readonly float timeToCoinAnimation = 2.0f;
	private readonly float timeBetweenCoins    = 0.2f;
	/// <summary>
	/// Delay before the first cup reveal, then one reveal per 0.3 seconds.
	/// </summary>
	private readonly float timeToAchievementAnimation = .5f;
	private readonly float timeBetweenAchievements    = .3f;
	
	/// <summary>
	/// posting is true while PostToFacebook runs and greys out the challenge-mode play button;
	/// posted stays true after a successful save until the next GAME_START and hides the post
	/// button.
	/// </summary>
	private bool posting = false;
	private bool posted  = false;
	private bool settingChallenge = false;
	/// <summary>
	/// showingAchievements selects the board view in DrawGUI; animatedAchievements keeps the cup
	/// reveal from replaying each time the board is reopened, and is cleared on disable and on play
	/// again.
	/// </summary>
	private bool showingAchievements = false;
	private bool animatedAchievements= false;
	private bool showingAchInfo = false;
	
	private Challenge   activeChallenge;
	/// <summary>
	/// distanceCoins and achievementsCoins are this race's rewards, snapshot in OnEnable;
	/// totalCoins starts as the profile balance minus them, earnedCoins starts at zero, and the
	/// count-up raises both together.
	/// </summary>
	private int distanceCoins    = 0;
	private int achievementsCoins= 0;
	private int earnedCoins      = 0;
	private int totalCoins       = 0;
	
	private GUIStyle blackTextRA;
	private GUIStyle blackTextCA;
	
	private System.Collections.Generic.Dictionary<Achievement.Type, AchievementCounter.AchievementList> achievements;
	/// <summary>
	/// Entries still in this list are drawn locked even when unlocked; UnlockAchievements refills
	/// it and removes one entry per step.
	/// </summary>
	private System.Collections.Generic.LinkedList<Achievement> achievementsToUnlock = new System.Collections.Generic.LinkedList<Achievement>() ;
	//Achievements to be added at the beginning of the unlock animation
	
	public GameOverScreen() : base() {}

	protected void Awake () {
		// Read once, so the screen keeps this race's challenge mode for its lifetime; the
		// subscription is paired with the unsubscribe in OnDestroy.
		activeChallenge = ChallengeManager.activeChallenge;
		RaceEvents.onGeneralEvent += OnGeneralEvent;
	}
	
	protected override void Initialize() {
		base.Initialize();
	
		// Placeholder so blackTextRA is non-null until WaitForInit replaces it with the real style
		// once level setup is ready.
		blackTextRA = new GUIStyle();
		
		StartCoroutine(WaitForInit());
	}
	
	System.Collections.IEnumerator WaitForInit () {
		yield return LevelInitialization.WaitUntilReady();
		
		blackTextRA 				= new GUIStyle(GUIStyles.GetStyle("text_black"));
		blackTextRA.alignment 		= TextAnchor.MiddleRight;
		
		blackTextCA 				= new GUIStyle(GUIStyles.GetStyle("text_black"));
		blackTextCA.alignment 		= TextAnchor.MiddleCenter;
		
		// achievements stays null until this point, so the board relies on this coroutine having
		// finished before it is opened.
		achievements = achievementsCounter.GetAllAchievements();
		CenterAchievements();
	}

	protected override void DrawGUI() {
		if ( showingAchievements ) DrawAchievementsScreen();
		else {
			bool loggedIn  = Facebook.IsLoggedIn(),
				 challenged= activeChallenge != null;
			
			DrawUpperBlock(challenged, loggedIn);
			// The challenge block appears only on a normal run and only while challenges are
			// allowed.
			if ( !challenged && Globals.allowChallenges ) DrawLowerBlock();
			DrawPagingButtons();
		}
	}

	void CenterAchievements () {
		System.Collections.Generic.List<string> buttonNames = new System.Collections.Generic.List<string>();
		
		foreach( KeyValuePair<Achievement.Type, AchievementCounter.AchievementList> pair in achievements ) {
			buttonNames.Clear();
			// Lists with fewer than three entries take the highest-numbered slots: a list of two
			// gives ICON_3 and ICON_2, matching the slots DrawAchievementsScreen draws into. Those
			// slots are then centred horizontally.
			for( int i = 3; i > 3-pair.Value.Count; --i )
				buttonNames.Add("ACHIEVEMENT_"+((int)pair.Key+1)+"_ICON_"+i);
			Utils.CenterElemsWidth(buttonNames);
		}
	}
	
	void DrawAchievementsScreen() {
		if ( PelbevikButtonManager.Button(Master2D.Rectangle("INTERFACE_BACK"), translator.Translate("back"), GUIStyles.GetStyle("button_back"), ButtonType.BACK) )
			showingAchievements = false;

		
		for( int i=1; i<=4; ++i ) DrawColor(Master2D.Rectangle("ACHIEVEMENTS_LINE_"+i), Globals.lineColor);
		
		GUI.color = Color.black;
		GUIStyle s = GUIStyles.GetStyle("screen_title_score");
		GUI.Label(Master2D.Rectangle("ACHIEVEMENTS_TITLE"), translator.Translate("achievements_title"), s);
		GUI.color = Color.white;
		
		// Draw Total
		s = GUIStyles.GetStyle("text_black");
		GUI.DrawTexture( Master2D.Rectangle("ACHIEVEMENTS_TOTAL_ICON"), coinIcon, ScaleMode.ScaleToFit );
		GUI.Label( Master2D.Rectangle("ACHIEVEMENTS_TOTAL_TEXT"), totalCoins.ToString(Globals.numberFormat)+" "+translator.Translate("total"), s);
		
		// Show boards
		if ( PelbevikButtonManager.Button(Master2D.Rectangle("ACHIEVEMENTS_INFO"), translator.Translate(showingAchInfo?"cups":"info"), GUIStyles.GetStyle("button_green")) )
			showingAchInfo = !showingAchInfo;
		
		foreach( KeyValuePair<Achievement.Type, AchievementCounter.AchievementList> pair in achievements ) {
			string baseName      = "ACHIEVEMENT_"+((int)pair.Key+1),
				   translationKey= "achievement_"+pair.Key;
			
			string titleText = translator.Translate(translationKey+"_title");
			GUI.Label( Master2D.Rectangle(baseName+"_TITLE"), titleText, blackTextCA );
			
			// Show Info
			if ( showingAchInfo ) {
				string text = translator.Translate(translationKey+"_info");
				GUI.Label( Master2D.Rectangle(baseName+"_INFO"), text, GUIStyles.GetStyle("text_black_small") );
			}
			// Show cups
			else {
				// totalCoinsEarned sums the rewards for this achievement type only.
				int totalCoinsEarned = 0, actualIndex = 0;
				foreach( Achievement ach in pair.Value ) {
					// Right-aligns short lists into the three slots: with two achievements,
					// actualIndex 0 and 1 become slots 1 and 2, which are silver and gold.
					int index = actualIndex + (3-pair.Value.Count);
				
					bool wasUnlocked = false;
					// Achievements for which the counter's IsUnlocked returns true add their
					// reward to this type's coin label and get the new-achievement banner.
					if ( achievementsCounter.IsUnlocked(ach) ) {
						totalCoinsEarned += ach.reward;
						wasUnlocked = true;
					}
				
					bool enabled = ach.unlocked;
					// Held locked until UnlockAchievements removes it from the queue, which gives
					// the one-by-one reveal.
					if( achievementsToUnlock.Contains(ach) ) enabled = false;
					GUI.color     = enabled? cupColors[index] : Color.white;
				
					string iconName    = baseName+"_ICON_"+(index+1);
					Texture2D icon = enabled ? unlockedAchievementIcon : lockedAchievementIcon;
					GUI.DrawTexture(Master2D.Rectangle(iconName), icon, ScaleMode.ScaleToFit );
					
					GUI.color = Color.white;
					// The banner appears only after the cup has been revealed.
					if( enabled && wasUnlocked ) GUI.DrawTexture(Master2D.Rectangle(iconName), newAchievementBanner, ScaleMode.ScaleToFit );
				
					actualIndex++;
				}
			
				// The coin line is drawn only when this type earned something.
				if( totalCoinsEarned > 0 ) {
					GUI.color = Color.white;
					GUI.Label( Master2D.Rectangle(baseName+"_COINS_TEXT"), "+"+totalCoinsEarned.ToString(Globals.numberFormat), blackTextRA);
					GUI.DrawTexture( Master2D.Rectangle(baseName+"_COINS_ICON"), coinIcon, ScaleMode.ScaleToFit );
			}
			}
		}
	}
	
	System.Collections.IEnumerator UnlockAchievements() {
		// Sorting first fixes the reveal order, since entries leave the queue from the front.
		achievementsCounter.SortUnlocked();
		achievementsToUnlock = new LinkedList<Achievement>(achievementsCounter.unlocked);
		
		yield return new WaitForSeconds(timeToAchievementAnimation);
		
		while( achievementsToUnlock.Count > 0 ) {
			// Each removal reveals one more cup on the next repaint.
			achievementsToUnlock.RemoveFirst();
			yield return new WaitForSeconds( timeBetweenAchievements );
		}
	}
	
	void ShowAchievements() {
		showingAchievements = true;
		if ( !animatedAchievements ) {
			// Started by name so OnDisable can stop it by the same name.
			StartCoroutine("UnlockAchievements");
			animatedAchievements = true;
		}
	}
	
	void HideAchievements() {
		showingAchievements = false;
	}

	protected override void OnEnable () {
		base.OnEnable ();
		showingAchievements = false;
		// Example: balance 120, distance 15 and achievements 5 give totalCoins 100, and the
		// count-up adds 20 back to reach 120. The Max keeps the start at zero when the balance is
		// smaller than the rewards.
		distanceCoins     = coins.coinsEarned;
		achievementsCoins = achievementsCounter.totalCoinsEarned;
		earnedCoins		  = 0;
		totalCoins		  = Mathf.Max( Profile.activeProfile.GetCoins() - distanceCoins - achievementsCoins, 0 );
		// Started by name so OnDisable and play again can stop it before it finishes.
		StartCoroutine("DoAnimateCoins");
	}

	protected override void OnDisable(){
		base.OnDisable();
		// Clearing this lets the cup reveal run again the next time the screen is shown.
		animatedAchievements = false;
		StopCoroutine("UnlockAchievements");
		StopCoroutine("DoAnimateCoins");
	}

	System.Collections.IEnumerator DoAnimateCoins() {
		yield return new WaitForSeconds(timeToCoinAnimation);
		// Counts the combined reward in a single coroutine; it is started by reference, so
		// stopping DoAnimateCoins by name after this point does not stop it.
		StartCoroutine( CountDownCoins(distanceCoins+achievementsCoins) );
	}
	
	System.Collections.IEnumerator CountDownCoins( int toAdd ) {
		// A zero or negative toAdd ends at once, with no sound.
		while( toAdd > 0 ) {
			--toAdd;
			++totalCoins;
			++earnedCoins;
			PlaySound(sound_coinAdded);
			yield return new WaitForSeconds(timeBetweenCoins);
		}
	}

	private void PlaySound(string sound){
		ManagedClip clip = ManagedAudio.GetClip(sound);
		if (clip != null){
			clip.PlayOnce();
		}
	}

	void DrawUpperBlock( bool isChallenge, bool loggedIn ) {		
		// Window Background
		GUIStyle s			 = GUIStyles.GetStyle("inset_background");
		// The border style is drawn over the background style on the same rectangle.
		GUI.Label( Master2D.Rectangle("GAME_OVER_TOP"), string.Empty, s );
		s					= GUIStyles.GetStyle("inset_border");
		GUI.Label( Master2D.Rectangle("GAME_OVER_TOP"), string.Empty, s );

		// Set Title
		Color c = GUI.contentColor;
		GUI.contentColor = FadedColor(Color.black);
		// Only a strictly higher score wins, so equal scores show challenge_lost; without a Score
		// object the plain game_over title is used.
		string titleKey = isChallenge && scoring != null ? (scoring.score > activeChallenge.score ? "challenge_won" : "challenge_lost") : "game_over";
		s					= GUIStyles.GetStyle("screen_title_score");
		GUI.Label( Master2D.Rectangle("GAME_OVER_TOP_TITLE"), translator.Translate( titleKey ), s);
		GUI.contentColor = c;
		
		int score			 = scoring == null? 450000 : scoring.score;
		GUI.Label( Master2D.Rectangle("GAME_OVER_TOP_SUBTITLE"), translator.Translate("score"), GUIStyles.GetStyle("screen_title"));
		GUI.Label( Master2D.Rectangle("GAME_OVER_TOP_SCORE"), score.ToString(Globals.numberFormat), s );
		
		// Description Text
		s					 = GUIStyles.GetStyle("text_black");
		GUI.Label( Master2D.Rectangle("GAME_OVER_DISTANCEPOINTS_TEXT"), translator.Translate("distance") , s );
		GUI.Label( Master2D.Rectangle("GAME_OVER_ACHIEVEMENTPOINTS_TEXT"), translator.Translate("achievements") , s );
		// totalCoins and earnedCoins change during the count-up, so these labels update on every
		// repaint.
		GUI.Label( Master2D.Rectangle("GAME_OVER_TOTAL_TEXT"), translator.TranslateReplace("resulttotal", totalCoins.ToString(Globals.numberFormat)) , s );
		
		// Draw Values
		GUI.Label( Master2D.Rectangle("GAME_OVER_DISTANCEPOINTS_VALUE"), "+"+distanceCoins.ToString(Globals.numberFormat), blackTextRA);
		GUI.Label( Master2D.Rectangle("GAME_OVER_ACHIEVEMENTPOINTS_VALUE"), "+"+achievementsCoins.ToString(Globals.numberFormat), blackTextRA) ;
		GUI.Label( Master2D.Rectangle("GAME_OVER_TOTAL_VALUE"), earnedCoins.ToString(Globals.numberFormat), blackTextRA);
		
		// Separator-Line
		DrawColor(Master2D.Rectangle("GAME_OVER_ACHIEVEMENTS_LINE"), Globals.lineColor);
		
		// Draw Coin icon next to "Total:"
		GUI.DrawTexture( Master2D.Rectangle("GAME_OVER_TOTAL_ICON"), coinIcon, ScaleMode.ScaleToFit );
		
		// Hidden in challenge mode, where posting starts on GAME_ENDED instead, and after a
		// successful post.
		if( !isChallenge && !posted ) {
			Rect button		 	= Master2D.Rectangle("GAME_OVER_POST"),
					content     = Master2D.Rectangle("GAME_OVER_POST_TEXT"),
					icon        = Master2D.Rectangle("GAME_OVER_POST_ICON");
			
			string buttonText 	= translator.Translate("post_button");
			GUIStyle style 	= GUIStyles.GetStyle("button_green");
			if( ButtonWithIcon( button, content, icon, buttonText, facebookIcon, style) ) {
				StartCoroutine(PostToFacebook());
			}
		}

		if ( PelbevikButtonManager.Button(Master2D.Rectangle("GAME_OVER_ACHIEVEMENTS"), translator.Translate("achievements_view"), GUIStyles.GetStyle("button_green")) ) ShowAchievements();
		
	}
	
	/// <summary>
	/// The way into ChallengeScreen, drawn on a normal run while challenges are allowed; the bonus
	/// shows +0 until a challenge result is known.
	/// </summary>
	void DrawLowerBlock( ) {
		GUIStyle s			 = GUIStyles.GetStyle("inset_background");
		GUI.Label( Master2D.Rectangle("GAME_OVER_BOTTOM"), string.Empty, s );
		
		s					= GUIStyles.GetStyle("inset_border");
		GUI.Label( Master2D.Rectangle("GAME_OVER_BOTTOM"), string.Empty, s);
		
		s					   = GUIStyles.GetStyle("screen_title");
		GUI.Label( Master2D.Rectangle("GAME_OVER_BOTTOM_TITLE"), translator.Translate("get_coins") , s );
		
		DrawColor(Master2D.Rectangle("GAME_OVER_LINE"), Globals.lineColor);
		
		Rect button		= Master2D.Rectangle("GAME_OVER_CHALLENGE"),
		     content    = Master2D.Rectangle("GAME_OVER_CHALLENGE_TEXT"),
			 icon       = Master2D.Rectangle("GAME_OVER_CHALLENGE_ICON");
		
		string buttonText = translator.Translate("challenge_button");
		GUIStyle style	= GUIStyles.GetStyle("button_green");
		if( ButtonWithIcon( button, content, icon, buttonText, facebookIcon, style ) ) {
			Challenge();
		}
		
		// Draw Result
		s					 = GUIStyles.GetStyle("text_black");
		int bonus			 = challengeResult==ServerResponse.UNKNOWN ? 0 : ChallengeScreen.COINS_PER_CHALLENGE;
		
		GUI.DrawTexture( Master2D.Rectangle("GAME_OVER_CH_BONUS_ICON"), coinIcon, ScaleMode.ScaleToFit );
		GUI.Label( Master2D.Rectangle("GAME_OVER_CH_BONUS_TEXT"), string.Format("+{0}", bonus), s );
	}

	void DrawPagingButtons() {
		bool isChallenge = activeChallenge != null;
		
		GUIStyle s		= GUIStyles.GetStyle("button_green");
		// Back loads the main menu scene.
		if ( PelbevikButtonManager.Button(Master2D.Rectangle("GAME_OVER_MENU"), translator.Translate("_MainMenu"), s, ButtonType.BACK) ) Back();

		// Play Next Challenge
		if( isChallenge ) {
			bool _enabled = GUI.enabled;
			// The play button is greyed out while a post is running; GUI.enabled is restored
			// afterwards so later controls are unaffected.
			GUI.enabled = _enabled && !posting;
			if ( PelbevikButtonManager.Button(Master2D.Rectangle("GAME_OVER_PLAY"), translator.Translate("to_wall"), s, ButtonType.DEFAULT) )
				ToWall();
			GUI.enabled = _enabled;
		}
		// Restart Level
		else if ( PelbevikButtonManager.Button(Master2D.Rectangle("GAME_OVER_PLAY"), translator.Translate("play_again"), s, ButtonType.CUSTOM) ) {
			PlaySound(sound_playAgain);
			// Stopping the count-up and clearing animatedAchievements resets the screen before the
			// overlay fades everything out.
			StopCoroutine("DoAnimateCoins");
			animatedAchievements	= false;

			overlay.Disable ();
		}
	}
	
	bool ButtonWithIcon( Rect backgroundRect, Rect contentRect, Rect iconRect, string content, Texture2D icon, GUIStyle style ) {
		// The button is drawn with no text; its label is drawn separately inside contentRect.
		bool pressed = PelbevikButtonManager.Button(backgroundRect, string.Empty, style, ButtonType.DEFAULT);
		
		GUI.DrawTexture( iconRect, icon, ScaleMode.ScaleToFit);
		Texture2D background = style.normal.background;
		// Dropping the background for the label stops the button background from being drawn a
		// second time in contentRect; it is put back because the same style object is used again.
		style.normal.background = null;
		GUI.Label( contentRect, content, style);
		style.normal.background = background;
		
		return pressed;
	}
	
	// Implement IClosableWindow
	public override void Back() {
		base.Back();
		SceneLoader.LoadScene("_Load_MainMenu");
	}
	
	System.Collections.IEnumerator PostToFacebook() {
		if ( posting || posted ) yield break; // Already tried, don't try again

		posting = true;
		if ( !Facebook.IsLoggedIn() ) {
			// Waits for login; if the player is still not logged in afterwards, nothing is posted
			// and only posting is reset.
			yield return Facebook.Login();
		}
		
		if ( Facebook.IsLoggedIn() ) {
			bool challenged   = activeChallenge != null;

			string message = challenged ? "challenge_result_progress" : "post_progress";
			popup.Enable( translator.Translate("post_title"), translator.Translate(message), Popup.Mode.TEXT_ONLY );
			
			int levelId		= LevelSelection.selectedLevel == null ? 0 : LevelSelection.selectedLevel.id;
			int vehicleId	= VehicleSelection.selectedVehicle == null ? 0 : VehicleSelection.selectedVehicle.id;
			
			int numUpgrades = VehicleSelection.selectedUpgrades.Count;
			// Copies the selected upgrade ids, in order, into an array for the save request.
			int[] upgrades = new int[numUpgrades];
			int i = 0;
			while( i < numUpgrades ) {
				upgrades[i] = VehicleSelection.selectedUpgrades[i].id;
				i++;
			}

			// A challenge result also carries the challenge hash.
			SaveRequest req   = challenged ? new SaveRequest (scoring.score, levelId, vehicleId, upgrades, Facebook.user.id, activeChallenge.hash)
			                               : new SaveRequest (scoring.score, levelId, vehicleId, upgrades, Facebook.user.id);
			yield return req.Start();
			
			string feedback;
			// Only a successful save leads to a feed post and sets posted; a failed save leaves
			// posted false, so the post button stays available.
			if ( req.result ) {
				if( challenged ) {
					// Post result to challenger's wall
					bool won = scoring.score > activeChallenge.score;
					
					Hashtable post	= won ? FacebookConfig.GetWinningPost(translator, Facebook.user, activeChallenge.challenger, scoring.score)
					        			  : FacebookConfig.GetLosingPost(translator, Facebook.user, activeChallenge.challenger, activeChallenge.score);

					// Graph API path of the challenger's feed.
					string path		= string.Format("/{0}/feed", activeChallenge.challenger.id);
					yield return Facebook.GraphRequest( path, "POST", post );
					
					feedback		= translator.Translate("challenge_result_success");
				}
				else{
					Hashtable post  = FacebookConfig.GetScorePost( translator, Facebook.user.name, scoring.score, levelId, vehicleId );
					yield return Facebook.GraphRequest("/me/feed", "POST", post );
					feedback		= translator.Translate("post_success");
				}
				posted 				= true;
			}
			else {
				feedback			= translator.Translate(challenged ? "challenge_error" : "post_error");
			}

			// posting is cleared only after this popup call returns.
			yield return popup.Enable( translator.Translate("post_title"), feedback, Popup.Mode.SINGLE_BUTTON);
		}
		posting = false;
	}

	Coroutine Challenge () {
		return StartCoroutine(_Challenge());
	}
	
	System.Collections.IEnumerator _Challenge () {
		// Ignores repeated presses while a login is pending.
		if ( settingChallenge ) yield break;
		settingChallenge = true;
		
		if ( !Facebook.IsLoggedIn() )
			yield return Facebook.Login();
		if ( Facebook.IsLoggedIn() ) {
			// Only this screen fades out: disabling its overlay would let the game restart the race.
			Disable();
			challengeScreen.Enable();
		}
		
		settingChallenge = false;
	}
	
	void ToWall () {
		if( activeChallenge != null ) {
			string url = string.Format("top.location.href = 'http://www.facebook.com/profile.php?id={0}&sk=wall';", activeChallenge.challenger.id);
			Application.ExternalEval(url);
		}
	}

	/// <summary>
	/// GAME_START clears the post state for a new race; GAME_ENDED posts automatically in
	/// challenge mode.
	/// </summary>
	void OnGeneralEvent( RaceEvents.EventType type, float timestamp ) {
		// Reset post checks
		if( type == RaceEvents.EventType.GAME_START ) {
			// Lets the post button show again for the new race.
			posted = false;
			challengeResult = ServerResponse.UNKNOWN;
		}
		
		// Post to Facebook if this was a challenge
		if( type == RaceEvents.EventType.GAME_ENDED ) {
			// In challenge mode the result is posted without a button press.
			if ( activeChallenge != null  )
				StartCoroutine(PostToFacebook());
		}
	}
	
	protected void OnDestroy () {
		base.OnDestroy ();
		// Stops any posting or animation coroutine before the event handler is removed.
		StopAllCoroutines();
		RaceEvents.onGeneralEvent -= OnGeneralEvent;
	}
}
