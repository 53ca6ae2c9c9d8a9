/*
 * Full-screen color overlay drawn with GL in OnRenderObject by a lazily created singleton. The
 * static FadeIn, FadeOut and FadeTo stop any running fade and start a Fade coroutine that steps
 * fadeColor.a in real time. The quad is skipped while the alpha is 0, and a fade that ends at 0
 * disables the component. The color setter changes only RGB, so the alpha belongs to the fade
 * routines. OnDestroy resets the static state, so the next access creates a new instance.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour {
	public const string shader = "Shader \"Hidden/Fader\"{\tProperties\t{\t}\tCategory\t{\t    Tags { \"Queue\"=\"Overlay\" }\t    Lighting Off\t\tBlend SrcAlpha OneMinusSrcAlpha\t\tZWrite Off\t    ColorMask RGB\t    BindChannels \t    {\t        Bind \"Color\", color\t        Bind \"Vertex\", vertex\t    }\t    SubShader\t    {\t        Pass\t        {\t        }\t    }\t}}";
	
	/// <summary>
	/// Interpolates the quad between the far clip plane (0) and the near clip plane (1).
	/// </summary>
	public static float depth = 1f;
	
	private static Fader _instance = null;
	public static Fader instance {
		get {
			if (_instance == null) {
				GameObject g = new GameObject("Fader");
				_instance = (Fader)g.AddComponent(typeof(Fader));
			}
			return _instance;
		}
	}
	
	private static Material _material = null;
	public static Material material {
		get {
			if (_material == null) {
				// Built once from the shader source above and kept across scene loads.
				_material = new Material(shader);
				DontDestroyOnLoad(_material);
			}
			return _material;
		}
	}
	private static bool _fading = false;
	public static bool fading {
		get {
			return _fading;
		}
	}
	
	private static Color fadeColor = Color.black;
	public static Color color {
		get {
			return fadeColor;
		}
		set {
			fadeColor.r = value.r;
			fadeColor.g = value.g;
			fadeColor.b = value.b;
		}
	}
	
	void OnDestroy () {
		_instance = null;
		_fading = false;
		fadeColor.a = 0;
	}
	
	void OnRenderObject () {
		// Draws nothing for cameras whose culling mask includes the InvisiWallAndRefraction layer,
		// or while fully transparent.
		if (Utils.ContainsLayer(Camera.current.cullingMask, "InvisiWallAndRefraction") || fadeColor.a == 0) return;
		GL.PushMatrix();
		// With an orthographic 0..1 projection, the four vertices below span the whole viewport.
		GL.LoadOrtho();
		material.SetPass(0);
		GL.Begin(GL.QUADS);
		GL.Color(fadeColor);
		GL.Vertex(new Vector3(0f, 0f, Mathf.Lerp(Camera.current.farClipPlane, Camera.current.nearClipPlane, depth)));
		GL.Vertex(new Vector3(0f, 1f, Mathf.Lerp(Camera.current.farClipPlane, Camera.current.nearClipPlane, depth)));
		GL.Vertex(new Vector3(1f, 1f, Mathf.Lerp(Camera.current.farClipPlane, Camera.current.nearClipPlane, depth)));
		GL.Vertex(new Vector3(1f, 0f, Mathf.Lerp(Camera.current.farClipPlane, Camera.current.nearClipPlane, depth)));
		GL.End();
		GL.PopMatrix();
	}
	
	public static Coroutine FadeIn (float time) {
		instance.enabled = true;
		if (_fading) {
			instance.StopAllCoroutines();
		}
		return instance.StartCoroutine(instance.Fade(fadeColor.a, 0f, time));
	}
	
	public static Coroutine FadeOut (float time) {
		instance.enabled = true;
		if (_fading) {
			instance.StopAllCoroutines();
		}
		return instance.StartCoroutine(instance.Fade(fadeColor.a, 1f, time));
	}
	
	public static Coroutine FadeTo (float to, float time) {
		if (_fading) {
			instance.StopAllCoroutines();
		}
		return instance.StartCoroutine(instance.Fade(fadeColor.a, to, time));
	}
	
	public static void Clear () {
		instance.StopAllCoroutines();
		_fading = false;
		fadeColor.a = 0;
		instance.enabled = false;
	}
	public static void Maxxed () {
		instance.enabled = true;
		instance.StopAllCoroutines();
		_fading = false;
		fadeColor.a = 1;
	}
	
	IEnumerator Fade (float sourceAlpha, float targetAlpha, float time) {
		instance.enabled = true;
		_fading = true;
		fadeColor.a = sourceAlpha;
		yield return 1;
		// Real time keeps fades running while Time.timeScale is 0. Example: with time 0.5 and a
		// fade from 0 to 1, the alpha is about 0.5 after 0.25 s.
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup-startTime < time) {
			yield return 1;
			fadeColor.a = Mathf.Lerp(sourceAlpha, targetAlpha, (Time.realtimeSinceStartup-startTime) / time);
		}
		yield return 1;
		fadeColor.a = targetAlpha;
		_fading = false;
		// Disabling at alpha 0 stops OnRenderObject work until the next fade enables the component
		// again.
		if (fadeColor.a == 0) instance.enabled = false;
	}
}
