using UnityEngine;
using System.Collections;

/// <summary>
/// Runs coroutines for code without a MonoBehaviour of its own, on a host object that survives
/// scene loads. The host is made on first use and again if it was destroyed.
/// </summary>
public class Coroutines : MonoBehaviour {
	private static Coroutines _host = null;
	private static Coroutines host {
		get {
			if (_host == null) {
				GameObject g = new GameObject("Coroutines");
				_host = g.AddComponent<Coroutines>();
				DontDestroyOnLoad(g);
			}
			return _host;
		}
	}

	public static Coroutine Run(IEnumerator routine) {
		return host.StartCoroutine(routine);
	}
}
