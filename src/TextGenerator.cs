using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Dynamically generates texture that can be used for text
/// </summary>
public class TextGenerator : MonoBehaviour {
	private GUIText foreground;
	private GUIText[] dropshadows;

	public LayerMask textRenderLayer;
	public Font font;

	public Color foregroundColor = Color.white;
	public Color dropshadowColor = Color.black;
	public Color backgroundColor = Color.clear;

	/// <summary>
	/// Read only in Awake to size the render texture, so later changes have no effect. The same
	/// holds for dropShadowCount.
	/// </summary>
	public int textureWidth = 1024;
	public int textureHeight = 128;
	public int fontSize = 22;

	/// <summary>
	/// Pixel offsets, where shadow d uses offsets[d]. Shadows without an offset are drawn clear.
	/// Every entry widens the captured area, even entries past dropShadowCount.
	/// </summary>
	public Vector2[] offsets;
	public int dropShadowCount = 8;

	/// <summary>
	/// cache already rendered text
	/// </summary>
    private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	private Camera cam;

	private void Awake() {
		// GUIText positions are viewport coordinates, so 0.5 centers the text in the render
		// texture. The shadows below differ from it only in z.
		transform.parent = null;
		transform.position = Vector3.one * 0.5f;
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;

		gameObject.layer = Utils.ToLayerNumber(textRenderLayer);

		// The camera sees only textRenderLayer, which is the layer given to this object and its
		// shadows.
		cam = gameObject.AddComponent<Camera>();
		cam.isOrthoGraphic = true;
		cam.clearFlags = CameraClearFlags.SolidColor;
		cam.backgroundColor = backgroundColor;
		cam.cullingMask = textRenderLayer;

		gameObject.AddComponent<GUILayer>(); //added because of the strange fact that the paths of GUITexts are rendered irregardless of the cullingMask

		RenderTexture target = new RenderTexture(textureWidth, textureHeight, 16);
		cam.targetTexture = target;

		foreground = gameObject.AddComponent<GUIText>(); //main text
		foreground.anchor = TextAnchor.MiddleCenter;

		dropshadows = new GUIText[dropShadowCount]; //additional text for effect
		for (int d = 0; d < dropShadowCount; d++) {
			GameObject go = new GameObject("dropshadow " + d);
			go.layer = Utils.ToLayerNumber(textRenderLayer);
			go.transform.parent = transform;
			go.transform.position = Vector3.one * 0.5f + Vector3.forward * -0.1f;
			dropshadows[d] = go.AddComponent<GUIText>();
			dropshadows[d].anchor = TextAnchor.MiddleCenter;
		}

		// Disabled so it draws only when CreateText calls Render.
		cam.enabled = false; //we only want to render it when we need it, we are creating textures for it
	}

	/// <summary>
	/// set the font of the text
	/// </summary>
	/// <param name="newFont">the font to use</param>
	public void SetFont(Font newFont) {
		this.font = newFont;
	}

	private void SetFont(Font f, ref GUIText gt) {
		gt.font = f;
	}

	/// <summary>
	/// renders text with the specified values from the Object properties
	/// </summary>
	/// <param name="text">the text to render</param>
	/// <returns>the texture of the text, taken from the cache if this text has already been rendered</returns>
	public Texture2D GetText(string text) {
		return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}

	/// <summary>
	/// renders text with the specified values from the Object properties with an overridden fontSize
	/// </summary>
	/// <param name="text">the text to render</param>
	/// <param name="fontSize">the size of the font</param>
	/// <returns>the texture of the text, taken from the cache if this text has already been rendered</returns>
	public Texture2D GetText(string text, int fontSize) {
		return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}

	/// <summary>
	/// renders text with the specified values from the Object properties with an overridden fontSize and offsets
	/// </summary>
	/// <param name="text">the text to render</param>
	/// <param name="fontSize">the size of the font</param>
	/// <param name="offsets">a collection of offsets to be used for the dropshadows</param>
	/// <returns>the texture of the text, taken from the cache if this text has already been rendered</returns>
	public Texture2D GetText(string text, int fontSize, params Vector2[] offsets) {
		return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}

	/// <summary>
	/// renders text with the specified values from the Object properties with an overridden fontSize, foregroundColor and offsets
	/// </summary>
	/// <param name="text">the text to render</param>
	/// <param name="fontSize">the size of the font</param>
	/// <param name="foreground">the color of the font</param>
	/// <param name="offsets">a collection of offsets to be used for the dropshadows</param>
	/// <returns>the texture of the text, taken from the cache if this text has already been rendered</returns>
	public Texture2D GetText(string text, int fontSize, Color foreground, params Vector2[] offsets) {
		return GetText(text, font, fontSize, foreground, dropshadowColor, offsets);
	}

