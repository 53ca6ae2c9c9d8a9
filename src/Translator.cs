/*
 * Holds one subject's translations in one language, parsed from JSON with "language", "subject"
 * and a "dictionary" object, plus an optional "font" name. Construction parses immediately and
 * throws on invalid text, and LoadDictionary can be called again to replace the contents in place.
 * Translate maps a word through the dictionary, returning the word itself when it has no entry.
 * The Replace variants then substitute numbered <<n>> placeholders.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Translator {
	private Translator() {
	}
		
	public Translator(TextAsset textFile) : this(textFile.text, textFile.name) {
	}
	
	private Translator(string text) : this(text, "<unnamed>") {
	}
	
	public Translator(string text, string name) {
		LoadDictionary(text, name);
	}

	public string language {
		get {
			return _language;
		}
	}

	public string subject {
		get {
			return _subject;
		}
	}

	public string fontName {
		get {
			return _fontName;
		}
	}

	protected Dictionary<string, string> dictionary;
	private string _language;
	private string _subject;
	private string _fontName;

	protected static Hashtable Parse(string text) {
		object v = JSON.JsonDecode(text);
		// Logs the error position and snippet and returns null.
		if (v == null || !JSON.LastDecodeSuccessful()) {
			Debug.LogError(JSON.GetLastErrorIndex()+": "+JSON.GetLastErrorSnippet());
		}
		else if (v is Hashtable) {
			Hashtable ht = (Hashtable)v;
			// All three keys are required and the dictionary must be an object; "font" is optional
			// and reads as null when absent, since Hashtable returns null for a missing key.
			if (ht.Contains("language") && ht.Contains("subject") && 
				ht.Contains("dictionary") && (ht["dictionary"] is Hashtable)) {
				return ht;
			}
		}
		return null;
	}
	
	private Dictionary<string, string> MakeDictionary(Hashtable ht) {
		Dictionary<string, string> newDict = new Dictionary<string, string>();
		foreach (DictionaryEntry de in ht) {
			// Each key and value is cast to string, so a non-string value in the dictionary makes
			// the cast throw.
			newDict.Add((string)de.Key, (string)de.Value);
		}
		return newDict;
	}

	public void LoadDictionary(string text, string name) {
		Hashtable ht = Parse(text);
		if (ht != null) {
			dictionary = MakeDictionary((Hashtable)ht["dictionary"]);
			_language = (string)ht["language"];
			_subject = (string)ht["subject"];
			_fontName = (string)ht["font"];
		}
		else {
			// Logs and throws, so an invalid file aborts the constructor or the calling coroutine;
			// on a reload the previous contents are kept because nothing was assigned.
			Debug.Log("TextAsset '"+name+"' is invalid!\n\""+text+"\"\n");
			throw new Exception("TextAsset '"+name+"' is invalid!\n\""+text+"\"\n");
		}
	}

	public string Translate(string word) {
		if (word == null) {
			return string.Empty;
		}
		// A word with no entry maps to itself, so untranslated text still displays.
		return (dictionary != null && dictionary.ContainsKey(word)) ? 
			dictionary[word] : word;
	}

	public string TranslateReplace(string word, params string[] replacements) {
		StringBuilder builder = new StringBuilder(Translate(word));
		// Placeholders are 1-based. Example: text "Hi <<1>>, level <<2>>" with {"Player","3"}
		// gives "Hi Player, level 3".
		for (int i = 0; i < replacements.Length; i++) {
			StringBuilder sb = new StringBuilder("<<");
			sb.Append((i+1).ToString());
			sb.Append(">>");
			builder.Replace(sb.ToString(), replacements[i]);
		}
		return builder.ToString();
	}

	public string MultiTranslateReplace(string word, params string[] replacements) {
		StringBuilder builder = new StringBuilder(Translate(word));
		for (int i = 0; i < replacements.Length; i++) {
			StringBuilder sb = new StringBuilder("<<");
			sb.Append((i+1).ToString());
			sb.Append(">>");
			// Each replacement is translated first, so dictionary keys can be passed as arguments.
			builder.Replace(sb.ToString(), Translate(replacements[i]));
		}
		return builder.ToString();
	}

	public void DebugContent() {
		Debug.Log(this.language+" - "+this.subject);
		foreach (KeyValuePair<string, string> s in this.dictionary) {
			Debug.Log(s.Key+" : "+s.Value);
		}
	}

	public Font font {
		get {
			return _font;
		}
		set {
			_font = value;
		}
	}

	private Font _font;
}
