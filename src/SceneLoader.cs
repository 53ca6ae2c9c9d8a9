using System.Collections;
using UnityEngine;

/// <summary>
/// Loads scenes
/// </summary>
public class SceneLoader : MonoBehaviour {
	/// <summary>
	/// Used for both fade phases by the overloads that take no times.
	/// </summary>
	public static float defaultFadeTime = 0.3f;
	public static string previousScene = string.Empty;

	public static Texture2D loadingBarForeground;
	public static Texture2D loadingBarBackground;

	/// <summary>
	/// Loads a scene
	/// </summary>
	/// <param name="scene">the scene to load</param>
	/// <returns>the coroutine ref</returns>
	public static Coroutine LoadScene(string scene) {
		// The scene being left is recorded before the load starts. After a reload it equals the
		// reloaded scene.
		if (previousScene != Application.loadedLevelName) {
			previousScene = Application.loadedLevelName;
		}
		return Utils.LoadScene(scene);
	}

	/// <summary>
	/// Loads a scene asynchronously
	/// </summary>
	/// <param name="scene">the scene to load</param>
	/// <returns>the async operation</returns>
	public static AsyncOperation LoadSceneAsync(string scene) {
		if (previousScene != Application.loadedLevelName) {
			previousScene = Application.loadedLevelName;
		}
		// Unlike the fade variants, this shows no fade and no loading bar.
		return Application.LoadLevelAsync(scene);
	}

	/// <summary>
	/// Reload the active scene
	/// </summary>
	/// <returns>the coroutine ref</returns>
	public static Coroutine ReloadScene() {
		return LoadScene(Application.loadedLevelName);
	}

	/// <summary>
	/// Fade to back, then fade to new scene
	/// </summary>
	/// <param name="scene">the scene to load</param>
	/// <returns>the coroutine ref</returns>
	public static Coroutine FadeAndLoadScene(string scene) {
		return Coroutines.Run(FadeAndLoad(scene, defaultFadeTime, defaultFadeTime));
	}

	/// <summary>
	/// Fade to back over a set time, then fade to new scene
	/// </summary>
	/// <param name="scene">the scene to load</param>
	/// <param name="fadeOutTime">the duration of the fade effect</param>
	/// <param name="fadeInTime">the duration of the short fadeback effect</param>
	/// <returns>the coroutine ref</returns>
	public static Coroutine FadeAndLoadScene(string scene, float fadeOutTime, float fadeInTime) {
		return Coroutines.Run(FadeAndLoad(scene, fadeOutTime, fadeInTime));
	}

	public static Coroutine FadeAndLoadSceneNoGUI(string scene) {
		return Coroutines.Run(FadeAndLoadNoGUI(scene, defaultFadeTime, defaultFadeTime));
	}

	/// <summary>
	/// The fade-in falls back to defaultFadeTime.
	/// </summary>
	public static Coroutine FadeAndLoadSceneNoGUI(string scene, float fadeOutTime) {
		return Coroutines.Run(FadeAndLoadNoGUI(scene, fadeOutTime, defaultFadeTime));
	}

	public static Coroutine FadeAndLoadSceneNoGUI(string scene, float fadeOutTime, float fadeInTime) {
		return Coroutines.Run(FadeAndLoadNoGUI(scene, fadeOutTime, fadeInTime));
	}

	/// <summary>
	/// Reload the active scene, with quick fade effect
	/// </summary>
	/// <returns>the coroutine ref</returns>
	public static Coroutine FadeAndReloadScene() {
		return FadeAndLoadScene(Application.loadedLevelName);
	}

	/// <summary>
	/// Reload the active scene, with a specified duration
	/// </summary>
	/// <param name="fadeOutTime">the duration of the fade effect</param>
	/// <param name="fadeInTime">the duration of the short fadeback effect</param>
	/// <returns>the coroutine ref</returns>
	public static Coroutine FadeAndReloadScene(float fadeOutTime, float fadeInTime) {
		return FadeAndLoadScene(Application.loadedLevelName, fadeOutTime, fadeInTime);
	}

	/// <summary>
	/// The order is: clear and fade out fully, create the loading bar, then load. A time of zero or
	/// less skips that phase. The fade-in is not awaited, so the returned coroutine can end while
	/// the fade-in is still running.
	/// </summary>
	private static IEnumerator FadeAndLoad(string scene, float fadeOutTime, float fadeInTime) {
		if (fadeOutTime > 0) {
			FaderOnGUI.Clear();
			yield return FaderOnGUI.FadeOut(fadeOutTime);
		}
		LoadingBar.Create(scene, loadingBarBackground, loadingBarForeground);
		if (previousScene != Application.loadedLevelName) {
			previousScene = Application.loadedLevelName;
		}
		yield return LoadScene(scene);

		if (fadeInTime > 0) {
			FaderOnGUI.Maxxed();
			FaderOnGUI.FadeIn(fadeInTime);
		}
	}

	/// <summary>
	/// Same sequence as FadeAndLoad, but driven by Fader instead of FaderOnGUI.
	/// </summary>
	private static IEnumerator FadeAndLoadNoGUI(string scene, float fadeOutTime, float fadeInTime) {
		if (fadeOutTime > 0) {
			Fader.Clear();
			yield return Fader.FadeOut(fadeOutTime);
		}
		LoadingBar.Create(scene, loadingBarBackground, loadingBarForeground);
		if (previousScene != Application.loadedLevelName) {
			previousScene = Application.loadedLevelName;
		}
		yield return LoadScene(scene);

		if (fadeInTime > 0) {
			Fader.Maxxed();
			Fader.FadeIn(fadeInTime);
		}
	}
}
