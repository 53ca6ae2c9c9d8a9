/*
 * Draws a fixed set of images at their layout rectangles and fades itself in once ready unless
 * autoFadeIn is off.
 */
using UnityEngine;

public class HeaderBar : GuiScreen {
	[System.Serializable]
	public class ImageElement {
		public Element2D element;
		public Texture2D image;
		public ScaleMode scaleMode;
	}
	
	public bool autoFadeIn = true;
	
	public ImageElement[] images = new ImageElement[0];

	protected override void OnReady () {
		if ( autoFadeIn )
			FadeIn();
	}

	protected override void DrawGUI () {
		foreach( ImageElement img in images )
			GUI.DrawTexture( img.element.rect, img.image, img.scaleMode);
	}
}
