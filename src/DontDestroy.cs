/*
 * Keeps its GameObject alive across scene loads from its Start call on.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour {
	private void Start () {
		DontDestroyOnLoad(gameObject);
	}
}