	/// <summary>
	/// renders text with the specified font, fontSize, colors and offsets
	/// </summary>
	/// <param name="text">the text to render</param>
	/// <param name="font">the font to use</param>
	/// <param name="fontSize">the size of the font</param>
	/// <param name="foregroundColor">the color of the font</param>
	/// <param name="dropshadowColor">the color of the dropshadows</param>
	/// <param name="offsets">a collection of offsets to be used for the dropshadows</param>
	/// <returns>the texture of the text, taken from the cache if this text has already been rendered</returns>
	public Texture2D GetText(string text, Font font, int fontSize, Color foregroundColor, Color dropshadowColor, params Vector2[] offsets) {
		// The cache key is the text alone. A later call with another font, size, colors or offsets
		// returns the texture first made for that string.
		if (!textures.ContainsKey(text)) {
			textures.Add(text, CreateText(text, font, fontSize, foregroundColor, dropshadowColor, offsets));
		}
		return textures[text];
	}

	/// <summary>
	/// Floors the position and ceils the size, e.g. x 10.6, width 20.2 gives x 10, width 21. This
	/// keeps the texture size and the read in whole pixels.
	/// </summary>
	private Rect Ceil(Rect c) {
		c.x = Mathf.Floor(c.x);
		c.y = Mathf.Floor(c.y);
		c.width = Mathf.Ceil(c.width);
		c.height = Mathf.Ceil(c.height);
		return c;
	}

	private Texture2D CreateText(string text, Font font, int fontSize, Color foregroundColor, Color dropshadowColor, params Vector2[] offsets) {
		SetFont(font, ref foreground);

		foreground.material.color = foregroundColor;
		foreground.fontSize = fontSize;
		foreground.text = text;

		for (int d = 0; d < dropshadows.Length; d++) {
			var dropshadow = dropshadows[d];
			dropshadow.fontSize = fontSize;
			dropshadow.text = text;
			dropshadow.font = font;

			if (d < offsets.Length) {
				dropshadow.pixelOffset = offsets[d];
				dropshadow.material.color = dropshadowColor;
			} else {
				dropshadow.material.color = Color.clear;
			}
		}

		// Measured after the text, font and size are set, since the rect depends on them.
		var r = foreground.GetScreenRect(cam);
		// The box starts at zero, so it always contains the unshifted text. pixelOffset y points
		// up, so it is negated. For example, offsets (2,-2) and (-1,1) give xMin -1, xMax 2, yMin
		// -1, yMax 2, adding 3 to both width and height.
		var offset = new Rect(0, 0, 0, 0); //since we are only dealing with GUI elements, we are using pixels
		for (int d = 0; d < offsets.Length; d++) {
			offset.xMin = Mathf.Min(offset.xMin, offsets[d].x);
			offset.yMin = Mathf.Min(offset.yMin, -offsets[d].y);
			offset.xMax = Mathf.Max(offset.xMax, offsets[d].x);
			offset.yMax = Mathf.Max(offset.yMax, -offsets[d].y);
		}

		// camera is the Camera on this object, the same one as cam.
		camera.Render();

		// ReadPixels reads from the active render texture, so it is set here and cleared after
		// reading.
		RenderTexture.active = cam.targetTexture;

		// The text is anchored at the center, so its rect is centered, e.g. texture width 1024 and
		// text width 200 give x 412.
		r.x = (RenderTexture.active.width - r.width) * 0.5f;
		r.y = (RenderTexture.active.height - r.height) * 0.5f;


		r.x += offset.xMin;
		r.y += offset.yMin;
		r.width += offset.width;
		r.height += offset.height;
		r = Ceil(r);

		// ARGB32 keeps the alpha of the background color. Clamp stops the edges wrapping when the
		// texture is sampled.
		Texture2D textTexture = new Texture2D((int)r.width, (int)r.height, TextureFormat.ARGB32, false);
		textTexture.wrapMode = TextureWrapMode.Clamp;

		if (Application.platform == RuntimePlatform.OSXDashboardPlayer
			|| Application.platform == RuntimePlatform.OSXEditor
			|| Application.platform == RuntimePlatform.OSXPlayer
			|| Application.platform == RuntimePlatform.OSXWebPlayer) {
			// On these platforms the rect is mirrored vertically within the render texture, e.g.
			// height 128, y 30, rect height 28 gives y 70.
			r.y = RenderTexture.active.height - r.y - r.height;
		}

		textTexture.ReadPixels(r, 0, 0, false);
		// Uploads the read pixels without mipmaps.
		textTexture.Apply(false);
		RenderTexture.active = null;
		return textTexture;
	}
}
