// Stands in for the web page around the player: the scripts Application.ExternalEval hands it
// (FBS.login, FBS.getStatus, FBS.fqlRequest, FBS.graphRequest, FB.logout, top.location) and the
// page parameters it sends to the player. Replies come through SendMessage on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityHost;

/// <summary>
/// Give Eval to the player as Host.PageHandler. The page's Facebook session is its own: FBS.login
/// signs in the user of stubs/facebook.json, FB.logout ends it.
/// </summary>
public static class WebPage
{
	/// <summary>
	/// Setting: the page has no FBS script, so the scripts answer what they do when FBS is undefined.
	/// </summary>
	public static bool fbsOff;

	static bool session;

	const string text = @"'((?:[^'\\]|\\.)*)'";
	static readonly Regex navigation = new Regex(@"top\.location\.href\s*=\s*" + text);
	static readonly Regex logout = new Regex(@"FB\.logout\(.*?SendMessage\(\s*" + text + @"\s*,\s*" + text + @"\s*,\s*" + text, RegexOptions.Singleline);
	static readonly Regex gameObjectVar = new Regex(@"var\s+gameObject\s*=\s*" + text);
	static readonly Regex callbackVar = new Regex(@"var\s+callback\s*=\s*" + text);
	static readonly Regex undefinedReply = new Regex(@"SendMessage\(\s*gameObject\s*,\s*callback\s*,\s*" + text);
	static readonly Regex fbsCall = new Regex(@"FBS\.(\w+)\(");

	public static void Eval(string script)
	{
		Match m = navigation.Match(script);
		if(m.Success)
		{
			Debug.Log("[Page] Navigating to " + Unescape(m.Groups[1].Value));
			return;
		}

		m = logout.Match(script);
		if(m.Success)
		{
			string[] reply = {Unescape(m.Groups[1].Value), Unescape(m.Groups[2].Value), Unescape(m.Groups[3].Value)};
			LaterFrame.Run(delegate
			{
				session = false;
				SendMessage(reply[0], reply[1], reply[2]);
			});
			return;
		}

		Match gameObject = gameObjectVar.Match(script), callback = callbackVar.Match(script), call = fbsCall.Match(script);
		if(!gameObject.Success || !callback.Success || !call.Success)
		{
			Debug.LogError("[Page] Script not understood: " + script);
			return;
		}

		m = undefinedReply.Match(script);
		if(fbsOff && !m.Success)
		{
			Debug.LogError("[Page] ReferenceError: FBS is not defined");
			return;
		}

		string function = call.Groups[1].Value;
		List<object> args = Arguments(script, call.Index + call.Length);
		LaterFrame.Run(delegate
		{
			string reply = fbsOff ? Unescape(m.Groups[1].Value) : Answer(function, args);
			if(reply != null)
				SendMessage(Unescape(gameObject.Groups[1].Value), Unescape(callback.Groups[1].Value), reply);
		});
	}

	/// <summary>
	/// Hands the page's query string (for example "challenge=abc&amp;language=us") to the player's
	/// Parameters object.
	/// </summary>
	public static void SendParameters(string query)
	{
		SendMessage("Parameters", "ReceiveParameters", query);
	}

	static string Answer(string function, List<object> args)
	{
		string error = session ? null : "no session";
		object result = null;
		switch(function)
		{
			case "login":
				Debug.Log(string.Format("[Page] Login dialog: {0} [{1}] [{2}]", args[0], args[1], args[2]));
				session = true;
				return JSON.JsonEncode(new ArrayList {FacebookServer.User()});
			case "getStatus":
				Hashtable status = new Hashtable {{"status", session ? "connected" : "unknown"}};
				if(session)
					status["uid"] = FacebookServer.User()["uid"];
				return JSON.JsonEncode(status);
			case "fqlRequest":
				if(error == null)
					result = FacebookServer.Query((string)args[0], out error);
				break;
			case "graphRequest":
				if(error == null)
					result = FacebookServer.Graph((string)args[0], (string)args[1], args[2] as IDictionary, out error);
				break;
			default:
				Debug.LogError("[Page] TypeError: FBS." + function + " is not a function");
				return null;
		}

		return JSON.JsonEncode(error == null ? result : new Hashtable {{"error", error}});
	}

	/// <summary>
	/// The arguments of a call from just after its '(': quoted strings, JSON object or array
	/// literals (decoded), and names, which stay as their text.
	/// </summary>
	static List<object> Arguments(string script, int at)
	{
		List<object> args = new List<object>();
		while(at < script.Length && script[at] != ')')
		{
			char c = script[at];
			int start = at;
			if(char.IsWhiteSpace(c) || c == ',')
				at++;
			else if(c == '\'')
			{
				Match m = new Regex(@"\G" + text).Match(script, at);
				args.Add(Unescape(m.Groups[1].Value));
				at += Math.Max(1, m.Length);
			}
			else if(c == '{' || c == '[')
			{
				for(int depth = 0, quoted = 0; at < script.Length; at++)
				{
					char d = script[at];
					if(quoted == 1 && d == '\\')
						at++;
					else if(d == '"')
						quoted ^= 1;
					else if(quoted == 0 && (d == '{' || d == '['))
						depth++;
					else if(quoted == 0 && (d == '}' || d == ']') && --depth == 0)
						break;
				}
				args.Add(JSON.JsonDecode(script.Substring(start, ++at - start)));
			}
			else
			{
				while(at < script.Length && script[at] != ',' && script[at] != ')' && !char.IsWhiteSpace(script[at]))
					at++;
				args.Add(script.Substring(start, at - start));
			}
		}
		return args;
	}

	static string Unescape(string js)
	{
		StringBuilder sb = new StringBuilder();
		for(int i = 0; i < js.Length; i++)
		{
			char c = js[i];
			if(c == '\\' && i + 1 < js.Length)
			{
				c = js[++i];
				c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
			}
			sb.Append(c);
		}
		return sb.ToString();
	}

	/// <summary>
	/// The page's GetUnity().SendMessage(objectName, method, message): the first active object of
	/// that name gets the call on each of its behaviours that has the method.
	/// </summary>
	static void SendMessage(string objectName, string method, string message)
	{
		foreach(GameObject root in Host.RootObjects())
		{
			foreach(Transform t in root.transform.GetComponentsInChildren<Transform>())
			{
				if(t.gameObject.name != objectName)
					continue;

				bool received = false;
				foreach(MonoBehaviour behaviour in t.gameObject.GetComponents<MonoBehaviour>())
				{
					MethodInfo m = null;
					for(Type type = behaviour.GetType(); type != null && m == null; type = type.BaseType)
						m = type.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] {typeof(string)}, null);

					if(m != null)
					{
						m.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, new object[] {message}, null);
						received = true;
					}
				}

				if(!received)
					Debug.LogWarning(string.Format("[Page] SendMessage {0} has no receiver on {1}", method, objectName));
				return;
			}
		}
		Debug.LogWarning(string.Format("[Page] SendMessage: object {0} not found", objectName));
	}
}
