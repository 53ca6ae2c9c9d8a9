using System;
using UnityEngine;

/// <summary>
/// One named rectangle of the GUI layout. It is designed at the layout's resolution and placed on
/// the current screen through its aspect; Master2D hands out the same object to every caller.
/// </summary>
[Serializable]
public class Element2D {
	/// <summary>
	/// Key for ButtonManager.SubscribeButton(string), for elements that act as a button.
	/// </summary>
	public string identifier = string.Empty;
	/// <summary>
	/// The rect in GUI pixels of the layout's design resolution.
	/// </summary>
	public Rect designRect;
	public Aspect aspect = new Aspect();
	/// <summary>
	/// The grid of a table element; null for a plain element.
	/// </summary>
	public TableSettings tableSettings;

	/// <summary>
	/// The rect on the current screen. A rect written here is what every later read returns, until
	/// the element is placed again.
	/// </summary>
	public Rect rect { get; set; }

	/// <summary>
	/// Places the design rect, made for designContext, on screen.
	/// </summary>
	public void Place(Rect designContext, Rect screen) {
		rect = aspect.ConvertRectToNewContext(designRect, designContext, screen);
	}
}
