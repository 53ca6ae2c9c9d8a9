using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An easy use class that lets you easily use your 2d picture and more.
/// </summary>
public class HUDIcon:MonoBehaviour
{
	/// <summary>
	/// the queue of the effects covering the screen color or pictures
	/// </summary>
	public const int renderQueueBackground = 1000;
	/// <summary>
	/// the queue of the UI itself in scene
	/// </summary>
	public const int renderQueueGeometry = 2000;
	/// <summary>
	/// the queue of the EUI in scene
	/// </summary>
	public const int renderQueueTransparent = 3000;
	/// <summary>
	/// the queue of the FUI
	/// </summary>
	public const int renderQueueOverlay = 4000;
	/// <summary>
	/// default fade duration for FadeIn and FadeOut functions. overriden by optional parameters.
	/// </summary>
	const float DEFAULT_FADE_DURATION = 1f;	

	/// <summary>
	/// the screen rectangle where the texture will appear.
	/// </summary>
	public RectangleSettings rectangleSettings = new RectangleSettings();
	/// <summary>
	/// it cuts the texture what will be displayed according to the specified number. so you can create a jagged edge from the top to the bottom of the texture.
	/// </summary>
	public RectangleCutoff cutoffSettings = new RectangleCutoff(0.0f, 1.0f, 1.0f, 0.0f);

	/// <summary>
	/// the material will override texture that uses
	/// </summary>
	public Material overrideMaterial;
	/// <summary>
	/// if true, the part of the texture named by atlasBinding is used as the picture.
	/// </summary>
	public bool useAtlas;
	/// <summary>
	/// atlasBinding to determine the texture rect on the texture for the sprite to use if useAtlas is true
	/// </summary>
	public string atlasBinding = string.Empty;
	/// <summary>
	/// the numbers of mapping for rows on a 2d texture to use the idea of a sprite.
	/// </summary>
	public int horizontalCount = 1;
	/// <summary>
	/// the numbers of mapping for columns on a 2d texture to use the idea of a sprite.
	/// </summary>
	public int verticalCount = 1;
	/// <summary>
	/// the texture frame that will display while starting.
	/// </summary>
	public int startFrame = 0;
	/// <summary>
	/// The starting alpha of this icon.
	/// </summary>
	public float startAlpha = 1.0f;
	/// <summary>
	/// The layer ID where this icon should be rendered.
	/// </summary>
	public int layerID = 0;
	/// <summary>
	/// The mirror.
	/// </summary>
	public Mirror mirror = Mirror.none;
	/// <summary>
	/// how the texture is fitted into its screen rectangle.
	/// </summary>
	public enum ContentStretch
	{
		stretch,
		fitWidthLeftAligned,
		fitWidthCenterAligned,
		fitWidthRightAligned
	}

	/// <summary>
	/// The content stretch.
	/// </summary>
	public ContentStretch stretching = ContentStretch.stretch;
	/// <summary>
	/// mirrors the texture on X, Y or both.
	/// </summary>
	public enum Mirror
	{
		none,
		mirrorX,
		mirrorY,
		mirrorXY
	}
	/// <summary>
	/// the render queue sorting of the icon.
	/// </summary>
	public Sorting sorting = Sorting.overlay;
	/// <summary>
	/// the render queue sorting types.
	/// </summary>
	public enum Sorting
	{
		overlay,
		background
	}
	/// <summary>
	/// blend type for color of texture: Normal, Add, Multiply and Masked. Masked being the only type to utilize scissor function and overlay.
	/// </summary>
	public BlendType blending = BlendType.normal;
	/// <summary>
	/// BlendType of shader instance about used HUDIcon
	/// </summary>
	public enum BlendType
	{
		normal,
		add,
		multiply,
		masked
	}
	static Dictionary<KeyValuePair<BlendType, Sorting>, Dictionary<Texture2D, Material>> matSet = new Dictionary<KeyValuePair<BlendType, Sorting>, Dictionary<Texture2D, Material>>();
	static private Mesh _quad = null;

	/// <summary>
	/// The scale.
	/// </summary>
	private float _scale = 1;
	/// <summary>
	/// The scale to draw the image.
	/// </summary>
	public float scale
	{
		get { return _scale; }
		set
		{
			if (_scale != value)
			{
				_scale = value;
				dirty = true;
			}
		}
	}

	/// <summary>
	/// The alpha.
	/// </summary>
	private float _alpha = -1;
	/// <summary>
	/// The alpha of the image.
	/// </summary>
	public float alpha
	{
		get { return _alpha; }
		set
		{
			// _alpha starts at -1, so the first assignment always passes this check and writes the
			// vertex colors. Renderer visibility follows alpha, so an alpha of 0 or less hides the
			// icon.
			if (_alpha != value)
			{
				_alpha = value;
				ren.enabled = visible;
				var cols = mesh.colors;
				for (var i = 0; i < cols.Length; i++)
				{
					cols[i] = new Color(mainColor.r, mainColor.g, mainColor.b, _alpha);
				}
				mesh.colors = cols;
			}
		}
	}

	/// <summary>
	/// The current frame.
	/// </summary>
	private int currentFrame = -1;

