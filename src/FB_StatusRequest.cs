/*
 * Asks the page's FBS object for the current status and decodes the JSON reply into tables; if FBS
 * is missing, the text FBS undefined comes back as the reply instead.
 */
using UnityEngine;
using System.Text;

public class FB_StatusRequest : JSRequest<object>
{
	public FB_StatusRequest()
	{
	}

	override protected string CreateRequest()
	{
		StringBuilder sb = new StringBuilder(
		@"(function() {
			var gameObject	= '").Append(gameObject.name).Append(@"';
			var callback	= '").Append(JSReceiver.ResponseFunction).Append(@"';
			if (typeof FBS == 'undefined') {
				GetUnity().SendMessage(gameObject, callback, 'FBS undefined');
			}
			else {
				FBS.getStatus(gameObject, callback);
			}
		})();");

		return sb.ToString();
	}

	override protected object ParseResponse(string message)
	{
		return JSON.JsonDecode(message);
	}
}
