/*
 * Draws a progress bar with OnGUI for streaming a scene. Initialize records the scene and start
 * time and enables the component only after a 0.5 s Timer wait. If the scene can already be
 * loaded, progress is a linear ramp over fakeDuration; otherwise it is Unity's stream progress for
 * that scene. Create makes a new GameObject carrying the component and initializes it.
 */
using UnityEngine;
using System.Collections;

public class LoadingBar : MonoBehaviour {
	public Texture2D texBG;
	public Texture2D texFG;
	public bool deactivate = false;
	public int guiDepth = -1001;
	public string element2d = string.Empty;
	public float fakeDuration = 2f;

	protected string scene = string.Empty;

	public bool initialized { get; private set; }
	public bool useFakeProgress { get; protected set; }
	protected float startTime { get; private set; }

	protected void Awake() {
		// Stays disabled until Show's wait ends, so OnGUI draws nothing before Initialize and the
		// delay.
		enabled = false;
		initialized = false;
	}

	public void Initialize(string s) {
		Initialize(s, null, null, null);
	}

	public void Initialize(string s, string element2D) {
		Initialize(s, element2D, null, null);
	}

	/// <summary>
	/// Null textures or an empty element name keep the values set in the inspector.
	/// </summary>
	public void Initialize(string s, string elem2D, Texture2D bg, Texture2D fg) {
		initialized = true;
		startTime = Time.time;
		texBG = bg == null ? texBG : bg;
		texFG = fg == null ? texFG : fg;
		element2d = string.IsNullOrEmpty(elem2D) ? element2d : elem2D;
		scene = s;
		useFakeProgress = Application.CanStreamedLevelBeLoaded(scene);
		StartCoroutine("Show");
	}

	IEnumerator Show() {
		Timer t = new Timer(0.5f, true);
		yield return t.Wait();
		enabled = true;
	}

	public float progress {
		get {
			// Example: with fakeDuration 2 and 0.5 s elapsed, progress is 0.25; it is clamped to 1
			// after 2 s.
			return (useFakeProgress ? Mathf.Clamp01((Time.time - startTime)/fakeDuration) : 
				Application.GetStreamProgressForLevel(scene));
		}
	}

	public bool done {
		get {
			// A faked bar counts as done only once its ramp passes 0.99, near fakeDuration.
			return Application.CanStreamedLevelBeLoaded(scene) && progress > 0.99f;
		}
	}

	protected void OnGUI() {
		// Without a named 2D element, the bar spans 30% of the width starting at 35%, is 14 pixels
		// tall and sits at three quarters of (height − 14).
		Rect r = string.IsNullOrEmpty(element2d) ? 
			new Rect(Screen.width*0.35f,(Screen.height - 14)*0.75f,Screen.width*0.3f,14f) :
			Master2D.Rectangle(element2d);
		GUI.depth = guiDepth;
		GUI.color = new Color(0.5f,0.5f,0.5f,1f);
		GUI.DrawTexture(r, texBG);
		GUI.color = new Color(1f,1f,1f,1f);
		// With deactivate set, the frame in which done becomes true draws only the background and
		// disables the component.
		if (done && deactivate) {
			enabled = false;
		}
		else {
			Utils.SimpleStatBar(r, texFG, progress, Utils.DrainDirection.left);
		}
	}
	
	public static LoadingBar Create(string scene, Texture2D bg, Texture2D fg) {
		return Create(scene, null, bg, fg);
	}

	public static LoadingBar Create(string scene, string element2D, Texture2D bg, Texture2D fg) {
		GameObject go = new GameObject("LoadingBar");
		LoadingBar lb = go.AddComponent<LoadingBar>();
		lb.Initialize(scene, element2D, bg, fg);
		return lb;
	}
}
