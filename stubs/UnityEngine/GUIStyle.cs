// Stand-in for the Unity engine: GUIStyle, GUIStyleState, GUISkin and GUIContent as plain data
// holders; CalcSize estimates the text size from its length and the font size.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		static GUIStyle s_None;

		public GUIStyle()
		{
			normal = new GUIStyleState();
			normal.textColor = Color.black;
		}

		/// <summary>
		/// A copy, with its own normal state.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			font = other.font;
			fontSize = other.fontSize;
			normal = new GUIStyleState();
			normal.background = other.normal.background;
			normal.textColor = other.normal.textColor;
		}

		public static GUIStyle none
		{
			get
			{
				if (s_None == null)
					s_None = new GUIStyle();
				return s_None;
			}
		}

		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; }
		public Font font { get; set; }
		/// <summary>
		/// 0 means the font's default size.
		/// </summary>
		public int fontSize { get; set; }

		public Vector2 CalcSize(GUIContent content)
		{
			return EstimateText(content == null ? null : content.text, fontSize);
		}

		/// <summary>
		/// About half the font size a character and 1.2 times it a line; size 0 counts as 13.
		/// </summary>
		internal static Vector2 EstimateText(string text, int fontSize)
		{
			float size = fontSize > 0 ? fontSize : 13f;
			string[] lines = (text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Mathf.Max(longest, line.Length);
			return new Vector2(Mathf.Ceil(longest * size * 0.5f), Mathf.Ceil(lines.Length * size * 1.2f));
		}
	}

	public class GUISkin : Object
	{
		public GUISkin()
		{
			name = "GameSkin";
			button = new GUIStyle();
			button.alignment = TextAnchor.MiddleCenter;
			textField = new GUIStyle();
			textField.alignment = TextAnchor.UpperLeft;
		}

		public GUIStyle button { get; set; }
		public GUIStyle textField { get; set; }
	}

	public class GUIContent
	{
		public GUIContent(string text)
		{
			this.text = text;
		}

		public string text { get; set; }
	}
}
