/*
 * Frees unused assets, forces a garbage collection, waits one frame, then loads the configured
 * scene.
 */
using UnityEngine;
using System.Collections;

public class LoadScene : MonoBehaviour 
{
	public string scene = "_SelectionScreen";
	
	private IEnumerator Start()
	{
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		yield return null;
		
		SceneLoader.LoadScene(scene);
	}
}
