/*
 * Plays a movie once on Awake through iPhoneUtils, only outside the editor and only when the
 * loaded scene's name matches playInScene, ignoring case.
 */
using UnityEngine;

public class PlayMovie : MonoBehaviour {
	
	public string moviePath;
	
	public string playInScene = "_Init";
	
	public iPhoneMovieControlMode controlMode = iPhoneMovieControlMode.CancelOnInput;
	public Color backgroundColor = Color.black;
	
	void Awake() {
		if(!Application.isEditor && Application.loadedLevelName.ToLower() == playInScene.ToLower()) {
			iPhoneUtils.PlayMovie(moviePath, backgroundColor, controlMode);	
		}
	}
}
