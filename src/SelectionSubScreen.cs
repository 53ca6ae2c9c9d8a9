/*
 * Base of each selection page; screenIdentifier is translated as the forward-button label.
 */
using UnityEngine;

public abstract class SelectionSubScreen : GuiScreen {
	public string screenIdentifier;
}
