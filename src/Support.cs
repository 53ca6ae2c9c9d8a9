/*
 * Static helpers for salted hashing, building query strings, reading startup parameters and
 * resolving the web root. The static constructor creates the ParameterGetter when the class is
 * first used, so GetParameter and WaitForParameters both read from that one instance. GetHash
 * appends hashKey to the data, hashes it with MD5 or SHA-256 (the default) and writes the bytes as
 * lowercase hex.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class Support {
	private static string webRoot = string.Empty; //replace this address withe webroot you chose in the upload script.
	private static string presetWebRoot = "https://game.example/";
	public static string hashKey = "YOUR_HASH_KEY";
	private static SHA256 sha;
	private static MD5 md5;
	private static ParameterGetter parameters;

	public enum Encryption { MD5, SHA256 }

	static Support() {
		parameters = ParameterGetter.Create();
		Debug.LogWarning("Please double check webroot presets before making the final build!\n" + absoluteAddress);
	}

	/// <summary>
	/// Hash objects are created on first use and then reused by later calls; an Encryption value
	/// outside the two cases returns null.
	/// </summary>
	static byte[] GetCrypt(byte[] bytes, Encryption e) {
		byte[] hash = null;
		switch (e) {
			case Encryption.MD5:
				if (md5 == null) {
					md5 = MD5.Create();
				}
				hash = md5.ComputeHash(bytes);
				break;
			case Encryption.SHA256:
				if (sha == null) {
					sha = new SHA256Managed();
				}
				hash = sha.ComputeHash(bytes);
				break;
		}
		return hash;
	}

	public static string GetHash(string data) {
		return GetHash(data, Encryption.SHA256);
	}

	public static string GetHash(string data, Encryption e) {
		var sb = new StringBuilder();
		sb.Append(data);
		sb.Append(hashKey);
		var hash = GetCrypt(Encoding.Default.GetBytes(sb.ToString()), e);
		sb.Length = 0;
		// Each byte becomes two hex digits, e.g. 0x0A gives "0a", so SHA-256 yields 64 characters
		// and MD5 yields 32.
		for (int i = 0; i < hash.Length; i++) {
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}

	public static Coroutine WaitForParameters() {
		return parameters.WaitForParameters();
	}

	public static string GetParameter(string s) {
		return GetParameter(s, string.Empty);
	}
	public static string MakeQuery(Dictionary<string, string> parameters) {
		if (parameters == null || parameters.Count < 1) {
			return string.Empty;
		}
		
		var sb = new StringBuilder();
		foreach (var kv in parameters) {
			sb.Append('&').Append(kv.Key).Append('=').Append(WWW.EscapeURL(kv.Value));
		}
		// Every pair is written with a leading '&', and replacing the first one turns it into '?',
		// e.g. {a:1, b:2} gives "?a=1&b=2"; only values are URL-escaped, keys are not.
		return sb.Replace('&','?',0,1).ToString();
	}

	public static string GetParameter(string s, string defaultValue) {
		string val;
		if (parameters.parameters.TryGetValue(s, out val)) {
			return val;
		}
		return defaultValue;
	}

	public static string absoluteAddress {
		get {
			if (Application.isWebPlayer) {
				if (string.IsNullOrEmpty(webRoot)) {
					// In a web player the root is the page URL up to and including its last '/',
					// worked out once and kept in webRoot; other platforms get the preset root.
					int anchor = Application.absoluteURL.LastIndexOf('/');
					webRoot = Application.absoluteURL.Substring(0, anchor + 1);
				}
				return webRoot;
			} else {
				return presetWebRoot;
			}
		}
	}
}
