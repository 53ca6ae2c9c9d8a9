/*
 * Wraps the Android Facebook plugin in static coroutines and callbacks. The static constructor
 * resets the result states, hooks the plugin's auth and request events, and initializes with the
 * configured app id. Each coroutine sets a pending flag or status and polls it every frame until a
 * plugin callback changes it. A successful login fetches user info through an FQL query;
 * OnUserData then builds the Person, loads a Facebook profile and raises onLogin, and any failure
 * there logs out instead. FacebookConfig holds the ids and builds the Hashtables for wall posts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class Facebook : MonoBehaviour
{
	public static readonly bool useFacebook = true;

	/// <summary>
	/// One flag shared by every graph and FQL request. The first success or failure callback clears
	/// it.
	/// </summary>
	static bool requestPending;
	static bool initialized;


	static Facebook _instance;
	/// <summary>
	/// Finds the object tagged Facebook or creates one, and adds the component if that object lacks
	/// it. The object is kept across scene loads.
	/// </summary>
	static Facebook instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = GameObject.FindGameObjectWithTag("Facebook");

				if(go == null)
				{
					go = new GameObject("Facebook");
					go.tag = "Facebook";
					_instance = go.AddComponent<Facebook>();
				}
				else
				{
					_instance = go.GetComponentInChildren<Facebook>();
					if(_instance == null)
						_instance = go.AddComponent<Facebook>();
				}

				DontDestroyOnLoad(go);
			}

			return _instance;
		}
	}


	public static event System.Action<Person> onLogin;
	public static event System.Action onLogout;


	public static ServerResponse loginResult { get; private set; }
	public static Timer loginTimeout { get; private set; }
	public static ServerResponse postResult { get; private set; }
	public static object graphResult { get; private set; }
	public static Person user { get; private set; }


	/// <summary>
	/// Runs before any static member is first used, so the plugin events are hooked and init is
	/// tried before any login call.
	/// </summary>
	static Facebook()
	{
		loginResult = ServerResponse.UNKNOWN;
		postResult  = ServerResponse.UNKNOWN;
		graphResult = null;
		
		FacebookAndroidManager.authDidSucceedEvent          += OnLogin;
		FacebookAndroidManager.authDidFailEvent             += OnLoginFailed;

		FacebookAndroidManager.graphRequestDidSucceedEvent  += OnGraphRequest;
		FacebookAndroidManager.graphRequestDidFailEvent     += OnGraphRequestFailed;

		// REST results reach the same handlers as graph results, because FQL queries are sent
		// through restRequest.
		FacebookAndroidManager.restRequestDidSucceedEvent   += OnGraphRequest;
		FacebookAndroidManager.restRequestDidFailEvent      += OnGraphRequestFailed;

		Init(FacebookConfig.appId);
	}

	// *** Methods
	public static bool Init(string appId)
	{
		// Once init succeeds it is not repeated; a failed init is tried again on the next call.
		if(initialized)
			return true;

		initialized = FacebookAndroid.init(appId);
		return initialized;
	}

	public static Coroutine TrySilentLogin()
	{
		return Coroutines.Run(_TrySilentLogin());
	}


	static IEnumerator _TrySilentLogin()
	{
		// Already logged in: nothing to do. With a valid session the user fetch sets loginResult
		// to SUCCESS or ERROR; without one loginResult goes back to UNKNOWN.
		if(IsLoggedIn())
			yield break;

		UnityEngine.Debug.Log("[FB] Fetching user info from last session");
		loginResult = ServerResponse.PENDING;

		if(HasSession())
			yield return GetUserInfo();
		else
		{
			UnityEngine.Debug.Log("[FB] - Debug - No session available");
			loginResult = ServerResponse.UNKNOWN;
		}
	}


	static void DoEditorLogin()
	{
		if(FacebookConfig.allowLoginInEditor)
			instance.OnUserData(string.Format("[{{\"uid\":\"{0}\", \"name\":\"Test User\", \"first_name\":\"Editor\", \"pic_square\":\"image.extension\"}}]", FacebookConfig.testUserId));
	}


	public static Coroutine Login()
	{
		return Login(FacebookConfig.permissions);
	}


	public static Coroutine Login(string[] permissions)
	{
		return Coroutines.Run(_Login(permissions));
	}


	static IEnumerator _Login(string[] permissions)
	{
		// A second call while a login is pending returns at once instead of waiting for that
		// login.
		if(loginResult == ServerResponse.PENDING)
			yield break;

		loginResult = ServerResponse.PENDING;
		loginTimeout = new Timer(1.5f);

		FacebookAndroid.showLoginDialog(permissions);

		// Ends when a callback moves loginResult off PENDING: OnLoginFailed gives ERROR, OnLogin
		// followed by OnUserData gives SUCCESS or ERROR, and RemoveLoginMenu gives UNKNOWN.
		while(loginResult == ServerResponse.PENDING)
		{
			yield return null;
		}
	}


	static Coroutine GetUserInfo()
	{
		return Coroutines.Run(_GetUserInfo());
	}


	static IEnumerator _GetUserInfo()
	{
		loginResult = ServerResponse.PENDING;

		string query = "SELECT uid, name, first_name, pic_square FROM user WHERE uid = me()";
		yield return FqlRequest(query);

		// graphResult is null after a failed request, which makes OnUserData fail and log out.
		OnUserData(graphResult);
	}


	public static void Logout()
	{
		user = null;
		Profile profile = new LocalProfile();
		profile.Load();

		FacebookAndroid.logout();

		if(onLogout != null)
			onLogout();
	}


	public static bool HasSession()
	{
		return FacebookAndroid.isSessionValid();
	}


	public static bool IsLoggedIn()
	{
		// A stored user alone is not enough; the plugin session must also still be valid.
		return user != null && HasSession();
	}


	public static Coroutine FqlRequest(string query)
	{
		Hashtable parameters = new Hashtable();
		parameters.Add("query", query);
		// The FQL text goes as the query parameter of the fql.query REST call.
		return GraphRequest("fql.query", "GET", parameters);
	}


	public static Coroutine GraphRequest(string graphPath, string httpMethod, Hashtable parameters)
	{
		return Coroutines.Run(_GraphRequest(graphPath, httpMethod, parameters));
	}


	static IEnumerator _GraphRequest(string graphPath, string httpMethod, Hashtable parameters)
	{
		requestPending = true;
		Dictionary<string, string> dict = new Dictionary<string, string>();

		// Keys and values are turned into strings because the plugin takes a string dictionary.
		foreach(DictionaryEntry entry in parameters)
		{
			dict.Add(entry.Key.ToString(), entry.Value.ToString());
		}

        // The comparison ignores case, so any casing of fql.query is routed to restRequest.
        if(graphPath.ToLower() == "fql.query")
			FacebookAndroid.restRequest("fql.query", httpMethod, dict);
		else
			FacebookAndroid.graphRequest(graphPath, httpMethod, dict);

		// Waits for OnGraphRequest or OnGraphRequestFailed; graphResult then holds the result or
		// null.
		while(requestPending)
		{
			yield return null;
		}
	}

    // CALLBACKS
    public static void OnLogin()
	{
        // A successful login only starts the user fetch; loginResult stays PENDING until
        // OnUserData sets it.
        GetUserInfo();
	}


	public static void OnLoginFailed(string error)
	{
		UnityEngine.Debug.LogError("[FB] Login failed: " + error);

		loginResult = ServerResponse.ERROR;
		user = null;
	}


	public static void OnPost()
	{
		postResult = ServerResponse.SUCCESS;
		requestPending = false;
	}

    public static void OnPostFailed(string error)
	{
		UnityEngine.Debug.LogError("[FB] Posting failed: " + error);

		postResult = ServerResponse.ERROR;
		requestPending = false;
	}

	
	public static void OnGraphRequest(object result)
	{
		graphResult = result;
		requestPending = false;
	}
	
    
	public static void OnGraphRequestFailed(string error)
	{
		graphResult = null;
		requestPending = false;
	}


	/// <summary>
	/// String entry point that decodes the JSON and passes it to the static overload; the editor
	/// test login uses it.
	/// </summary>
	public void OnUserData(string json)
	{
		OnUserData(JSON.JsonDecode(json));
	}


	/// <summary>
	/// Expects an array whose first element is a table of user fields. A null, empty or non-array
	/// value throws inside the try and is treated as invalid. An exception thrown by an onLogin
	/// handler also lands in the catch and logs the user out.
	/// </summary>
	public static void OnUserData(object jsonObject)
	{
		UnityEngine.Debug.Log(string.Format("[FB] User info received ({0})", JSON.JsonEncode(jsonObject)));

		try
		{
			ArrayList list = jsonObject as ArrayList;
			Hashtable obj = list[0] as Hashtable;
			Person person = Person.Create(obj);
			person.LoadPicture();

			user = person;
			Profile profile = new FacebookProfile(person.id);
			profile.Load();

			loginResult = ServerResponse.SUCCESS;

			if(onLogin != null)
				onLogin(person);
		}
		catch(System.Exception)
		{
			// Logout raises onLogout before loginResult is set to ERROR, so handlers still see
			// PENDING.
			Logout();
			loginResult = ServerResponse.ERROR;

			UnityEngine.Debug.Log("[FB] User info invalid. No session available.");
		}
	}

    private void ShowLoginMenu(string[] permissions)
	{
	}

    /// <summary>
    /// Setting UNKNOWN also ends a pending _Login wait loop.
    /// </summary>
    public static void RemoveLoginMenu()
	{
		loginResult = ServerResponse.UNKNOWN;
	}
}


public static class FacebookConfig
{
	public static readonly string   appId           = "YOUR_FACEBOOK_APP_ID";
	public static readonly string[] permissions     = new[] {"publish_stream"};
	public static readonly string   canvasUrl       = "https://apps.facebook.com/sampleapp/";

	public static readonly bool     allowLoginInEditor = true;
	public static readonly string   testUserId      = "YOUR_TEST_USER_ID";


	/// <summary>
	/// Builds the fields shared by every post built in this class; each builder then overwrites
	/// name, description and picture, and some also overwrite link. caption is a single space, not
	/// empty. actions is a one-entry array string linking back to the canvas URL.
	/// </summary>
	static Hashtable GetBasePost(Translator t)
	{
		Hashtable post = new Hashtable();
		post.Add("message",         string.Empty);
		post.Add("name",            string.Empty);
		post.Add("description",     string.Empty);
		post.Add("picture",         string.Format("{0}resources/img/post_thumb.png", Support.absoluteAddress));
		post.Add("caption",         " ");
		post.Add("link",            canvasUrl);
		post.Add("actions",         string.Format("[{{'name': '{0}', 'link': '{1}'}}]", t.Translate("fb_post_extra"), canvasUrl));
		return post;
	}


	public static Hashtable GetScorePost(Translator translator, string userName, int score, int levelId, int vehicleId)
	{
		string scoreFormatted   = score.ToString(Globals.numberFormat);
		string levelFormatted   = translator.Translate(string.Format("level_{0}", levelId));
		string vehicleFormatted = translator.Translate(string.Format("vehicle_{0}", vehicleId));

		Hashtable post          = GetBasePost(translator);
		post["name"]            = translator.TranslateReplace("fb_post_title", userName, scoreFormatted, vehicleFormatted);
		post["description"]     = translator.TranslateReplace("fb_post_text",  scoreFormatted, vehicleFormatted, levelFormatted);
		post["picture"]         = string.Format("{0}resources/img/post_thumb.png", Support.absoluteAddress);
		return post;
	}


	public static Hashtable GetGiftPost(Translator translator, string userName, string recipientName, int collectableId, string giftHash)
	{
		Hashtable post  = GetBasePost(translator);
		// The card number shown is the zero-based id plus one, so card 0 reads as 1.
		post["name"]    = translator.TranslateReplace("fb_gift_title", userName, recipientName, (collectableId + 1).ToString());
		post["description"]     = translator.TranslateReplace("fb_gift_description", userName);
		post["picture"] = string.Format("{0}resources/img/cards/{1}.png", Support.absoluteAddress, collectableId);
		// The hash goes on the canvas link under the same parameter name, gift, that
		// ChallengeManager reads at startup.
		post["link"]    = string.Format("{0}?gift={1}", canvasUrl, giftHash);
		return post;
	}


	public static Hashtable GetChallengePost(Translator translator, Person player, Person challenged, int score, int levelId, int vehicleId, string challengeHash)
	{
		string scoreFormatted   = score.ToString(Globals.numberFormat);
		string levelFormatted   = translator.Translate(string.Format("level_{0}", levelId));
		string vehicleFormatted = translator.Translate(string.Format("vehicle_{0}", vehicleId));
				
		Hashtable post  = GetBasePost(translator);
		post["name"]    = translator.TranslateReplace("fb_challenge_title", player.name, challenged.name, challenged.firstName, player.firstName, scoreFormatted);
		post["description"]     = translator.TranslateReplace("fb_challenge_description", vehicleFormatted, levelFormatted);
		post["picture"] = string.Format("{0}resources/img/challenge_thumb.png", Support.absoluteAddress);
		// Uses the challenge parameter name that ChallengeManager reads to load the challenge.
		post["link"]    = string.Format("{0}?challenge={1}", canvasUrl, challengeHash);
		return post;
	}


	public static Hashtable GetWinningPost(Translator translator, Person player, Person challenger, int playerScore)
	{
		string ss = playerScore.ToString(Globals.numberFormat);

		Hashtable post      = GetBasePost(translator);
		post["name"]        = translator.TranslateReplace("fb_ch_higher_title", player.name, challenger.name, ss);
		post["description"] = translator.TranslateReplace("fb_ch_higher_description", player.firstName, challenger.firstName);
		post["picture"]     = string.Format("{0}resources/img/ch_lost_thumb.png", Support.absoluteAddress);
		return post;
	}


	public static Hashtable GetLosingPost(Translator translator, Person player, Person challenger, int challengeScore)
	{
		string ss = challengeScore.ToString(Globals.numberFormat);

		Hashtable post      = GetBasePost(translator);
		post["name"]        = translator.TranslateReplace("fb_ch_lower_title", player.name, challenger.name, ss);
		post["description"] = translator.TranslateReplace("fb_ch_lower_description", player.firstName, challenger.firstName);
		post["picture"]     = string.Format("{0}resources/img/ch_won_thumb.png", Support.absoluteAddress);
		return post;
	}
}
