// Stands in for the Android Facebook plugin: a session for the user of stubs/facebook.json, kept
// across launches like the SDK's token, FQL through the REST call "fql.query" and wall posts
// through the graph. Every answer comes as a FacebookAndroidManager event on a later frame.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class FacebookAndroid
{
	/// <summary>
	/// Setting: the login dialog refuses instead of signing the user in.
	/// </summary>
	public static bool refuseLogin;

	/// <summary>
	/// Setting: the file that keeps the session (the app's token) across launches; null keeps it in
	/// memory only.
	/// </summary>
	public static string sessionFile;

	static string appId;
	static bool memorySession;

	/// <summary>
	/// Read from and written to the session file when there is one.
	/// </summary>
	static bool session
	{
		get { return sessionFile == null ? memorySession : File.Exists(sessionFile) && File.ReadAllText(sessionFile) == appId; }
		set
		{
			memorySession = value;
			if(sessionFile != null && value)
				File.WriteAllText(sessionFile, appId);
			else if(sessionFile != null)
				File.Delete(sessionFile);
		}
	}

	public static bool init(string appId)
	{
		FacebookAndroid.appId = appId;
		return !string.IsNullOrEmpty(appId);
	}

	public static void showLoginDialog(string[] permissions)
	{
		Debug.Log(string.Format("[Facebook] Login dialog of app {0} asking for {1}", appId, string.Join(", ", permissions)));
		LaterFrame.Run(delegate
		{
			if(refuseLogin)
			{
				session = false;
				FacebookAndroidManager.AuthDidFail("The user refused the login");
			}
			else
			{
				session = true;
				FacebookAndroidManager.AuthDidSucceed();
			}
		});
	}

	public static void logout()
	{
		session = false;
	}

	public static bool isSessionValid()
	{
		return session;
	}

	public static void restRequest(string method, string httpMethod, Dictionary<string, string> parameters)
	{
		string error = session ? null : "no session";
		string query;
		object result = null;
		if(error == null && method != "fql.query")
			error = "unsupported method: " + method;
		else if(error == null)
		{
			parameters.TryGetValue("query", out query);
			result = FacebookServer.Query(query, out error);
		}

		LaterFrame.Run(() => FacebookAndroidManager.RestRequestDone(result, error));
	}

	public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters)
	{
		string error = session ? null : "no session";
		object result = error == null ? FacebookServer.Graph(graphPath, httpMethod, parameters, out error) : null;

		LaterFrame.Run(() => FacebookAndroidManager.GraphRequestDone(result, error));
	}
}
