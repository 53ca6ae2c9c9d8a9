using UnityEngine;

/// <summary>
/// An element that displays when something happends. Like when the racer get's points. 
/// </summary>
public abstract class HUDFloater : HUDElement
{
	/// <summary>
	/// This methode shows the floater where you want it for an approriate number.
	/// The methode finds an object to take from it's childenObjects and setups everything 
	/// to fit exactly where it should be. 
	/// </summary>
	/// <returns>Returns a coroutine that can be yielded upon to get a signal for when the HUD has been
	/// hidden again.</returns>
	public abstract Coroutine Show(Vector2 position, int number);
}
