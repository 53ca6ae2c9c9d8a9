/*
 * Waits in Start until Support.WaitForParameters completes, then loads the scene with the next
 * build index.
 */
using UnityEngine;
using System.Collections;

public class ForceParameters : MonoBehaviour {
	IEnumerator Start () {
		Debug.Log("SETUP: Waiting for params...");
		yield return Support.WaitForParameters();
		Debug.Log("SETUP: params received. Proceeding to next scene...");
		Utils.LoadScene(Application.loadedLevel + 1);
	}
}
