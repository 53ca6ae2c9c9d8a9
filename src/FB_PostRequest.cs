/*
 * Posts a score for a level and language to the server as a form, and maps the plain-text reply
 * onto a ServerResponse value, logging every outcome other than SUCCESS.
 */
using UnityEngine;

public class FB_PostRequest : WWWRequest<ServerResponse>
{
	private string points;
	private string level;
	private string uid;
	private string lang;

	public FB_PostRequest(int score, int levelId, string userId, string language)
	{
		points = score.ToString();
		level = levelId.ToString();
		uid = userId;
		lang = language;
	}

	override protected WWW CreateRequest()
	{
		string address = Support.absoluteAddress + "src/connect.php?action=set&field=highscores";
		// The signature covers the four values joined with no separator, in this order: uid 42,
		// score 1500, level 3 and language en give 4215003en.
		string clear = uid + points + level + lang;

		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("score", points);
		wwwForm.AddField("uid", uid);
		wwwForm.AddField("level", level);
		wwwForm.AddField("language", lang);
		wwwForm.AddField("signature", Support.GetHash(clear));

		return new WWW(address, wwwForm);
	}

	override protected ServerResponse ParseResponse(string message)
	{
		ServerResponse response;

		// Matching ignores case; an empty reply is UNKNOWN and any other text is ERROR.
		switch(message.ToLower())
		{
			case "success":					response = ServerResponse.SUCCESS;
											break;

			case "no session":				response = ServerResponse.NO_SESSION;
											break;

			case "":						response = ServerResponse.UNKNOWN;
											break;

			default:						response = ServerResponse.ERROR;
											break;
		}

		if(response != ServerResponse.SUCCESS)
		{
			Debug.LogError("[FB] - Posting failed.\n" + response.ToString());
		}

		return response;
	}
}