	/// <summary>
	/// The texture.
	/// </summary>
	public Texture2D _texture;
	/// <summary>
	/// The texture to draw.
	/// </summary>
	public Texture2D texture
	{
		get { return _texture; }
		set
		{
			if (_texture != value)
			{
				_texture = value;
				ren.enabled = visible;
				if (_texture != null)
				{
					ren.sharedMaterial = GetMaterial(blending, sorting, _texture);
				}
				dirty = true;
			}
		}
	}

	/// <summary>
	/// The angle.
	/// </summary>
	public float _angle;
	/// <summary>
	/// The angle in degrees.
	/// </summary>
	public float angle
	{
		get { return _angle; }
		set
		{
			if (_angle != value)
			{
				_angle = value;
				dirty = true;
			}
		}
	}

	/// <summary>
	/// The depth.
	/// </summary>
	public float _depth;
	/// <summary>
	/// The depth of the image.
	/// </summary>
	public float depth
	{
		get { return _depth; }
		set
		{
			// Depth is kept in 0..1; comparing against the clamped value stops out-of-range writes
			// from marking the icon dirty again.
			if (_depth != Mathf.Clamp01(value))
			{
				_depth = Mathf.Clamp01(value);
				dirty = true;
			}
		}
	}

	/// <summary>
	/// The ren.
	/// </summary>
	private Renderer _ren;
	/// <summary>
	/// The renderer.
	/// </summary>
	private Renderer ren
	{
		get
		{
			// The renderer is created on first use, so any setter that touches ren can add it
			// before Awake runs.
			if (_ren == null)
			{
				_ren = gameObject.AddComponent<MeshRenderer>();
			}
			return _ren;
		}
	}
	/// <summary>
	/// main color of HUDIcon instance.
	/// </summary>
	public Color _mainColor = Color.white;
	/// <summary>
	/// The main color.
	/// </summary>
	public Color mainColor
	{
		get
		{
			return _mainColor;
		}
		set
		{
			// Only RGB is compared; a color differing only in alpha is ignored, and the stored
			// alpha comes from the alpha property instead.
			if (_mainColor.r != value.r || _mainColor.g != value.g || _mainColor.b != value.b)
			{
				_mainColor = value;
				ren.enabled = visible;
				var cols = mesh.colors;
				for (var i = 0; i < cols.Length; i++)
				{
					cols[i] = new Color(_mainColor.r, _mainColor.g, _mainColor.b, _alpha);
				}
				mesh.colors = cols;
			}
		}
	}

	/// <summary>
	/// HUDIcon's mesh owned
	/// </summary>
	private Mesh mesh;
	/// <summary>
	/// HUDIcon's TextureMapper Class
	/// </summary>
	private TextureMapper mapper;
	/// <summary>
	/// HUDIcon's TextureAtlasMapper Class
	/// </summary>
	private TextureAtlasMapper atlasMapper;

	/// <summary>
	/// The last rect used.
	/// </summary>
	private Rect lastRect;

	/// <summary>
	/// _dirty to note about the change a texture.
	/// </summary>
	[HideInInspector] private bool _dirty;
	/// <summary>
	/// The dirty.
	/// </summary>
	public bool dirty
	{
		// The rect can come from a named element whose screen rect changes elsewhere, so a change
		// against the last drawn rect also counts as dirty.
		get { return _dirty || rectangleSettings.rect != lastRect; }
		set { _dirty = value; }
	}

	/// <summary>
	/// This must reference to HUDIconLayer.
	/// </summary>
	[HideInInspector] public HUDIconLayer layer;

	/// <summary>
	/// The quad mesh.
	/// </summary>
	static public Mesh quadMesh
	{
		get
		{
			if (_quad == null)
			{
				_quad = new Mesh();
				_quad.vertices = new Vector3[]
				{
					new Vector3(-1, 1, 0),
					new Vector3(1, 1, 0),
					new Vector3(1, -1, 0),
					new Vector3(-1, -1, 0)
				};
				_quad.colors = new Color[]
				{
					Color.white,
					Color.white,
					Color.white,
					Color.white
				};
				_quad.uv = new Vector2[]
				{
					new Vector2(1, 1),
					new Vector2(0, 1),
					new Vector2(0, 0),
					new Vector2(1, 0)
				};
				_quad.normals = new Vector3[]
				{
					new Vector3(0, 0, -1),
					new Vector3(0, 0, -1),
					new Vector3(0, 0, -1),
					new Vector3(0, 0, -1)
				};
				// Both triangles wind so the face points toward -Z, matching the normals;
				// UpdatePosition turns the transform to face the HUD camera so Cull Back keeps it.
				_quad.triangles = new int[]
				{
					0, 2, 1,
					0, 3, 2
				};
				// The shared quad is a template for every icon and is kept across scene loads.
				DontDestroyOnLoad(_quad);
			}
			return _quad;
		}
	}

