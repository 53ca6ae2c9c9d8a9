using UnityEngine;
using System.Collections;

/// <summary>
/// This script is attached to an 'init' screen, 
/// the only purpose of which is to perform early
/// loading and initializing tasks and to ensure 
/// that Unity has actually gotten to a stable state 
/// before attempting a standard loading procedure.
/// 
/// This should always be the first scene the player 
/// experiences, and will immediately move to the scene
/// listed as the next in the module.
/// </summary>
public class InitScript : MonoBehaviour {
	public GameObject[] destroyOnAdditveLoad;

	/// <summary>
	/// In the "_Init" scene this loads the next scene by build index; when this scene is instead
	/// loaded additively elsewhere, only the listed objects are removed.
	/// </summary>
	IEnumerator Start () {
		if (Application.loadedLevelName == "_Init") {
			yield return Utils.LoadScene(Application.loadedLevel + 1);
		}
		else {
			foreach (GameObject go in destroyOnAdditveLoad) {
				Destroy(go);
			}
		}
	}
}
