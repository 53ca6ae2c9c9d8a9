/*
 * Loads one challenge for a user from the server and rebuilds it from JSON. It is accepted only
 * when the server's signature matches a hash of score, level, vehicle and the upgrade text. A
 * parse error or a signature mismatch gives null and is logged.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;

public class GetChallengeRequest : WWWRequest<Challenge>
{
	private string challenge;
	private string uid;

	public GetChallengeRequest(string challenge, string facebookId)
	{
		this.challenge = challenge;
		this.uid = facebookId;
	}

	protected override WWW CreateRequest()
	{
		string request = string.Format(
		"{0}src/connect.php?action=get&field=challenge&uid={1}&challenge={2}",
		Support.absoluteAddress, uid, challenge);

		return new WWW(request);
	}

	protected override Challenge ParseResponse(string message)
	{
		Challenge challenge;
		Hashtable dataTable;

		try
		{
			dataTable = JSON.JsonDecode(message) as Hashtable;
			string signature = dataTable["signature"].ToString();
			Hashtable challengeTable = dataTable["challenge"] as Hashtable;

			Hashtable personTable = challengeTable["challenger"] as Hashtable;
			Person challenger = Person.Create(personTable);

			int score = int.Parse(challengeTable["score"].ToString());
			int level = int.Parse(challengeTable["level"].ToString());
			int playerVehicle = int.Parse(challengeTable["vehicle"].ToString());

			// Upgrades are optional: a missing entry becomes an empty string, which ParseInts
			// turns into an empty array and which adds nothing to the signed text.
			string upgradeString = challengeTable.ContainsKey("upgrades") ?
				challengeTable["upgrades"].ToString() : string.Empty;

			int[] upgrades = ParseInts(upgradeString);

			// The clear text is the raw values run together: score 1200, level 2, vehicle 5 and
			// upgrades 1,3 give 1200251,3.
			StringBuilder sb = new StringBuilder();
			sb.Append(score);
			sb.Append(level);
			sb.Append(playerVehicle);
			sb.Append(upgradeString);

			string calculatedSignature = Support.GetHash(sb.ToString());

			if(signature != calculatedSignature)
			{
				Debug.LogError(string.Format(
					"[CH] Invalid signature\nsig: {0}\ncalc: {1}",
					signature, calculatedSignature));

				challenge = null;
			}
			else
			{
				// this.challenge is the id string from the constructor, while the local variable
				// of the same name holds the result.
				challenge = new Challenge(this.challenge, challenger, score,
					level, playerVehicle, upgrades);
			}
		}
		catch(Exception)
		{
			challenge = null;
			Debug.LogError("[CH] Invalid challenge format");
		}

		return challenge;
	}

	private int[] ParseInts(string str)
	{
		str = str.Trim();

		if(string.IsNullOrEmpty(str))
		{
			return new int[0];
		}

		// Each piece goes through int.Parse, so an empty piece, as in 1,,2, throws, and the catch
		// in ParseResponse turns that into a null challenge.
		string[] strs = str.Split(',');

		int len = strs.Length;
		int[] arr = new int[len];

		for(int i = 0; i < len; ++i)
		{
			arr[i] = int.Parse(strs[i]);
		}

		return arr;
	}
}
