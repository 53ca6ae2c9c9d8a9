/*
 * Asks the page's FBS object to log in, passing three translated and escaped texts, and turns the
 * reply into a Person whose picture starts loading; a failure yields null.
 */
using UnityEngine;

public class FB_LoginRequest : JSRequest<Person>
{
	private Translator translator;

	public FB_LoginRequest(Translator translator)
	{
		this.translator = translator;
	}

	protected override string CreateRequest()
	{
		// Doubled braces are string.Format escapes that put single braces into the JavaScript.
		string request = string.Format(

		@"(function() {{
			var gameObject	= '{0}';
			var callback	= '{1}';
			
			if (typeof(FBS) == 'undefined') {{
				GetUnity().SendMessage(gameObject, callback, 'FBS undefined');
			}}
			else {{
				FBS.login('{2}', '{3}', '{4}', gameObject, callback);
			}}
		}})();",

		gameObject.name,
		JSReceiver.ResponseFunction,
		EscapeScript(translator.Translate("fb_login_message")),
		EscapeScript(translator.Translate("fb_login_connect")),
		EscapeScript(translator.Translate("fb_login_cancel")));

		return request;
	}

	protected override Person ParseResponse(string message)
	{
		Person person;

		// Any exception thrown by Person.Create or LoadPicture is caught here; the result is then
		// null and the raw message is logged.
		try
		{
			person = Person.Create(message);
			person.LoadPicture();
		}
		catch(System.Exception)
		{
			person = null;
			Debug.Log("[FB] - Invalid response. No Facebook session available. (" + message + ")");
		}

		return person;
	}

	private static string EscapeScript(string value)
	{
		if(value == null)
		{
			return string.Empty;
		}

		return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
	}
}
