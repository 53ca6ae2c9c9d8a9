/*
 * Shows a single "go" image taken from an atlas binding. Awake builds the child HUDImage, and each
 * DisplayMessage shows it for goTime seconds while playing the go sound. imageAlpha gates the
 * image, and UpdateAlpha multiplies the message's alpha by it. A display started during another
 * waits for that one to end.
 */
using UnityEngine;
using System.Collections;

public class GoMessage : HUDMessage {
	public float goTime = 1.0f;
	
	public Texture2D atlas;
	public string binding_go;
	
	public Texture2D fontSheet;
	public string element_go;
	
	private HUDImage hudImage;
	
	private float _imageAlpha;
	private float imageAlpha {
		get {
			return _imageAlpha;
		}
		set {
			_imageAlpha = value;
			if (hudImage!=null) {
				hudImage.alpha = value;
			}
		}
	}
	
	public string sound_go = "countdown_go";
	
	protected override void Start () {
		StartCoroutine(WaitAndHide());
		
		base.Start();
	}
	
	/// <summary>
	/// Waits one frame before hiding the image.
	/// </summary>
	private IEnumerator WaitAndHide () {
		yield return null;
		hudImage.alpha = 0;
	}
	
	
	private bool showingMessage = false;
	
	private void Awake () {
		InitialzeMessage();
	}
	
	private void InitialzeMessage () {
		CreateHUDImage();
	}
	
	/// <summary>
	/// Runs from Awake, so hudImage exists before Start, WaitAndHide or any display uses it; the
	/// image is placed by the named 2D element.
	/// </summary>
	private void CreateHUDImage () {
		GameObject go = new GameObject("Image");
		go.transform.parent = transform;
		go.layer = gameObject.layer;
		
		hudImage = go.AddComponent<HUDImage>();
		
		hudImage.locationSettings = new HUDIcon.RectangleSettings();
		hudImage.locationSettings.useElement2D = true;
		hudImage.locationSettings.element2DName = element_go;
		
		hudImage.atlas = atlas;
		hudImage.atlasBinding = binding_go;
	}
	
	public override Coroutine DisplayMessage () {
		return StartCoroutine("ShowMessage");
	}
	
	/// <summary>
	/// Polling the busy flag each frame makes overlapping requests run one after another instead of
	/// together.
	/// </summary>
	private IEnumerator ShowMessage () {
		while (showingMessage) {
			yield return null;
		}
		showingMessage = true;
		
		imageAlpha = 1.0f;

		ManagedClip goBeep = ManagedAudio.GetClip(sound_go);
		if (goBeep != null)
			goBeep.PlayOnce();

		yield return new WaitForSeconds(goTime);
		
		imageAlpha = 0f;
		showingMessage = false;
	}
	
	public override void CancelDisplay () {
		StopCoroutine("RemoveMessage");
		StopCoroutine("ShowMessage");
		
		showingMessage = false;
		imageAlpha = 0;
	}
	
	public override void UpdateAlpha (float alpha) {
		if (hudImage!=null) {
			hudImage.UpdateAlpha(alpha * imageAlpha);
		}
	}
}
