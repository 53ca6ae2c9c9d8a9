/*
 * Fetches a user's profile from the server and decodes the coins and five id lists. It returns a
 * ProfileData only when the server's signature equals a hash of those values plus seed; otherwise
 * it returns null and logs the cause.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;

/// <summary>
/// Load a user profile.
/// </summary>
public class LoadProfileRequest : WWWRequest<ProfileData>
{
	private string uid = string.Empty;

	public LoadProfileRequest(string userId)
	{
		this.uid = userId;
	}

	/// <summary>
	/// Create a new <see cref="WWW"/> request.
	/// </summary>
	/// <returns>The request.</returns>
	protected override WWW CreateRequest()
	{
		Debug.Log(string.Format("[PR] Loading profile for {0}", uid));

		// seed goes to the server as key and is also appended last to the signed text, so both
		// sides must use the same value.
		string request = Support.absoluteAddress +
				string.Format("src/connect.php?action=get&field=profile&uid={0}&key={1}",
				uid, seed);

		return new WWW(request);
	}

	/// <summary>
	/// Parses a <see cref="ProfileData"/> from the received message.
	/// </summary>
	/// <returns>The profile data, or null if there was an error.</returns>
	/// <param name="message">The received message.</param>
	protected override ProfileData ParseResponse(string message)
	{
		Debug.Log(string.Format("[PR] Profile data received ({0})", message));

		ProfileData profile;

		try
		{
			Hashtable table = JSON.JsonDecode(message) as Hashtable;
			string signature = table["signature"].ToString();
			Hashtable profileTable = table["profile"] as Hashtable;

			int coins = int.Parse(profileTable["coins"].ToString());
			// ToIntArray throws on a missing or non-list field, so all five lists must be present;
			// otherwise the catch below yields null.
			int[] levels = ToIntArray(profileTable["levels"]);
			int[] vehicles = ToIntArray(profileTable["vehicles"]);
			int[] upgrades = ToIntArray(profileTable["upgrades"]);
			int[] collectables = ToIntArray(profileTable["collectables"]);
			int[] achievements = ToIntArray(profileTable["achievements"]);

			// The clear text is coins, then each list through Profile.ConcatenateInts in this
			// fixed order, then seed; changing the order makes every server signature fail to
			// match.
			StringBuilder concatenated = new StringBuilder();
			concatenated.Append(coins);
			concatenated.Append(Profile.ConcatenateInts(levels));
			concatenated.Append(Profile.ConcatenateInts(vehicles));
			concatenated.Append(Profile.ConcatenateInts(upgrades));
			concatenated.Append(Profile.ConcatenateInts(collectables));
			concatenated.Append(Profile.ConcatenateInts(achievements));
			concatenated.Append(seed);
			string ourSignature = Support.GetHash(concatenated.ToString());

			if(signature == ourSignature)
			{
				profile = new ProfileData(coins,
					levels, vehicles, upgrades,
					collectables, achievements);
			}
			else
			{
				Debug.LogError("[PR] ProfileData corrupted. Signature does not match.");
				profile = null;
			}
		}
		catch(Exception)
		{
			Debug.LogError(string.Format("[PR] ProfileData format incorrect ({0})", message));
			profile = null;
		}

		return profile;
	}

	private int[] ToIntArray(object o)
	{
		// as yields null for anything that is not an ArrayList, and the Count access then throws.
		ArrayList arr = o as ArrayList;
		int len = arr.Count;
		int[] items = new int[len];

		for(int i = 0; i < len; ++i)
		{
			items[i] = int.Parse(arr[i].ToString());
		}

		return items;
	}
}
