/*
 * DisplayMessage plays the activation clip when one is found and runs a single display sequence.
 * The sequence fades in while scaling up from zero, holds for displayTime, then fades out. The
 * returned coroutine ends after the fade-out, which lets HUD queue further messages behind it.
 * CancelDisplay halts the sequence and hides the image.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// When Displaying shows an image in the size it was first loaded in
/// </summary>
public class HUDImageMessage : HUDMessage
{
	private const float scaleTime = 0.5f;
	public float displayTime = 0.8f;
	private const float rotTime = 0.5f;
	private const float fadeTime = 0.3f;
	
	public string sound_activate;
	
	private bool useScaleIn = true;
	private bool useRotateIn = false;

	public Texture2D atlas;
	public string atlasBinding;
	
	public HUDIcon.RectangleSettings locationSettings;
	
	HUDIcon icon;
	
	protected override void Start ()
	{
		icon = gameObject.AddComponent<HUDIcon>();
		icon.rectangleSettings = locationSettings;
		icon.texture = atlas;
		icon.atlasBinding = atlasBinding;
		icon.useAtlas = true;
		
		icon.stretching = HUDIcon.ContentStretch.fitWidthCenterAligned;
		
		base.Start ();
	}
	
	public override Coroutine DisplayMessage()
	{
		var clip = ManagedAudio.GetClip(sound_activate);
		if(clip != null)
			clip.PlayOnce();
		
		// Restarting cuts off a display already running, with the fade and scale it started.
		StopAllCoroutines();
		return StartCoroutine("DoDisplay");
	}
	
	public override void CancelDisplay()
	{
		StopAllCoroutines();
		this.alpha = 0;
	}
	
	private IEnumerator DoDisplay()
	{
		if(useScaleIn)
			StartCoroutine(DoScale(0, 1));
		if(useRotateIn)
			StartCoroutine(DoRotation(1));
		// Only the fades are awaited. The scale runs alongside and lasts 0.2 s longer than the
		// fade-in. With the defaults the whole display takes 0.3 + 0.8 + 0.3 = 1.4 s.
		yield return StartCoroutine(DoFade(0, 1));
		yield return new WaitForSeconds(displayTime);
		yield return StartCoroutine(DoFade(1, 0));
	}
	
	private IEnumerator DoScale(float from, float to)
	{
		var t = new Timer(scaleTime);
		while(t)
		{
			trans.localScale = Vector3.one * Mathf.Lerp(from, to, t.progress);
			yield return null;
		}
		trans.localScale = Vector3.one * to;
	}
	
	private IEnumerator DoRotation(int revolutions)
	{
		// Stretching is switched to stretch only while spinning and set back to fit width
		// afterwards.
		icon.stretching = HUDIcon.ContentStretch.stretch;
		
		// One revolution over 0.5 s gives 2π / 0.5 ≈ 12.57 per second; each frame applies that
		// rate scaled by deltaTime.
		float radPerSecond = revolutions * Mathf.PI * 2f / rotTime;
		
		var t = new Timer(rotTime);
		var cachedRot = trans.rotation;
		while(t)
		{
			trans.RotateAround(trans.forward, (radPerSecond) * Time.deltaTime);
			yield return null;
		}
		
		// Restores the rotation saved at the start, so any frame-timing overshoot does not leave
		// the image tilted.
		trans.rotation = cachedRot;
		icon.stretching = HUDIcon.ContentStretch.fitWidthCenterAligned;
	}
	
	private IEnumerator DoFade(float from, float to)
	{
		var t = new Timer(fadeTime);
		while(t)
		{
			// Goes through the alpha setter, so the value becomes this element's local alpha and
			// is still multiplied by the HUD's global alpha.
			this.alpha = Mathf.Lerp(from, to, t.progress);
			yield return null;
		}
		
		this.alpha = to;
	}
	
	public override void UpdateAlpha(float alpha)
	{
		if(icon == null)
			return;
		
		icon.alpha = alpha;
	}
}
