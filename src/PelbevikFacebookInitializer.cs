using UnityEngine;
using System.Collections;

public class PelbevikFacebookInitializer : MonoBehaviour {

	/// <summary>
	/// Static, so the silent login runs once for the whole game, not once per scene.
	/// </summary>
	private static bool facebookInitialized = false;


	IEnumerator Start () {
		if (facebookInitialized == false) {
			// Wait until the silent login has finished
			yield return Facebook.TrySilentLogin();
			facebookInitialized = true;
		}

		if (Facebook.IsLoggedIn ()) {
		}

	}
}
