/*
 * Calls FB.logout in the page, and its callback sends '1' whatever the response, so the result is
 * true on completion and false for the empty reply from Cancel.
 */
using UnityEngine;

public class FB_LogoutRequest : JSRequest<bool>
{
	public FB_LogoutRequest()
	{
	}

	protected override string CreateRequest()
	{
		string request =
		@"
			(function(){
				FB.logout(function(response){
					GetUnity().SendMessage('" + gameObject.name + "', '" + JSReceiver.ResponseFunction + @"', '1');
				});
			})();
		";

		return request;
	}

	protected override bool ParseResponse(string message)
	{
		return message == "1";
	}
}
