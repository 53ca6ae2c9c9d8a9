using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Passes its own OnEnable and OnDisable on to every listener added.
/// </summary>
public class Enabler : MonoBehaviour {
	private List<EnableCallbacks> listeners = new List<EnableCallbacks>();

	public void Add(EnableCallbacks listener) {
		listeners.Add(listener);
	}

	void OnEnable() {
		foreach (EnableCallbacks listener in listeners) {
			listener.OnEnable();
		}
	}

	void OnDisable() {
		foreach (EnableCallbacks listener in listeners) {
			listener.OnDisable();
		}
	}
}
