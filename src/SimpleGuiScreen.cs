/*
 * Draws every image element with its scale mode, then every text element, translated by key and
 * styled by name, in its rect.
 */
using UnityEngine;

public class SimpleGuiScreen:GuiScreen 
{
	public ImageElement[] imageElements;
	public TextElement[] textElements;
	
	protected override void DrawGUI ()
	{
		foreach(ImageElement ie in imageElements)
		{
			GUI.DrawTexture(ie.element.rect, ie.image, ie.scaleMode);
		}

		foreach(TextElement te in textElements)
		{
			GUI.Label(te.element.rect, translator.Translate(te.translatorKey), GUIStyles.GetStyle(te.styleName));
		}
	}
}
