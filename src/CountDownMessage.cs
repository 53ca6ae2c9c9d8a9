/*
 * Counts down on screen. Awake builds a child HUDNumber from the font sheet, and each
 * DisplayMessage shows countDownAmount down to 1, each for timePerCount seconds with a beep.
 * numberAlpha gates the number, and UpdateAlpha multiplies the message's alpha by it, so the
 * number shows only while a count is up. A display started during another waits for that one to
 * finish.
 */
using UnityEngine;
using System.Collections;

public class CountDownMessage : HUDMessage {
	public int countDownAmount = 3;
	public float timePerCount = 1.0f;
	
	public Texture2D atlas;
	
	public Texture2D fontSheet;
	public int horCount;
	public int verCount;
	
	public string element_number;
	
	private HUDNumber hudNumber;
	
	private float _numberAlpha;
	/// <summary>
	/// Stores the gate and pushes it to the number once that is initialized; before then only the
	/// stored value changes.
	/// </summary>
	private float numberAlpha {
		get {
			return _numberAlpha;
		}
		set {
			_numberAlpha = value;
			if (hudNumber!=null && hudNumber.initialized) {
				hudNumber.alpha = value;
			}
		}
	}
	

	/// <summary>
	/// Sound names per count, used in order and wrapping around. The list needs at least one entry,
	/// since the index is taken modulo its length.
	/// </summary>
	public string[] sound_counts = new string[] { "countdown_count" };
	
	protected override void Start () {
		StartCoroutine(WaitAndHide());
		
		base.Start();
	}
	
	/// <summary>
	/// Waits one frame before hiding the number.
	/// </summary>
	private IEnumerator WaitAndHide () {
		yield return null;
		hudNumber.alpha = 0;
	}
	
	
	private bool showingMessage = false;
	
	private void Awake () {
		InitialzeMessage();
	}
	
	private void InitialzeMessage () {
		CreateHUDNumber();
	}
	
	/// <summary>
	/// Runs from Awake, so hudNumber exists before Start or any display uses it.
	/// </summary>
	private void CreateHUDNumber () {
		GameObject go = new GameObject("Number");
		go.transform.parent = transform;
		go.layer = gameObject.layer;
		
		hudNumber = go.AddComponent<HUDNumber>();

		HUDIcon.RectangleSettings rs = new HUDIcon.RectangleSettings();

		rs.useElement2D = true;
		rs.element2DName = element_number;

		hudNumber.elements= new HUDIcon.RectangleSettings[] { rs };

		hudNumber.fontSheet = fontSheet;
		
		hudNumber.horCount = horCount;
		hudNumber.verCount = verCount;
	}
	
	public override Coroutine DisplayMessage () {
		return StartCoroutine("ShowMessage");
	}
	
	private IEnumerator ShowMessage () {
		while (showingMessage) {
			yield return null;
		}
		showingMessage = true;
		
		// With the defaults 3 and 1 s, the numbers 3, 2, 1 each show for one second. A value of
		// zero or less shows nothing and only clears the busy flag.
		int i = countDownAmount;
		while (i > 0) {
			numberAlpha = 1.0f;
			hudNumber.UpdateNumber(i);

			// The first count plays the first sound, the next the second, wrapping around the list.
			ManagedClip countBeep = ManagedAudio.GetClip(sound_counts[Mathf.Abs(i-countDownAmount)%sound_counts.Length]);
			if (countBeep != null)
				countBeep.PlayOnce();

			yield return new WaitForSeconds(timePerCount);
			numberAlpha = 0f;
			i--;
		}
		
		showingMessage = false;
	}
	
	public override void CancelDisplay () {
		StopCoroutine("RemoveMessage");
		StopCoroutine("ShowMessage");
		
		showingMessage = false;
		numberAlpha = 0;
	}
	
	public override void UpdateAlpha (float alpha) {
		if (hudNumber!=null && hudNumber.initialized) {
			hudNumber.UpdateAlpha(alpha * numberAlpha);
		}
	}
}
