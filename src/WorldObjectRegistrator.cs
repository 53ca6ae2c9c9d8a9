/*
 * MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;

public class WorldObjectRegistrator : MonoBehaviour {
	private void Start () {
	}
	private void Update () {}
}
