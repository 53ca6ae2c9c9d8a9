using UnityEngine;

/// <summary>
/// Handles receiving JavaScript callbacks from web page.
/// </summary>
public class JSReceiver : MonoBehaviour
{
	/// <summary>
	/// Only one callback is held; setting a new one replaces the old.
	/// </summary>
	protected Callback callback;

	/// <summary>
	/// This must equal the name of the method below, since the page script calls it by name through
	/// SendMessage.
	/// </summary>
	public static readonly string ResponseFunction = "OnJSResponse";

	public void SetCallback(Callback function)
	{
		callback = function;
	}

	/// <summary>
	/// Called when a response is received via JavaScript.
	/// </summary>
	/// <param name="message">The raw JSON message.</param>
	public void OnJSResponse(string message)
	{
		if(callback != null)
		{
			callback(message);
		}
	}

	public delegate void Callback(string result);
}
