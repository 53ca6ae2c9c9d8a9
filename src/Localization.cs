/*
 * Supplies Translators per subject and language, either from embedded TextAssets at Awake or by
 * downloading JSON files on demand, and caches them under "subject_language" keys. GetTranslator
 * returns a cached translator or at once returns a placeholder built from the empty mirror text,
 * which Download later refills in place, so callers keep the same object. When the loaded file
 * names a font, the font comes from a shared cache or an asset-bundle download, falling back to
 * the default font on error. runCount tracks in-flight requests so WaitForTranslator can yield
 * until none remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Localization : Initializer {	
	/// <summary>
	/// An empty dictionary, so Translate returns every word unchanged until real content is loaded.
	/// </summary>
	public const string mirrorFile = "{\"language\":\"mirror\",\"subject\":\"mirror\",\"dictionary\":{}}";

	public static string language = "us";
	public static string directory = "external/lang/text/";
	public static string fontDirectory = "external/lang/fonts/";
	public static string fileExtension = ".json.txt";

	public Font defaultFont;
	private static Font _defaultFont;
	
	public List<TextAsset> embedTranslators = new List<TextAsset>();
	/// <summary>
	/// Raised when a translator or font request starts and lowered when it ends or is abandoned;
	/// WaitForTranslator polls it down to zero.
	/// </summary>
	private static int runCount = 0;

	/// <summary>
	/// Translators filed under "subject_language" (e.g. "localization_en")
	/// </summary>
	private static Dictionary<string, Translator> translators = new Dictionary<string, Translator>();
	private static Dictionary<string, Font> fonts = new Dictionary<string, Font>();
	/// <summary>
	/// Unloaded on quit with Unload(false), which frees the bundle data but leaves the loaded fonts
	/// in memory.
	/// </summary>
	private static List<AssetBundle> cleanupList = new List<AssetBundle>();

	private static Translator _mirror = null;
	private static Translator mirror {
		get {
			if (_mirror == null) {
				_mirror = new Translator(mirrorFile, "mirror");
			}
			return _mirror;
		}
	}

	void OnApplicationQuit() {
		foreach (AssetBundle ab in cleanupList) {
			ab.Unload(false);
		}
	}

	private static IEnumerator WaitForTranslatorImpl() {
		while (runCount > 0) {
			yield return null;
		}
	}

	public static Coroutine WaitForTranslator() {
		return Coroutines.Run(WaitForTranslatorImpl());
	}

	private static IEnumerator Download(Translator t, string address) {
		WWW www = new WWW(address);
		runCount++;
		// Sometimes Unity has connection issues, a loading delay time is usually the first indicator that it's not getting anything.
		Timer time = new Timer(3f);
		while (!www.isDone) {
			// Gives up and logs, leaving the placeholder untranslated, when the Timer tests false
			// while progress is still under 10%.
			if (!time && www.progress < 0.1f) {
				Debug.LogError("Unable to find translator: "+address);
				runCount--;
				yield break;
			}
			yield return null;
		}
		runCount--;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Error downloading translator from: "+address+"\n"+www.error);
		}
		else {
			// Refills the existing placeholder rather than creating a new object, so everyone
			// holding it from GetTranslator sees the new text.
			t.LoadDictionary(www.text, address);
			if (t.fontName != null) {
				if (fonts.ContainsKey(t.fontName)) {
					t.font = fonts[t.fontName];
				}
				else {
					// Not awaited; DownloadFont counts itself in runCount while its request runs.
					Coroutines.Run(DownloadFont(t));
				}
			}
		}
	}
	
	private static IEnumerator DownloadFont(Translator t) {
		StringBuilder builder = new StringBuilder();
		string baseURL = string.Empty;
		string fileName = t.fontName+".unity3d";
		// Web players get a relative address; in the editor the project's data folder is used.
		// Example: font "Sans" and language "us" give "external/lang/fonts/us.Sans.unity3d" after
		// the base.
		if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer) {
			baseURL = string.Empty;
		}
		else if (Application.platform == RuntimePlatform.OSXEditor || 
			Application.platform == RuntimePlatform.WindowsEditor) {
			baseURL = "file://"+Application.dataPath+"/";
		}
		builder.Append(baseURL);
		builder.Append(fontDirectory);
		builder.Append(language);
		builder.Append(".");
		builder.Append(fileName);
		string address = builder.ToString();

		WWW www = new WWW(address);
		runCount++;
		yield return www;
		runCount--;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Error downloading font from '"+baseURL+"'. Reverting to default: '"+_defaultFont.name+"'");
			// Rechecks the cache because another request for the same font may have finished
			// first; a failed font is cached as the default so later translators do not retry it.
			if (fonts.ContainsKey(t.fontName)) {
				t.font = fonts[t.fontName];
			}
			else {
				t.font = _defaultFont;
				fonts.Add(t.fontName, t.font);
			}
		}
		else {
			// Same recheck on success, so one bundle per font name is kept.
			if (fonts.ContainsKey(t.fontName)) {
				t.font = fonts[t.fontName];
			}
			else {
				AssetBundle ab = www.assetBundle;
				if (ab != null) {
					cleanupList.Add(ab);
					Object asset = ab.mainAsset;
					if (asset != null) {
						t.font = (Font)asset;
						string fontname = t.fontName;
						fonts.Add(fontname, (Font)asset);
						// The font cache is static, so the font must survive scene loads.
						DontDestroyOnLoad(asset);
					}
					else {
						Debug.Log("Couldn't load resource");
					}
				}
				else {
					Debug.Log("Couldn't load resource");
				}
			}
		}
	}
	
	/// <summary>
	/// Always stores a fresh placeholder under key, replacing any earlier entry, and starts its
	/// download. Example: subject "menu", language "us" gives "external/lang/text/us.menu.json.txt"
	/// after the base URL.
	/// </summary>
	private static Translator AttemptDownload(string subject, string language, string key) {
		StringBuilder builder = new StringBuilder();
		string baseURL = (Application.platform == RuntimePlatform.OSXEditor || 
			Application.platform == RuntimePlatform.WindowsEditor) ? 
			"file://"+Application.dataPath+"/" : string.Empty;
		builder.Append(baseURL);
		builder.Append(directory);
		builder.Append(language);
		builder.Append(".");
		builder.Append(subject);
		builder.Append(fileExtension);

		string address = builder.ToString();
		// The address doubles as the name shown in error messages.
		Translator t = new Translator(mirrorFile, address);
		if (translators.ContainsKey(key)) {
			translators[key] = t;
		}
		else {
			translators.Add(key, t);
		}
		Coroutines.Run(Download(t, address));
		return t;
	}

	/// <summary>
	/// The key uses the current static language, so after a language change the same subject is
	/// fetched again under a new key.
	/// </summary>
	public static Translator GetTranslator(string subject) {
		StringBuilder builder = new StringBuilder(subject);
		builder.Append("_");
		builder.Append(language);
		string key = builder.ToString();

		if (translators.ContainsKey(key)) {
			return translators[key];
		}
		else {
			return AttemptDownload(subject, language, key);
		}
	}

	protected void Awake() {
		// Keys come from each file's own subject and language fields; an embedded file replaces
		// any existing entry with the same key.
		foreach (TextAsset ta in embedTranslators) {
			Translator t = new Translator(ta);
			string key = t.subject+"_"+t.language;
			if (translators.ContainsKey(key)) {
				translators[key] = t;
			}
			else {
				translators.Add(key, t);
			}
		}
	}

	public override bool finished {
		get {
			return _finished;
		}
	}

	private bool _finished = false;

	public override IEnumerator Initialize() {
		_finished = false;
		// Only the first instance to initialize sets the shared default font.
		if (_defaultFont == null) {
			_defaultFont = defaultFont;
			DontDestroyOnLoad(_defaultFont);
		}
		yield return Support.WaitForParameters();
		language = Support.GetParameter("language", language);
		// The parameter replaces the directory path that goes after the base URL, not the base URL
		// itself.
		directory = Support.GetParameter("external_url", directory);
		_finished = true;
	}
}
