/*
 * Keeps string key/value pairs in a static dictionary and stores them in PlayerPrefs as one
 * '|'-separated string, under "_ep", together with a check hash under "_sp". Load reads the
 * dictionary once and fills it only if the stored hash matches; every Set saves everything again.
 * GetData and SetData move both strings in and out as one '#'-joined string, and SetData forces a
 * reload that checks the hash again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class EncryptedPrefs {
	private const string key = "_ep";
	private const string hash = "_sp";
	private const string pass = "YOUR_PREFS_SECRET";
	private const char mainSep = '|';
	private const char xtSep = '#';
	/// <summary>
	/// Shared by all calls; loaded makes Load read PlayerPrefs only once until SetData resets it.
	/// </summary>
	private static Dictionary<string, string> content = new Dictionary<string, string>();
	private static bool loaded = false;
	
	public static void Set (string key, int value) {
		Set(key, value.ToString());
	}
	
	public static void Set (string key, string value) {
		Load();
		if (!content.ContainsKey(key)) {
			content.Add(key, value);
		} else {
			content[key] = value;
		}
		Save();
	}
	
	public static string Get (string key) {
		Load();
		// The getters without a default throw KeyNotFoundException for a missing key, and the
		// typed ones throw from Parse if the text does not parse.
		return content[key];
	}
	
	public static float GetFloat (string key) {
		Load();
		return float.Parse(content[key]);
	}
	
	public static bool GetBool (string key) {
		Load();
		return bool.Parse(content[key]);
	}
	
	public static int GetInt (string key) {
		Load();
		return int.Parse(content[key]);
	}
	
	public static uint GetUInt (string key) {
		Load();
		return uint.Parse(content[key]);
	}
	
	public static string Get (string key, string def) {
		Load();
		if (!content.ContainsKey(key)) {
			// The default is stored only in memory; it is written out when a later Set or GetData
			// calls Save.
			content[key] = def;
		}
		return content[key];
	}
	
	public static float GetFloat (string key, float def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return float.Parse(content[key]);
	}
	
	public static bool GetBool (string key, bool def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return bool.Parse(content[key]);
	}
	
	public static int GetInt (string key, int def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return int.Parse(content[key]);
	}
	
	public static uint GetUInt (string key, uint def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return uint.Parse(content[key]);
	}
	
	public static void DebugContent (string pre) {
		StringBuilder s = new StringBuilder(pre);
		foreach (KeyValuePair<string, string> pair in content) {
			s.Append(pair.Key);
			s.Append(":");
			s.Append(pair.Value);
			s.Append("\n");
		}
		Debug.Log(s.ToString());
	}
	
	private static void Load () {
		if (!loaded) {
			content.Clear();
			if (PlayerPrefs.HasKey(key) && PlayerPrefs.HasKey(hash)) {
				string data = PlayerPrefs.GetString(key);
				string h = PlayerPrefs.GetString(hash);
				
				// The stored hash must equal the hash of the data followed by the hash of pass;
				// otherwise the dictionary stays empty.
				if (Support.GetHash(data+Support.GetHash(pass)) == h) {
					string[] s = data.Split(mainSep);
					// Example: "a|1|b|2|" splits into a, 1, b, 2 and a trailing empty string; the
					// bound stops before that string, giving pairs (a,1) and (b,2).
					for (int i = 0; i < s.Length-1; i+=2) {
						content.Add(s[i], s[i+1]);
					}
				}
			}
			loaded = true;
		}
	}
	
	private static void Save () {
		StringBuilder s = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in content) {
			s.Append(pair.Key);
			s.Append(mainSep);
			s.Append(pair.Value);
			s.Append(mainSep);
		}
		PlayerPrefs.SetString(key, s.ToString());
		// The data string is stored first, then pass's hash is appended only to build the check
		// hash.
		s.Append(Support.GetHash(pass));
		PlayerPrefs.SetString(hash, Support.GetHash(s.ToString()));
	}
	
	public static string GetData () {
		Load();
		// Saving first makes the stored strings include defaults that so far exist only in memory.
		Save();
		StringBuilder sb = new StringBuilder();
		sb.Append(PlayerPrefs.GetString(key));
		sb.Append(xtSep);
		sb.Append(PlayerPrefs.GetString(hash));
		return sb.ToString();
	}
	
	public static void SetData (string data) {
		string[] splitData = data.Split(xtSep);
		if (splitData.Length != 2) {
			Debug.Log("incorrect data format saving to encprf");
		} else {
			PlayerPrefs.SetString(key, splitData[0]);
			PlayerPrefs.SetString(hash, splitData[1]);
			// Clearing loaded makes Load re-read the new strings and check the hash again; if they
			// do not match, the dictionary ends up empty.
			loaded = false;
			Load();
		}
	}
}
