using System.Collections;
using UnityEngine;

/// <summary>
/// Load a user's preferences.
/// </summary>
public class PrefsRequest : WWWRequest<string>
{
	private string uid;

	public PrefsRequest(string userId)
	{
		this.uid = userId;
	}

	/// <summary>
	/// Create a new <see cref="WWW"/> request.
	/// </summary>
	/// <returns>The request.</returns>
	protected override WWW CreateRequest()
	{
		// Unlike the other requests, this one posts to scripts/connect.php with action and field
		// sent as form fields.
		string url = Support.absoluteAddress + "scripts/connect.php";
		string clear = uid;

		WWWForm form = new WWWForm();
		form.AddField("action", "get");
		form.AddField("field", "prefs");
		form.AddField("id", uid);
		form.AddField("signature", Support.GetHash(clear));

		return new WWW(url, form);
	}

	/// <summary>
	/// Parses a string from the received response.
	/// </summary>
	/// <returns>The loaded preferences as a string, or an empty string on error.</returns>
	/// <param name="message">The received message.</param>
	protected override string ParseResponse(string message)
	{
		string prefs = string.Empty;

		try
		{
			Hashtable dataTable = (Hashtable)JSON.JsonDecode(message);
			// A missing "prefs" key or a bad reply gives an empty string, not null.
			prefs = dataTable["prefs"].ToString();
		}
		catch(System.Exception)
		{
			Debug.LogWarning("[FB] - No prefs loaded from database.");
		}

		return prefs;
	}
}
