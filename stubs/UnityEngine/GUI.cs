// Stand-in for the Unity engine: the immediate-mode GUI. Controls are not drawn; each records an
// entry in Host.DrawList, and Button, Toggle and TextField answer the frame's click (Host.Click)
// and typed text (Host.Type).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityHost;

namespace UnityEngine
{
	public static class GUI
	{
		static List<Host.DrawEntry> frameEntries = new List<Host.DrawEntry>();
		static Dictionary<MonoBehaviour, int> lastDepths = new Dictionary<MonoBehaviour, int>();
		static GUISkin defaultSkin;
		/// <summary>
		/// True once a control has taken this frame's click, or when the frame has none.
		/// </summary>
		static bool clickTaken = true;
		static bool textFieldClicked;
		static int textFieldCount;
		static string nextControlName;
		static string focusedKey;
		static string focusedName = string.Empty;

		public static Color color { get; set; }
		public static Color contentColor { get; set; }
		public static bool enabled { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static int depth { get; set; }

		public static GUISkin skin
		{
			get
			{
				if (defaultSkin == null)
					defaultSkin = new GUISkin();
				return defaultSkin;
			}
		}

		public static void Label(Rect position, string text)
		{
			Record("Label", position, text, null);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("Label", position, text, null);
		}

		public static void Box(Rect position, string text)
		{
			Record("Box", position, text, null);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			if (image == null)
			{
				Debug.LogWarning("null texture passed to GUI.DrawTexture");
				return;
			}
			Record("Texture", position, null, image.name);
		}

		/// <summary>
		/// True when this frame's click, not yet taken by another control, is inside the rect
		/// and GUI.enabled is set.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			nextControlName = null;
			bool clicked = TakeClick(position);
			Record("Button", position, text, null);
			return clicked;
		}

		/// <summary>
		/// The flipped value on a click, as Button takes it; else the value given.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			nextControlName = null;
			bool clicked = TakeClick(position);
			Record("Toggle", position, text, null);
			return clicked ? !value : value;
		}

		/// <summary>
		/// A click inside gives the field the keyboard focus; while focused it returns its text
		/// plus what Host.Type typed for this frame.
		/// </summary>
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			string key = nextControlName ?? "#" + textFieldCount;
			string name = nextControlName ?? string.Empty;
			nextControlName = null;
			textFieldCount++;
			if (TakeClick(position))
			{
				focusedKey = key;
				focusedName = name;
				textFieldClicked = true;
			}
			if (focusedKey == key && enabled)
				text = (text ?? string.Empty) + Input.TakeTyped();
			Record("TextField", position, text, null);
			return text;
		}

		/// <summary>
		/// The name given by SetNextControlName to the focused text field, else "".
		/// </summary>
		public static string GetNameOfFocusedControl()
		{
			return focusedKey == null ? string.Empty : focusedName;
		}

		public static void SetNextControlName(string name)
		{
			nextControlName = name;
		}

		/// <summary>
		/// One GUI pass: OnGUI of each behaviour in order of its GUI.depth of the last frame,
		/// lowest (topmost) first, so the topmost control takes the click; then the entries are
		/// put in draw order, highest depth first, and become Host.DrawList. GUI.color,
		/// contentColor, enabled and matrix start afresh for each behaviour, as in Unity.
		/// </summary>
		internal static void RunFrame(List<MonoBehaviour> behaviours, Action<MonoBehaviour> callOnGUI)
		{
			frameEntries = new List<Host.DrawEntry>();
			clickTaken = !Input.clickedThisFrame;
			textFieldClicked = false;
			textFieldCount = 0;
			Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
			foreach (MonoBehaviour behaviour in behaviours.OrderBy(b => LastDepth(b)).ToList())
			{
				color = Color.white;
				contentColor = Color.white;
				enabled = true;
				matrix = Matrix4x4.identity;
				depth = LastDepth(behaviour);
				nextControlName = null;
				try
				{
					callOnGUI(behaviour);
				}
				finally
				{
					depths[behaviour] = depth;
				}
			}
			lastDepths = depths;
			if (Input.clickedThisFrame && !textFieldClicked)
				focusedKey = null;
			Host.DrawList = frameEntries.OrderByDescending(e => e.depth).ToList();
		}

		internal static void ResetState()
		{
			frameEntries = new List<Host.DrawEntry>();
			lastDepths = new Dictionary<MonoBehaviour, int>();
			defaultSkin = null;
			clickTaken = true;
			focusedKey = null;
			focusedName = string.Empty;
			nextControlName = null;
			color = Color.white;
			contentColor = Color.white;
			enabled = true;
			matrix = Matrix4x4.identity;
			depth = 0;
		}

		static GUI()
		{
			ResetState();
		}

		static int LastDepth(MonoBehaviour behaviour)
		{
			int d;
			return lastDepths.TryGetValue(behaviour, out d) ? d : 0;
		}

		static bool TakeClick(Rect position)
		{
			if (clickTaken || !enabled || !position.Contains(Input.clickPoint))
				return false;
			clickTaken = true;
			return true;
		}

		static void Record(string kind, Rect position, string text, string texture)
		{
			Host.DrawEntry entry = new Host.DrawEntry();
			entry.kind = kind;
			entry.rect = position;
			entry.text = text;
			entry.texture = texture;
			entry.enabled = enabled;
			entry.alpha = color.a;
			entry.depth = depth;
			frameEntries.Add(entry);
		}
	}

	public static class GUIUtility
	{
		/// <summary>
		/// Nothing is drawn, so rotation changes nothing here.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
		}
	}
}
