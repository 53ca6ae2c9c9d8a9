/*
 * Destroys its own GameObject on Awake, so it never stays in a running scene.
 */
using UnityEngine;

public class ProfileTools: MonoBehaviour {
	private void Awake() {
		Destroy(this.gameObject);
	}
}
