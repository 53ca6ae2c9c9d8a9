/*
 * Holds a layout element with the translator key and style name for one text label.
 */
using UnityEngine;

[System.Serializable]
public class TextElement {
	public Element2D element;
	public string translatorKey;
	public string styleName;
	
	public TextElement( Element2D element, string translatorKey, string styleName ) {
		this.element       = element;
		this.translatorKey = translatorKey;
		this.styleName     = styleName;
	}
}
