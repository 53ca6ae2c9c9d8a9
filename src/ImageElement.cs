/*
 * Holds the layout element, texture and scale mode needed to draw one image.
 */
using UnityEngine;

[System.Serializable]
public class ImageElement {
	public Element2D element;
	public Texture2D image;
	public ScaleMode scaleMode;
	
	public ImageElement( Element2D element, Texture2D image, ScaleMode scaleMode ) {
		this.element   = element;
		this.image     = image;
		this.scaleMode = scaleMode;
	}
}
