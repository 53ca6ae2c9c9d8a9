/*
 * Shows a two-line achievement banner. Start builds one child HUDIcon per line. DisplayMessage
 * plays the activation sound and runs DoDisplay, which fades in while scaling both lines up,
 * holds, then fades out. The fades write the inherited alpha, and UpdateAlpha copies a value onto
 * both icons. The scale property writes both line transforms at once.
 */
using UnityEngine;
using System.Collections;


public class AchievementMessage : HUDMessage {
	public float displayTime = 0.8f;
	private const float scaleTime = 0.5f;
	private const float fadeTime = 0.3f;
	
	public string sound_activate;
	
	public Texture2D lineOne;
	public Texture2D lineTwo;
	public string elem_lineOne;
	public string elem_lineTwo;
	
	private HUDIcon icon_lineOne;
	private HUDIcon icon_lineTwo;
	
	private Transform trans_lineOne;
	private Transform trans_lineTwo;
	
	/// <summary>
	/// When true, the lines grow from zero to full size while fading in.
	/// </summary>
	private bool useScaleIn = true;
	
	private Vector3 scale {
		set {
			trans_lineOne.localScale = value;
			trans_lineTwo.localScale = value;
		}
	}
	
	protected override void Start () {
		icon_lineOne = CreateHudIcon(elem_lineOne, lineOne, "LineOne", out trans_lineOne);
		icon_lineTwo = CreateHudIcon(elem_lineTwo, lineTwo, "LineTwo", out trans_lineTwo);

		base.Start();
	}

	/// <summary>
	/// Creates a child on this object's layer so it draws with the message, and passes its
	/// transform back through trans for scaling. The icon is placed by the named 2D element and
	/// draws the texture directly rather than from an atlas.
	/// </summary>
	protected HUDIcon CreateHudIcon (string element, Texture2D texture, string name, out Transform trans) {
		GameObject go = new GameObject(name);
		go.layer = gameObject.layer;
		go.transform.parent = transform;
		trans = go.transform;
		
		HUDIcon hudIcon = go.AddComponent<HUDIcon>();
		hudIcon.rectangleSettings.useElement2D = true;
		hudIcon.rectangleSettings.element2DName = element;
		hudIcon.texture = texture;
		hudIcon.useAtlas = false;

		return hudIcon;
	}
	
	public override Coroutine DisplayMessage() {
		ManagedClip clip = ManagedAudio.GetClip(sound_activate);
		if (clip != null)
			clip.PlayOnce();
		// A new display restarts the sequence instead of running two at once; stopping all also
		// ends the fade and scale it started.
		StopAllCoroutines();
		return StartCoroutine("DoDisplay");
	}
	/// <summary>
	/// Stopping everything halts fade and scale midway, and alpha 0 hides the banner at whatever
	/// scale it reached.
	/// </summary>
	public override void CancelDisplay() {
		StopAllCoroutines();
		alpha = 0;
	}

	/// <summary>
	/// The scale-in is started but not awaited. With a 0.5 s scale and a 0.3 s fade, the lines keep
	/// growing for 0.2 s after reaching full opacity. With the default timings the banner is
	/// visible for 0.3 + 0.8 + 0.3 = 1.4 s.
	/// </summary>
	private IEnumerator DoDisplay() {
		if (useScaleIn) StartCoroutine(DoScale(0, 1));
		yield return StartCoroutine(DoFade(0, 1));
		
		yield return new WaitForSeconds(displayTime);
		
		yield return StartCoroutine(DoFade(1, 0));
	}
	private IEnumerator DoScale (float from, float to) {
		Timer t = new Timer(scaleTime);
		while (t) {
			scale = Vector3.one*Mathf.Lerp(from, to, t.progress);
			yield return null;
		}
		// Setting the end value after the loop makes the final state exactly to, whatever progress
		// the last frame reached.
		scale = Vector3.one * to;
	}
	private IEnumerator DoFade (float from, float to) {
		Timer t = new Timer(fadeTime);
		while (t) {
			alpha = Mathf.Lerp(from, to, t.progress);
			yield return null;
		}
		// As in DoScale, the fade ends exactly on to.
		alpha = to;
	}
	
	public override void UpdateAlpha (float alpha) {
		// Alpha can arrive before Start has built the icons, and is then dropped.
		if (icon_lineOne==null || icon_lineTwo==null)
			return;
		icon_lineOne.alpha = alpha;
		icon_lineTwo.alpha = alpha;
	}
}
