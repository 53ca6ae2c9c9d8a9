using UnityEngine;

/// <summary>
/// A message that is displayed in the HUD for example when crossing the starting line. 
/// </summary>
public abstract class HUDMessage : HUDElement
{
	/// <summary>
	/// Displayes the message.
	/// </summary>
	public abstract Coroutine DisplayMessage();
	
	/// <summary>
	/// Immediatly cancels the display of the message
	/// </summary>
	public abstract void CancelDisplay();
}
