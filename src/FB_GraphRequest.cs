/*
 * Builds a JavaScript call on the page's FBS object for a graph path or a query, and decodes the
 * JSON reply into tables; if FBS is missing, the text FBS undefined comes back as the reply
 * instead.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class FB_GraphRequest : JSRequest<object>
{
	protected Hashtable parameters = null;
	protected string graphPath = "/me";
	protected string httpMethod = "GET";

	public FB_GraphRequest(string graphPath, string httpMethod, Hashtable parameters)
	{
		this.graphPath = graphPath;
		this.httpMethod = httpMethod;
		this.parameters = parameters;
	}

	override protected string CreateRequest()
	{
		StringBuilder sb = new StringBuilder();

		sb.Append("(function() { var gameObject = '");
		sb.Append(gameObject.name);
		sb.Append("'; var callback = '");
		sb.Append(JSReceiver.ResponseFunction);
		sb.Append("'; if (typeof(FBS) == 'undefined') { GetUnity().SendMessage(gameObject, callback, 'FBS undefined'); } else { ");

		// A "query" entry switches to FBS.fqlRequest with only the escaped query text, so
		// graphPath, httpMethod and any other parameters are left out.
		if(parameters != null && parameters.ContainsKey("query"))
		{
			sb.Append("FBS.fqlRequest('").Append(EscapeScript(parameters["query"].ToString())).Append("'");
		}
		else
		{
			sb.Append("FBS.graphRequest('");
			sb.Append(graphPath);
			sb.Append("', '");
			sb.Append(httpMethod);
			sb.Append("', ");
			sb.Append(JSON.JsonEncode(parameters));
		}
		sb.Append(", gameObject, callback);");
		sb.Append("}})();");
		return sb.ToString();
	}

	override protected object ParseResponse(string message)
	{
		return JSON.JsonDecode(message);
	}

	private static string EscapeScript(string value)
	{
		if(value == null)
		{
			return string.Empty;
		}

		// Backslashes are doubled first so the backslashes added before quotes and line breaks are
		// not doubled again; it's becomes it\'s.
		return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
	}
}
