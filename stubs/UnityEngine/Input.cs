// Stand-in for the Unity engine: Input. Axes, buttons, touches and acceleration are held as the
// host sets them; clicks and key presses queued by the host last exactly one frame.
using System.Collections.Generic;
using System.Text;
using UnityHost;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
		static readonly Queue<Vector3> queuedClicks = new Queue<Vector3>();
		static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
		static readonly StringBuilder queuedText = new StringBuilder();
		static readonly List<KeyCode> frameKeys = new List<KeyCode>();
		static string frameText = string.Empty;
		static Vector3 mouse;

		internal static bool clickedThisFrame;
		/// <summary>
		/// The frame's click in GUI coordinates (y down).
		/// </summary>
		internal static Vector3 clickPoint;

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static bool GetButton(string buttonName)
		{
			bool v;
			return buttons.TryGetValue(buttonName, out v) && v;
		}

		public static bool GetKey(KeyCode key)
		{
			return frameKeys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return frameKeys.Contains(key);
		}

		/// <summary>
		/// A host click presses and releases button 0 within its frame.
		/// </summary>
		public static bool GetMouseButton(int button)
		{
			return button == 0 && clickedThisFrame;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && clickedThisFrame;
		}

		/// <summary>
		/// Screen pixels, y up from the bottom.
		/// </summary>
		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return Host.TouchCount; } }
		public static Vector3 acceleration { get { return Host.Acceleration; } }

		/// <summary>
		/// Ends the last frame's clicks, keys and typed text and starts the queued ones: one click
		/// a frame, all queued keys and text at once.
		/// </summary>
		internal static void BeginFrame()
		{
			clickedThisFrame = queuedClicks.Count > 0;
			if (clickedThisFrame)
			{
				clickPoint = queuedClicks.Dequeue();
				mouse = new Vector3(clickPoint.x, Screen.height - clickPoint.y, 0f);
			}
			frameKeys.Clear();
			frameKeys.AddRange(queuedKeys);
			queuedKeys.Clear();
			frameText = queuedText.ToString();
			queuedText.Length = 0;
			Event.SetFrame(frameKeys.Count > 0 ? frameKeys[0] : KeyCode.None);
		}

		internal static void QueueClick(float x, float y) { queuedClicks.Enqueue(new Vector3(x, y, 0f)); }
		internal static void QueueKey(KeyCode key) { queuedKeys.Add(key); }
		internal static void QueueText(string text) { queuedText.Append(text); }
		internal static void SetAxis(string name, float value) { axes[name] = value; }
		internal static void SetButton(string name, bool down) { buttons[name] = down; }

		/// <summary>
		/// The text typed for this frame, given to one text field only.
		/// </summary>
		internal static string TakeTyped()
		{
			string text = frameText;
			frameText = string.Empty;
			return text;
		}

		internal static void Reset()
		{
			axes.Clear();
			buttons.Clear();
			queuedClicks.Clear();
			queuedKeys.Clear();
			queuedText.Length = 0;
			frameKeys.Clear();
			frameText = string.Empty;
			clickedThisFrame = false;
			mouse = Vector3.zero;
			Event.SetFrame(KeyCode.None);
		}
	}
}
