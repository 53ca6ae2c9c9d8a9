/*
 * Collects key=value parameters from a query string into a dictionary and raises the ready flag
 * once they are stored, so other code can yield on WaitForParameters until then. Create builds a
 * GameObject that survives scene loads, adds this component and starts obtaining parameters, with
 * a coroutine that stores an empty set and logs an error if ready is still false after maxWaitTime
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ParameterGetter : MonoBehaviour {
	public static string goName = "Parameters";
	public static readonly float maxWaitTime = 2f;

	Dictionary<string, string> _parameters = new Dictionary<string, string>();

	public bool ready = false;

	public Dictionary<string, string> parameters {
		get {
			if (!ready) {
				Debug.LogWarning("Parameters not ready!");
			}
			return _parameters;
		}
	}

	public Coroutine WaitForParameters() {
		return StartCoroutine("WaitImpl");
	}

	private IEnumerator WaitImpl() {
		while (!ready) 
			yield return null;
	}

	public void ObtainParameters() {
		ReceiveParameters("");
		StartCoroutine(LimitWaitTime(maxWaitTime));
	}
	
	private IEnumerator LimitWaitTime(float timeout) {
		var t = new Timer(timeout);
		while (t && !ready) yield return null;

		if (!ready) {
			ReceiveParameters("");
			Debug.LogError("Waiting for external parameters timed out.");
		}
	}

	public void ReceiveParameters(string query) {
		var decoded = WWW.UnEscapeURL(query);
		var delimited = decoded.Split('&');

		foreach (string p in delimited) {
			var pair = p.Split('=');

			// Only pieces with exactly one '=' are kept, so "a=1&b&c=2=3" yields just a→1; a key
			// seen twice makes Dictionary.Add throw.
			if (pair.Length == 2) {
				_parameters.Add(pair[0].Trim(), pair[1].Trim());
			}
		}
		ready = true;
	}

	public static ParameterGetter Create() {
		var go = new GameObject(goName);
		var pg = go.AddComponent<ParameterGetter>();
		pg.ObtainParameters();
		DontDestroyOnLoad(go);

		return pg;
	}

}
