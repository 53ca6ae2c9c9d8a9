/*
 * Shows a paged grid of collectable cards, redeems gifts received through Facebook, and opens the
 * store's card viewer when a card is picked. Start sizes each database page to the grid's cell
 * count. It then runs InitCards, which first redeems gifts, then loads the page for the redeemed
 * or first new gift (or offset 0), and selects the redeemed card. The prev/next bar pages through
 * the database with a fade out, load, fade in, guarded by the loading flag. receivedGiftsHash is
 * set from outside through SetGiftHash and is cleared by the redeem pass that sends it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CollectableSelector : GuiScreen {

	private CollectableDatabase _collectableData;
	private Popup _popup;
	
	public StoreScreen store;
	public Texture2D cardBack;
	public Texture2D prevArrow;
	public Texture2D prevArrowHover;
	public Texture2D nextArrow;
	public Texture2D nextArrowHover;
	public Texture2D coinIcon;
	/// <summary>
	/// Angles in degrees passed to GUIUtility.RotateAroundPivot for owned and locked cards.
	/// </summary>
	public float purchasedCardRotation = 3f;
	public float lockedCardRotation;
	public float fadeDuration;
	private bool loading = false;
	private float contentAlpha = 1f;
	public bool redeemGiftsInEditor = true;
	/// <summary>
	/// Card id of a redeemed gift, or -1 when there is none; set by _UpdateCollectables and reset
	/// by InitCards once selected.
	/// </summary>
	private int redeemedGiftId = -1;
	public static string receivedGiftsHash {get; private set;}
	private List<int> _newGifts = new List<int>();
	
	/// <summary>
	/// Stores the hash that the next _UpdateCollectables sends with its redeem request.
	/// </summary>
	public static void SetGiftHash(string giftHash) {
		receivedGiftsHash = giftHash;
	}
	
	protected CollectableDatabase collectableData {
		get {
			if(_collectableData == null) _collectableData = Utils.GetComponentWithTag<CollectableDatabase>("DataCollection");
			return _collectableData;
		}
	}
	
	protected Popup popup {
		get {
			if(_popup == null) _popup = Utils.GetComponentWithTag<Popup>();
			return _popup;
		}
	}
	
	/// <summary>
	/// True while the popup waits for input; card clicks are ignored then.
	/// </summary>
	protected bool popupActive {
		get {
			return popup.state == Popup.State.WAITING;
		}
	}
	
	protected void Start () {
		base.Start ();
		
		TableSettings settings = Master2D.GetElement2D("CARDS_GRID").tableSettings;
		// Page size equals the grid's cells, e.g. 2 rows by 4 columns gives 8 cards per page.
		collectableData.capacity = settings.rows * settings.columns;
		
		StartCoroutine(InitCards());
	}
	
	IEnumerator InitCards() {
		// Redeeming runs first so the page chosen below can point at a freshly received card; when
		// it exits early, both checks fail and loadId stays 0.
		yield return UpdateCollectables();
		
		int loadId = 0;
		if(redeemedGiftId >= 0) {
			loadId = collectableData.FirstOfPageWithCard(redeemedGiftId);
		}
		else if(newGifts.Count > 0) {
			loadId = collectableData.FirstOfPageWithCard(newGifts[0]);
		}
		
		yield return collectableData.Load(loadId);
		
		if(redeemedGiftId >= 0) {
			CollectableInfo card = collectableData.GetCollectable(redeemedGiftId);
			// Reset to -1 first so the redeemed card is selected only once.
			redeemedGiftId = -1;
			SelectCollectable(card);
		}
	}
	
	protected override void OnReady ()
	{
		FadeIn (1f);
	}
	
	protected override void DrawGUI() {
		GUIStyle style = GUIStyles.GetStyle("screen_title");
		
		GUI.Label (Master2D.Rectangle("STORE_TITLE"), 
			translator.Translate("store_collectables").ToUpper(), 
			style);
		
		DrawColor (Master2D.Rectangle("STORE_TITLE_LINE"),
			FadedColor(Globals.lineColor));
		
		
		style = GUIStyles.GetStyle("text_black");
		// Style alignment and GUI.color are shared state, so both are cached here and restored
		// after the grid is drawn.
		TextAnchor cache = style.alignment;
		style.alignment = TextAnchor.MiddleCenter;
		Color c = GUI.color;
		GUI.color = FadedColor(new Color(1f,1f,1f,contentAlpha));
		if(collectableData.loading) {
			GUI.Label(Master2D.Rectangle("CARDS_GRID"), translator.Translate("cards_loading"), style);
		}
		else {
			DrawCards();
		}
		style.alignment = cache;
		GUI.color = c;
		
		
		bool hasCollectables = collectableData.collectables.Length > 0;
		// The label is 1-based: with currentOffset 8 and 8 cards it reads 9 to 16; an empty page
		// reads 0 to 0.
		int low = hasCollectables ? (collectableData.currentOffset +1) : 0;
		int high = hasCollectables ? (low + (collectableData.collectables.Length-1)) : 0;
		
		string curRange = translator.TranslateReplace("cards_visible", new string[]{low.ToString(Globals.numberFormat), high.ToString(Globals.numberFormat)}).ToUpper();
		GUI.Label(Master2D.Rectangle("STORE_BAR_CENTER"), curRange, GUIStyles.GetStyle("bar_black_center"));
		// The arrow is a live button only when a previous page exists and no page change is
		// running; otherwise a plain label with the hover texture stands in its place.
		if(collectableData.hasPrev && !loading) {
			if(PelbevikButtonManager.Button(Master2D.Rectangle("STORE_BAR_LEFT"), string.Empty, GUIStyles.GetStyle("bar_black_left"), ButtonType.SELECTION)) {
				LoadPrev();
			}
			GUI.DrawTexture(Master2D.Rectangle("STORE_BAR_ARROW_LEFT"), prevArrow);
		}
		else {
			GUI.Label(Master2D.Rectangle("STORE_BAR_LEFT"), string.Empty, GUIStyles.GetStyle("bar_black_left"));
			GUI.DrawTexture(Master2D.Rectangle("STORE_BAR_ARROW_LEFT"), prevArrowHover);
		}
		
		if(collectableData.hasNext && !loading) {
			if(PelbevikButtonManager.Button(Master2D.Rectangle("STORE_BAR_RIGHT"), string.Empty, GUIStyles.GetStyle("bar_black_right"), ButtonType.SELECTION)) {
				LoadNext();
			}
			GUI.DrawTexture(Master2D.Rectangle("STORE_BAR_ARROW_RIGHT"), nextArrow);
		}
		else {
			GUI.Label(Master2D.Rectangle("STORE_BAR_RIGHT"), string.Empty, GUIStyles.GetStyle("bar_black_right"));
			GUI.DrawTexture(Master2D.Rectangle("STORE_BAR_ARROW_RIGHT"), nextArrowHover);
		}
		
		
		
		
		style = GUIStyles.GetStyle("button_green");
		// With no previous scene the button returns to _MainMenu and is labelled with that key;
		// otherwise it returns to the previous scene labelled back.
		string back = string.IsNullOrEmpty(SceneLoader.previousScene) ? "_MainMenu" : SceneLoader.previousScene;
		string tr = back == "_MainMenu" ? back : "back";
		if(PelbevikButtonManager.Button(Master2D.Rectangle("STORE_MENU"), translator.Translate(tr), style, ButtonType.BACK)) {
			store.Back (back);
		}
	}
	
	private void DrawCards() {
		Element2D grid = Master2D.GetElement2D("CARDS_GRID");
		
		int l = collectableData.collectables.Length;
		if(l > 0) {
			Rect firstCell = grid.tableSettings.GetRect(grid.rect, 0, 0);
			
			for(int i=0; i<l; i++) {
				CollectableInfo card = collectableData.collectables[i];
				// Integer division already floors i / columns, so with 4 columns index 5 lands in
				// row 1, column 1.
				int row = Mathf.CeilToInt(i / grid.tableSettings.columns);
				int column = i % grid.tableSettings.columns;
				Rect uiLocation = grid.tableSettings.GetRect(grid.rect, column, row);
				
				Rect r = uiLocation;
				r.x = uiLocation.x;
				r.y = uiLocation.y;
				
				// The button is evaluated before the card is drawn over it; the popupActive check
				// drops clicks while a popup waits.
				if(PelbevikButtonManager.Button(uiLocation, string.Empty, GUIStyles.GetStyle("blank"), ButtonType.DEFAULT) && !popupActive) {
					SelectCollectable(card);
				}
				
				if(card.purchased) {
					if(card.picLoaded) {
						// Rotation changes GUI.matrix around the cell's centre; resetting to
						// identity right after keeps it off later cells.
						GUIUtility.RotateAroundPivot(purchasedCardRotation, new Vector2(r.x + r.width*0.5f, r.y + r.height*0.5f));
						GUI.DrawTexture(r, card.picture, ScaleMode.ScaleToFit);
						GUI.matrix = Matrix4x4.identity;
					}
					else {
						GUIStyle s = GUIStyles.GetStyle("text_grey");
						TextAnchor cache = s.alignment;
						s.alignment = TextAnchor.MiddleCenter;
						GUI.Label(r, translator.Translate("cards_loading"), s);
						s.alignment = cache;
					}
				}
				else {
					GUIUtility.RotateAroundPivot(lockedCardRotation, new Vector2(r.x + r.width*0.5f, r.y + r.height*0.5f));
					GUI.DrawTexture(r, cardBack, ScaleMode.ScaleToFit);
					GUI.matrix = Matrix4x4.identity;
					
					GUIStyle costLabelStyle = GUIStyles.GetStyle("text_white");
					TextAnchor cache = costLabelStyle.alignment;
					costLabelStyle.alignment = TextAnchor.MiddleCenter;
					Rect costLabelRect = Master2D.Rectangle("CARDS_COST");
					// CARDS_COST is laid out for the first cell; it is shifted by this cell's
					// offset from the first cell and given the cell's width.
					costLabelRect.x = firstCell.x + (r.x - firstCell.x);
					costLabelRect.y += (r.y - firstCell.y);
					costLabelRect.width = r.width;
					GUI.Label(costLabelRect, card.cost.ToString(Globals.numberFormat), costLabelStyle);
					
					costLabelStyle.alignment = cache;
				}
			}
		}
		else {
			GUIStyle s = GUIStyles.GetStyle("text_grey");
			TextAnchor cache = s.alignment;
			s.alignment = TextAnchor.MiddleCenter;
			
			// An empty page shows the no-cards and no-connection texts on two lines.
			string msg = string.Format("{0}\n{1}",
				translator.Translate("no_cards"), 
				translator.Translate("no_connection"));
			GUI.Label(grid.rect, msg, s);
			s.alignment = cache;
		}
	}
	
	private Coroutine LoadNext() {
		return StartCoroutine(Load (true));
	}
	
	private Coroutine LoadPrev() {
		return StartCoroutine(Load (false));
	}
	
	/// <summary>
	/// Fades the grid out over half of fadeDuration, loads the next or previous page, clears
	/// loading, then fades back in over the other half.
	/// </summary>
	private IEnumerator Load (bool next) {
		// Set before the fade-out, so the arrows take no second click until the page is in.
		loading = true;
		
		// Stopping by name ends a fade still running so two fades don't write contentAlpha at
		// once; the string form of StartCoroutine lets StopCoroutine(string) find it.
		StopCoroutine("FadeContent");
		yield return StartCoroutine("FadeContent", new FadeInfo(0f, fadeDuration * 0.5f));
		
		yield return next ? collectableData.LoadNext () : collectableData.LoadPrev();
		
		loading = false;
		
		yield return StartCoroutine("FadeContent", new FadeInfo(1f, fadeDuration * 0.5f));
	}
	
	/// <summary>
	/// Starts from the current alpha, so an interrupted fade continues from where it stopped; the
	/// final assignment lands exactly on the target.
	/// </summary>
	private IEnumerator FadeContent(FadeInfo info) {
		float start = contentAlpha;
		Timer t = new Timer(info.duration, true);
		while(t) {
			contentAlpha = Mathf.Lerp(start, info.targetValue, t.progress);
			yield return null;
		}
		contentAlpha = info.targetValue;
	}
	
	private void SelectCollectable(CollectableInfo c) {
		if(c == null) return;
		store.ViewCard(c);
	}
	
	public List<int> newGifts {
		get {
			return _newGifts;
		}
		
		private set {
			_newGifts = value;
		}
	}
	
	public Coroutine UpdateCollectables() { return StartCoroutine(_UpdateCollectables()); }
	
	private IEnumerator _UpdateCollectables() {
		// Exits in the editor when redeemGiftsInEditor is off and whenever the user is not logged
		// in, leaving newGifts and the stored hash untouched.
		if((Application.isEditor && !redeemGiftsInEditor) || !Facebook.IsLoggedIn()) yield break;
		
		newGifts.Clear();
		// The hash is read and cleared together, so each received hash goes out in one redeem
		// request.
		string hash = receivedGiftsHash;
		receivedGiftsHash = string.Empty;
		redeemedGiftId = -1;
		
		Translator t = Localization.GetTranslator("localization");
		yield return Localization.WaitForTranslator();
		popup.Enable(t.Translate("receive_title"), t.Translate("receive_text"), Popup.Mode.TEXT_ONLY);
		
		RedeemGiftsRequest req = new RedeemGiftsRequest (Facebook.user.id, 
			hash);
		Coroutine check = req.Start();
		
		// The request runs meanwhile; waiting a second first keeps the popup up at least that long
		// even on a fast reply.
		yield return new WaitForSeconds(1f);
		yield return check;
		
		newGifts = req.result;
		redeemedGiftId = req.requestedId;
		
		// Redeemed ids reach the active profile before the popup closes.
		Profile.activeProfile.RedeemCollectables(req.result);
		
		popup.Disable();
	}
	
	/// <summary>
	/// Yields each frame while a page change runs; finishes at once when none is running.
	/// </summary>
	public Coroutine WaitForUpdate() { return StartCoroutine(_WaitForUpdate());}
	
	private IEnumerator _WaitForUpdate() {
		while(loading) {
			yield return null;
		}
	}
}
