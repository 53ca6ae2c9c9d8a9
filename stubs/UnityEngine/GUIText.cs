// Stand-in for the Unity engine: the legacy GUIElement, GUIText and GUILayer components as plain
// data holders; GetScreenRect estimates the text size like GUIStyle.CalcSize.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		/// <summary>
		/// Screen pixels (y up) of the element seen by the camera (its target texture or the screen).
		/// </summary>
		public Rect GetScreenRect(Camera camera)
		{
			return ScreenRect(camera);
		}

		internal virtual Rect ScreenRect(Camera camera)
		{
			return new Rect(0f, 0f, 0f, 0f);
		}
	}

	public class GUIText : GUIElement
	{
		Material m_material;

		public string text { get; set; }
		public TextAnchor anchor { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public Vector2 pixelOffset { get; set; }

		/// <summary>
		/// The text's own material, made on first use.
		/// </summary>
		public Material material
		{
			get
			{
				if (m_material == null)
					m_material = new Material("Text Shader");
				return m_material;
			}
		}

		/// <summary>
		/// Placed at the transform's position in viewport units plus pixelOffset, aligned by
		/// anchor around that point.
		/// </summary>
		internal override Rect ScreenRect(Camera camera)
		{
			Vector2 size = GUIStyle.EstimateText(text, fontSize);
			float w = camera != null && camera.targetTexture != null ? camera.targetTexture.width : Screen.width;
			float h = camera != null && camera.targetTexture != null ? camera.targetTexture.height : Screen.height;
			Vector3 p = transform.position;
			float px = p.x * w + pixelOffset.x, py = p.y * h + pixelOffset.y;
			int column = (int)anchor % 3, row = (int)anchor / 3;
			return new Rect(px - size.x * column * 0.5f, py - size.y * (2 - row) * 0.5f, size.x, size.y);
		}
	}

	public class GUILayer : Behaviour
	{
	}
}