	/// <summary>
	/// The mask rect used with material only the masked type.
	/// </summary>
	public Rect maskRect
	{
		get
		{
			if (blending != BlendType.masked)
			{
				throw new Exception("HUDIcon needs 'masked' blending to access HUDIcon.maskRect");
			}
			var rect = ren.material.GetVector("_Rectangle");
			rect.x *= Screen.width;
			rect.y *= Screen.height;
			rect.z *= Screen.width;
			rect.w *= Screen.height;
			return new Rect(rect.x, rect.y, rect.z, rect.w);
		}
		set
		{
			if (blending != BlendType.masked)
			{
				throw new Exception("HUDIcon needs 'masked' blending to access HUDIcon.maskRect");
			}
			Vector4 rect = new Vector4(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
			ren.material.SetVector("_Rectangle", rect);
		}
	}
	/// <summary>
	/// The fade size used with the texture at the masked type. fadeSize means the region the fade appears.
	/// </summary>
	public Vector2 fadeSize
	{
		get
		{
			if (blending != BlendType.masked)
			{
				throw new Exception("HUDIcon needs 'masked' blending to access HUDIcon.fadeSize");
			}
			var fadeSize = ren.material.GetVector("_FadeSize");
			fadeSize.x *= Screen.width;
			fadeSize.y *= Screen.height;
			return new Vector2(fadeSize.x, fadeSize.y);
		}
		set
		{
			if (blending != BlendType.masked)
			{
				throw new Exception("HUDIcon needs 'masked' blending to access HUDIcon.fadeSize");
			}
			Vector4 fadeSize = new Vector4(value.x / Screen.width, value.y / Screen.height, 1.0f / Screen.width, 1.0f / Screen.height);
			ren.material.SetVector("_FadeSize", fadeSize);
		}
	}

	/// <summary>
	/// Gets the shader.
	/// </summary>
	/// <returns>The shader.</returns>
	/// <param name="type">Type.</param>
	/// <param name="sorting">Sorting.</param>
	static public string GetShader(BlendType type, Sorting sorting)
	{
		string blend = "\t\tBlend SrcAlpha OneMinusSrcAlpha";
		string pass = "\t\tPass { SetTexture [_MainTex]{Combine texture * primary} }";
		switch (type)
		{
		case BlendType.normal:
			break;
		case BlendType.add:
			blend = "\t\tBlend One One";
			pass = "\t\tPass { SetTexture [_MainTex]{Combine texture * primary} SetTexture [_]{Combine previous * previous alpha} }";
			break;
		case BlendType.multiply:
			blend = "\t\tBlend DstColor Zero ";
			break;
		}
		return "Shader \"Hidden/HUDIcon\"{" +
				"\tProperties\t{" +
				"\t\t_MainTex (\"Base (RGB)\", 2D) = \"white\" {}" +
				"\t}" +
				"\tSubshader\t{" +
				"\t\tTags {\"IgnoreProjector\"=\"True\"  }" +
				"\t\tZWrite Off" +
				"\t\tLighting Off" +
				"\t\tColorMask RGB" +
				"\t\tCull Back" +
				blend +
				"\t\tBindChannels\t\t{" +
				"\t\t\tBind \"Color\", color" +
				"\t\t\tBind \"Vertex\", vertex" +
				"\t\t\tBind \"TexCoord\", texcoord" +
				"\t\t}" +
				"\t\t" + pass + "\t}}";

	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="HUDIcon"/> is visible.
	/// </summary>
	/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
	public bool visible
	{
		get { return texture != null && (this.alpha > 0); }
	}

	/// <summary>
	/// Gets the material.
	/// </summary>
	/// <returns>The material.</returns>
	/// <param name="type">Type.</param>
	/// <param name="sorting">Sorting.</param>
	/// <param name="tex">Tex.</param>
	static public Material GetMaterial(BlendType type, Sorting sorting, Texture2D tex)
	{
		// Materials are shared per blend type, sorting and texture and kept across scene loads.
		var key = new KeyValuePair<BlendType, Sorting>(type, sorting);
		if (!matSet.ContainsKey(key))
		{
			matSet.Add(key, new Dictionary<Texture2D, Material>());
		}
		var ms = matSet[key];
		if (!ms.ContainsKey(tex))
		{
			Material mat;
			if (type == BlendType.masked)
			{
				mat = new Material(Shader.Find("RectangleFaded"));
			}
			else
			{
				mat = new Material(GetShader(type, sorting));
			}
			switch (sorting)
			{
			case Sorting.overlay:
				// Overlay draws at queue 3100, after opaque geometry and most transparent objects;
				// background stays at 2000.
				mat.renderQueue = renderQueueGeometry + 1100;
				break;
			case Sorting.background:
				mat.renderQueue = renderQueueGeometry;
				break;
			}
			mat.mainTexture = tex;
			DontDestroyOnLoad(mat);
			ms.Add(tex, mat);
		}
		return ms[tex];
	}

	/// <summary>
	/// HUDIcon's awake function to initialize the current HUDIcon instance.
	/// </summary>
	protected void Awake()
	{
		cutoffSettings.icon = this;
		rectangleSettings.icon = this;
		var meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = quadMesh;
		// Reading meshFilter.mesh gives this icon its own instance of the shared quad, so color
		// and vertex changes do not reach other icons.
		mesh = meshFilter.mesh;
		if (overrideMaterial != null)
		{
			ren.sharedMaterial = overrideMaterial;
		}
		else
		{
			if (texture != null)
			{
				ren.sharedMaterial = GetMaterial(blending, sorting, texture);
			}
			else
			{
				ren.enabled = false;
			}
		}
		mapper = new TextureMapper(horizontalCount, verticalCount);
		if (useAtlas)
		{
			atlasMapper = new TextureAtlasMapper(texture, atlasBinding);
			SetAtlasUV();
		}
		this.gameObject.tag = "HUDIcon";
		alpha = startAlpha;
		if (!useAtlas)
		{
			SetFrame(startFrame);
		}
	}
	
	/// <summary>
	/// HUDIcon's start function to initialize the current HUDIcon instance.
	/// </summary>
	protected virtual void Start()
	{
		HUDIconLayer.Register(this);
	}
	
	/// <summary>
	/// HUDIcon's OnDestroy function to finish the current HUDIcon instance.
	/// </summary>
	void OnDestroy()
	{
		HUDIconLayer.Unregister(this);
	}

	/// <summary>
	/// Fades the alpha to.
	/// </summary>
	/// <returns>The alpha to.</returns>
	/// <param name="alpha">Alpha.</param>
	/// <param name="duration">Duration.</param>
	public UnityEngine.Coroutine FadeAlphaTo(float alpha, float duration)
	{
		// Stopping by name ends a running fade first, so two fades never fight over alpha. This
		// uses a separate coroutine from FadeTo, so the two kinds can still overlap.
		StopCoroutine("FadeImpl");
		return StartCoroutine("FadeImpl", new FadeData(alpha, duration));
	}

	/// <summary>
	/// Fades the alpha to.
	/// </summary>
	/// <returns>The alpha to.</returns>
	/// <param name="alpha">Alpha.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="useRealTime">If set to <c>true</c> use real time.</param>
	public UnityEngine.Coroutine FadeAlphaTo(float alpha, float duration, bool useRealTime)
	{
		StopCoroutine("FadeImpl");
		return StartCoroutine("FadeImpl", new FadeData(alpha, duration, useRealTime));
	}

	/// <summary>
	/// The fade data.
	/// </summary>
	public struct FadeData
	{
		/// <summary>
		/// The alpha.
		/// </summary>
		public float alpha;
		/// <summary>
		/// The duration.
		/// </summary>
		public float duration;
		/// <summary>
		/// The use real time.
		/// </summary>
		public bool useRealTime;

		/// <summary>
		/// Initializes a new instance of the <see cref="HUDIcon+FadeData"/> struct.
		/// </summary>
		/// <param name="to">To.</param>
		/// <param name="dur">Duration.</param>
		public FadeData(float to, float dur) : this(to, dur, false) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="HUDIcon+FadeData"/> struct.
		/// </summary>
		/// <param name="to">To.</param>
		/// <param name="dur">Duration.</param>
		/// <param name="realTime">If set to <c>true</c> real time.</param>
		public FadeData(float to, float dur, bool realTime)
		{
			alpha = to;
			duration = dur;
			useRealTime = realTime;
		}
	}

	/// <summary>
	/// Fade impl.
	/// </summary>
	/// <param name="f">The alpha at the component.</param>
	private IEnumerator FadeImpl(FadeData f)
	{
		Timer t = new Timer(f.duration, f.useRealTime);
		float from = alpha;
		while (t)
		{
			// The start alpha is read once, so a fade begun mid-fade goes on from the current
			// value.
			alpha = Mathf.Lerp(from, f.alpha, t.progress);
			yield return null;
		}
		alpha = f.alpha;
	}

	/// <summary>
	/// Rotates the image.
	/// </summary>
	/// <param name="x">The Width value.</param>
	/// <param name="y">The Height value.</param>
	private void RotateScaleMesh(float x, float y)
	{
		Vector3[] verts = new Vector3[]
		{
			new Vector3(-x, y, 0),
			new Vector3(x, y, 0),
			new Vector3(x, -y, 0),
			new Vector3(-x, -y, 0)
		};
		if (angle != 0.0f)
		{
			var q = Quaternion.Euler(0, 0, angle);
			for (int i = 0; i < verts.Length; i++)
			{
				verts[i] = q * verts[i];
			}
		}
		mesh.vertices = verts;
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Updates the position.
	/// </summary>
	public void UpdatePosition()
	{
		if (blending == BlendType.masked)
		{
			// Reassigning fadeSize to itself recomputes the normalized values against the current
			// Screen size, so a resolution change reaches the masked shader on every update; it
			// throws unless blending is masked, which is checked just above.
			fadeSize = fadeSize;
		}
		if (useAtlas)
		{
			if (texture == null)
			{
				return;
			}
			if (atlasMapper == null || texture != atlasMapper.texture)
			{
				atlasMapper = new TextureAtlasMapper(texture, atlasBinding);
				SetAtlasUV();
			}
			if (atlasMapper.binding != atlasBinding)
			{
				atlasMapper.binding = atlasBinding;
				SetAtlasUV();
			}
		}
		else
		{
			if (mapper.width != horizontalCount || mapper.height != verticalCount)
			{
				mapper = new TextureMapper(horizontalCount, verticalCount);
				SetUV(cutoffSettings, currentFrame);
			}
		}
		// Frame and atlas UVs above are refreshed even when nothing is dirty; only the position
		// and mesh shape work below is skipped when the texture is null or nothing changed.
		if (texture == null || rectangleSettings == null || !dirty)
		{
			return;
		}
		Rect rect = rectangleSettings.rect;
		if (stretching == ContentStretch.fitWidthLeftAligned ||
		    stretching == ContentStretch.fitWidthRightAligned ||
		    stretching == ContentStretch.fitWidthCenterAligned)
		{
			float sourceHeight = 0.0f;
			float sourceWidth = 0.0f;
			if (useAtlas)
			{
				Rect atlasRect = atlasMapper.GetRect();
				sourceHeight = atlasRect.height * texture.height;
				sourceWidth = atlasRect.width * texture.width;
			}
			else
			{
				sourceHeight = texture.height;
				sourceWidth = texture.width;
			}
			// The height ratio scales the source width so the texture keeps its aspect: a 64x32
			// texture in a rect 100 high gives a ratio of 100/32 = 3.125 and a width of 64 * 3.125
			// = 200. With an atlas the sub-rect in 0..1 is turned into pixels first.
			float heightRatio = rect.height / sourceHeight;
			float newWidth = sourceWidth * heightRatio;
			if (stretching == ContentStretch.fitWidthRightAligned)
			{
				rect.x += rect.width - newWidth;
			}
			else
			{
				if (stretching == ContentStretch.fitWidthCenterAligned)
				{
					// Centering shifts by half the leftover width, so a 300 wide rect holding a
					// 200 wide image moves right by 50.
					rect.x += (rect.width - newWidth) * 0.5f;
				}
			}
			rect.width = newWidth;
		}
		Camera hudCamera = layer.HUDCamera;
		// Screen y is flipped because rect.y counts from the top while ScreenToWorldPoint counts
		// from the bottom. Like left, right and top, the bottom cutoff is scaled by the rect's
		// size. Depth in 0..1 puts the quad between nearClipPlane + 1.1 and nearClipPlane + 0.1,
		// so a larger depth lands closer to the camera.
		Vector3 bl = hudCamera.ScreenToWorldPoint(new Vector3(rect.x + (rect.width * cutoffSettings.left), Screen.height - ((rect.height * cutoffSettings.bottom) + rect.y), hudCamera.nearClipPlane + 1.1f - depth));
		Vector3 tr = hudCamera.ScreenToWorldPoint(new Vector3(rect.x + (rect.width * cutoffSettings.right), Screen.height - ((rect.height * cutoffSettings.bottom) + rect.y + rect.height * cutoffSettings.top), hudCamera.nearClipPlane + 1.1f - depth));
		Vector3 diff = tr - bl;
		transform.position = (bl + tr) * 0.5f;
		transform.forward = -layer.HUDTransform.forward;
		// Half extents are taken along the HUD's own right and up axes, because the quad's corners
		// sit at -1..1 in local space; scale then grows or shrinks it around the centre set above.
		RotateScaleMesh(Vector3.Project(diff, layer.HUDTransform.right).magnitude * 0.5f * scale, 
        Vector3.Project(diff, layer.HUDTransform.up).magnitude * 0.5f * scale);
		// The UVs follow the cutoff, also when it is set back to 0,1,1,0.
		if (!useAtlas)
		{
			SetUV(cutoffSettings, currentFrame);
		}
		// lastRect takes the adjusted rect, so in the fit-width modes it differs from
		// rectangleSettings.rect, and dirty stays true on every later call.
		lastRect = rect;
		dirty = false;
	}

	/// <summary>
	/// Gets the mirror x calculation to mirror. 
	/// </summary>
	/// <returns>The mirror x.</returns>
	/// <param name="x">The x coordinate.</param>
	private float MirrorX(float x)
	{
		return mirror == Mirror.mirrorX || mirror == Mirror.mirrorXY ? 1.0f - x : x;
	}
	/// <summary>
	/// Gets the mirror y calculation to mirror.
	/// </summary>
	/// <returns>The mirror y.</returns>
	/// <param name="y">The y coordinate.</param>
	private float MirrorY(float y)
	{
		return 	mirror == Mirror.mirrorY || mirror == Mirror.mirrorXY ? 1.0f - y : y;
	}

	/// <summary>
	/// Sets the UV.
	/// </summary>
	/// <param name="cutoffSettings">Cutoff settings.</param>
	/// <param name="frame">Frame.</param>
	public void SetUV(RectangleCutoff cutoffSettings, int frame)
	{
		Vector2 offset = mapper.GetOffset(frame);

		// Vertex order matches quadMesh: top-right, top-left, bottom-left, bottom-right. The
		// cutoff is a fraction of one cell of size mapper.width by mapper.height, and mirroring
		// flips across the whole texture, not just within the cell.
		mesh.uv = new Vector2[]
		{
			new Vector2(MirrorX(offset.x + mapper.width * cutoffSettings.right), MirrorY(offset.y + mapper.height * cutoffSettings.top)), 
			new Vector2(MirrorX(offset.x + mapper.width * cutoffSettings.left),  MirrorY(offset.y + mapper.height * cutoffSettings.top)),
			new Vector2(MirrorX(offset.x + mapper.width * cutoffSettings.left),  MirrorY(offset.y + mapper.height * cutoffSettings.bottom)),
			new Vector2(MirrorX(offset.x + mapper.width * cutoffSettings.right), MirrorY(offset.y + mapper.height * cutoffSettings.bottom))
		};
		// currentFrame is recorded so SetFrame can skip a repeat frame and UpdatePosition can
		// rebuild the UVs when the grid or cutoff changes.
		currentFrame = frame;
	}

	/// <summary>
	/// Sets the atlas UV.
	/// </summary>
	public void SetAtlasUV()
	{
		Rect atlasRect = atlasMapper.GetRect();

		mesh.uv = new Vector2[]
		{
			new Vector2(atlasRect.x + atlasRect.width, atlasRect.y + atlasRect.height),
			new Vector2(atlasRect.x, atlasRect.y + atlasRect.height),
			new Vector2(atlasRect.x, atlasRect.y),
			new Vector2(atlasRect.x + atlasRect.width, atlasRect.y)
		};
	}
	/// <summary>
	/// Sets the frame on this texture to use like sprite sheet.
	/// </summary>
	/// <param name="frame">Frame.</param>
	public void SetFrame(int frame)
	{
		if (useAtlas)
		{
			throw new Exception("You cant use 'SetFrame' while using a texture atlas, uncheck 'useAtlas' if you want to use 'SetFrame'");
		}
		if (frame != currentFrame)
		{
			SetUV(cutoffSettings, frame);
		}
	}

	/// <summary>
	/// Sets the next frame on this texture to use like sprite sheet, wrapping around after the last frame.
	/// </summary>
	public void NextFrame()
	{
		if (useAtlas)
		{
			throw new Exception("You cant use 'NextFrame' while using a texture atlas, uncheck 'useAtlas' if you want to use 'NextFrame'");
		}
		// The frame wraps by the cell count, so with 4x2 cells frame 7 is followed by 0. When no
		// frame was set yet, currentFrame is -1 and this gives frame 0.
		SetUV(cutoffSettings, (currentFrame + 1) % (verticalCount * horizontalCount));
	}

	/// <summary>
	/// Alignment of the digits written by WriteDigits.
	/// </summary>
	public enum Align
	{ 
		left, 
		right
	}

	/// <summary>
	/// Writes the digits.
	/// </summary>
	/// <param name="location">Location.</param>
	/// <param name="number">Number.</param>
	public static void WriteDigits(HUDIcon[] location, int number) { WriteDigits(location, number, true, Align.left); }

	/// <summary>
	/// Writes the digits.
	/// </summary>
	/// <param name="location">Location.</param>
	/// <param name="number">Number.</param>
	public static void WriteDigits(List<HUDIcon> location, int number) { WriteDigits(location, number, true, Align.left); }

	/// <summary>
	/// write the numbers by alignment.
	/// </summary>
	/// <param name="location">Location.</param>
	/// <param name="number">Number.</param>
	/// <param name="hideExcessDigits">If set to <c>true</c> hide excess digits.</param>
	/// <param name="align">Align.</param>
	public static void WriteDigits(HUDIcon[] location, int number, bool hideExcessDigits, Align align)
	{
		if (align == Align.right)
		{
			for(int i = 0; i < location.Length; i++)
			{
				int idx = location.Length - 1 - i;
				// Right alignment fills from the last slot leftwards with the lowest digit first;
				// a slot beyond the number's length shows frame 15 when hideExcessDigits is true,
				// otherwise whatever GetDigit returns for that place.
				int frame = Utils.HasDigit(number, i) || !hideExcessDigits ? Utils.GetDigit(number, i) : 0x0F;
				location[idx].SetFrame(frame);
			}
		}
		else
		{
			// Left alignment counts slots with no digit, then moves the digits left by that count
			// and fills the freed slots at the end with frame 15. With four slots and 42,
			// fillCount is 2: slot 1 gets 2, slot 0 gets 4, slots 2 and 3 get 15.
			int fillCount = 0;
			for(int i = 0; i < location.Length; i++)
			{
				if (!Utils.HasDigit(number, i))
				{
					fillCount++;
				}
			}
			for(int i = 0; i < location.Length; i++)
			{
				int idx = location.Length - 1 - i - fillCount;
				if (idx < 0)
				{
					break;
				}
				int frame = Utils.HasDigit(number, i) || !hideExcessDigits ? Utils.GetDigit(number, i) : 0x0F;
				location[idx].SetFrame(frame);
			}
			for(int i = 0; i < fillCount; i++)
			{
				int idx = location.Length - 1 - i;
				location[idx].SetFrame(0x0F);
			}
		}
	}

	/// <summary>
	/// Writes the digits.
	/// </summary>
	/// <param name="location">Location.</param>
	/// <param name="number">Number.</param>
	/// <param name="hideExcessDigits">If set to <c>true</c> hide excess digits.</param>
	/// <param name="align">Align.</param>
	public static void WriteDigits(List<HUDIcon> location, int number, bool hideExcessDigits, Align align)
	{
		if (align == Align.right)
		{
			for(int i = 0; i < location.Count; i++)
			{
				int idx = location.Count - 1 - i;
				int frame = Utils.HasDigit(number, i) || !hideExcessDigits ? Utils.GetDigit(number, i) : 0x0F;
				location[idx].SetFrame(frame);
			}
		}
		else
		{
			int fillCount = 0;
			for(int i = 0; i < location.Count; i++)
			{
				if (!Utils.HasDigit(number, i))
				{
					fillCount++;
				}
			}
			for(int i = 0; i < location.Count; i++)
			{
				int idx = location.Count - 1 - i - fillCount;
				if (idx < 0)
				{
					break;
				}
				int frame = Utils.HasDigit(number, i) || !hideExcessDigits ? Utils.GetDigit(number, i) : 0x0F;
				location[idx].SetFrame(frame);
			}
			for(int i = 0; i < fillCount; i++)
			{
				int idx = location.Count - 1 - i;
				location[idx].SetFrame(0x0F);
			}
		}
	}

	/// <summary>
	/// Fades the HUDIcon in with the default duration.
	/// </summary>
	/// <returns>.</returns>
	public Coroutine FadeIn() { return FadeIn(DEFAULT_FADE_DURATION); }

	/// <summary>
	/// Fades the HUDIcon in using the duration.
	/// </summary>
	/// <returns>.</returns>
	/// <param name="duration">Duration.</param>
	public Coroutine FadeIn(float duration) { return FadeIn(duration, EasingType.none); }

	/// <summary>
	/// Fades the HUDIcon in using the duration and ease.
	/// </summary>
	/// <returns>.</returns>
	/// <param name="duration">Duration.</param>
	/// <param name="ease">Ease.</param>
	public Coroutine FadeIn(float duration, EasingType ease) { return FadeTo(1.0f, duration, ease); }

	/// <summary>
	/// Fades the HUDIcon out to 0.0f with the default duration.
	/// </summary>
	/// <returns>.</returns>
	public Coroutine FadeOut() { return FadeOut(DEFAULT_FADE_DURATION); }

	/// <summary>
	/// Fades the HUDIcon out to 0.0f using the duration.
	/// </summary>
	/// <returns>.</returns>
	/// <param name="duration">Duration.</param>
	public Coroutine FadeOut(float duration) { return FadeOut(duration, EasingType.none); }

	/// <summary>
	/// Fades the HUDIcon out to 0.0f using the duration and ease.
	/// </summary>
	/// <returns>.</returns>
	/// <param name="duration">Duration.</param>
	/// <param name="ease">Ease.</param>
	public Coroutine FadeOut(float duration, EasingType ease) { return FadeTo(0.0f, duration, ease); }

	/// <summary>
	/// Fades the HUDIcon's alpha to the target.
	/// </summary>
	/// <returns>.</returns>
	/// <param name="targetValue">Target value.</param>
	/// <param name="duration">Duration.</param>
	public Coroutine FadeTo(float targetValue, float duration) { return FadeTo(targetValue, duration, EasingType.none); }

	/// <summary>
	/// The fade info to use the functions below.
	/// </summary>
	struct FadeInfo
	{
		/// <summary>
		/// The target value.
		/// </summary>
		public float targetValue;
		/// <summary>
		/// The duration.
		/// </summary>
		public float duration;
		/// <summary>
		/// The easing.
		/// </summary>
		public EasingType easing;

		/// <summary>
		/// Initializes a new instance of the <see cref="HUDIcon+FadeInfo"/> struct.
		/// </summary>
		/// <param name="targetValue">Target value.</param>
		/// <param name="duration">Duration.</param>
		/// <param name="easing">Easing.</param>
		public FadeInfo(float targetValue, float duration, EasingType easing)
		{
			this.targetValue = targetValue;
			this.duration = duration;
			this.easing = easing;
		}
	}

	/// <summary>
	/// Fades the HUDIcon's alpha to the target using the ease.
	/// </summary>
	/// <returns>.</returns>
	/// <param name="targetValue">Target value.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="ease">Ease.</param>
	public Coroutine FadeTo(float targetValue, float duration, EasingType ease)
	{
		StopCoroutine("Fade");
		return StartCoroutine("Fade", new FadeInfo(targetValue, duration, ease));
	}

	/// <summary>
	/// Set the alpha value with time.
	/// </summary>
	/// <param name="info">Info.(FadeInfo use the information)</param>
	private IEnumerator Fade(FadeInfo info)
	{
		float start = alpha;
		// This fade always runs on real time, unaffected by timescale, unlike FadeAlphaTo, which
		// uses game time by default.
		Timer timer = new Timer(info.duration, true);
		EasingFunction ease = EasingFunction.Create(info.easing);
		if (ease == null)
		{
			while(timer) 
			{ 
				alpha = Mathf.Lerp(start, info.targetValue, timer.progress);
				yield return null;
			}
		}
		else
		{
			while (timer) 
			{ 
				float t = ease.Ease(timer.progress);
				alpha = Mathf.Lerp(start, info.targetValue, t);
				yield return null;
			}
		}
		// The final assignment lands on the exact target, since the last interpolated step may
		// stop short of it.
		alpha = info.targetValue;
	}

	/// <summary>
	/// The rectangle settings.
	/// </summary>
	[Serializable]
	public class RectangleSettings
	{
		/// <summary>
		/// The get column.
		/// </summary>
		public bool getColumn = false;
		/// <summary>
		/// The get row.
		/// </summary>
		public bool getRow = false;
		/// <summary>
		/// The column.
		/// </summary>
		public int column = 0;
		/// <summary>
		/// The row.
		/// </summary>
		public int row = 0;
		/// <summary>
		/// The icon.
		/// </summary>
		[HideInInspector] public HUDIcon icon;
		/// <summary>
		/// The use element 2D.
		/// </summary>
		public bool useElement2D = true;
		/// <summary>
		/// The element 2D name.
		/// </summary>
		public string element2DName = string.Empty;
		/// <summary>
		/// The rect.
		/// </summary>
		public Rect _rect;

		/// <summary>
		/// Initializes a new instance of the <see cref="HUDIcon+RectangleSettings"/> class.
		/// </summary>
		public RectangleSettings() { }

		/// <summary>
		/// Gets or sets the rect.
		/// </summary>
		/// <value>The rect.</value>
		public Rect rect
		{
			get
			{
				if (useElement2D)
				{
					if (!getColumn && !getRow)
					{
						// Without column or row flags the whole named element is used; with both
						// set, the single cell at column and row.
						return Master2D.Rectangle(element2DName);
					}
					else if (getColumn && !getRow)
					{
						return Master2D.RectangleColumn(element2DName, column);
					}
					else if (!getColumn && getRow)
					{
						return Master2D.RectangleRow(element2DName, row);
					}
					return Master2D.Rectangle(element2DName, column, row);
				}
				return _rect;
			}
			set
			{
				if (_rect != value)
				{
					// Assigning a rect switches off the named element, so later reads return this
					// rect.
					useElement2D = false;
					_rect = value;
					dirty = true;
				}
			}
		}

		/// <summary>
		/// Sets a value indicating whether this <see cref="HUDIcon+RectangleSettings"/> is dirty or change.
		/// </summary>
		/// <value><c>true</c> if dirty; otherwise, <c>false</c>.</value>
		public bool dirty { set { if (icon && value) { icon.dirty = true; } } }
	}

	/// <summary>
	/// The rectangle cutoff settings.
	/// </summary>
	[Serializable]
	public class RectangleCutoff
	{
		/// <summary>
		/// The left.
		/// </summary>
		public float _left;
		/// <summary>
		/// The right.
		/// </summary>
		public float _right = 1.0f;
		/// <summary>
		/// The top.
		/// </summary>
		public float _top = 1.0f; 
		/// <summary>
		/// The bottom.
		/// </summary>
		public float _bottom;
		/// <summary>
		/// The icon.
		/// </summary>
		[HideInInspector] public HUDIcon icon;

		/// <summary>
		/// Initializes a new instance of the <see cref="HUDIcon+RectangleCutoff"/> class.
		/// </summary>
		/// <param name="l">The Left.</param>
		/// <param name="r">The Right.</param>
		/// <param name="t">The Top.</param>
		/// <param name="b">The Bottom.</param>
		public RectangleCutoff(float l, float r, float t, float b)
		{
			left = l;
			right = r;
			top = t;
			bottom = b;
		}

		/// <summary>
		/// Gets or sets the left.
		/// </summary>
		/// <value>The left.</value>
		public float left
		{
			get
			{
				return _left;
			}
			set
			{
				if (_left != value)
				{
					_left = value;
					dirty = true;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the right.
		/// </summary>
		/// <value>The right.</value>
		public float right
		{
			get
			{
				return _right;
			}
			set
			{
				if (_right != value)
				{
					_right = value;
					dirty = true;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the top.
		/// </summary>
		/// <value>The top.</value>
		public float top
		{
			get
			{
				return _top;
			}
			set
			{
				if (_top != value)
				{
					_top = value;
					dirty = true;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the bottom.
		/// </summary>
		/// <value>The bottom.</value>
		public float bottom
		{
			get
			{
				return _bottom;
			}
			set
			{
				if (_bottom != value)
				{
					_bottom = value;
					dirty = true;
				}
			}
		}
		
		/// <summary>
		/// Sets a value indicating whether this <see cref="HUDIcon+RectangleCutoff"/> is dirty.
		/// </summary>
		/// <value><c>true</c> if dirty; otherwise, <c>false</c>.</value>
		public bool dirty { set { if (icon && value) { icon.dirty = true; } } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="HUDIcon+RectangleCutoff"/> is abnormal.
		/// </summary>
		/// <value><c>true</c> if is abnormal; otherwise, <c>false</c>.</value>
		public bool isAbnormal { get { return !(left == 0.0f && right == 1.0f && bottom == 0.0f && top == 1.0f); } }
	}
}
