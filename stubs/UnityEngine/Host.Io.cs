// Stand-in for the Unity engine: the host API's GUI, input and IO part (the Unity player's side):
// the last frame's draw list, input the host feeds in, the IO settings, clip and animation
// set-up, and the log.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityHost
{
	public static partial class Host
	{
		/// <summary>
		/// One GUI control or texture drawn in a frame.
		/// </summary>
		public class DrawEntry
		{
			/// <summary>"Label", "Box", "Texture", "Button", "Toggle" or "TextField".</summary>
			public string kind;
			public string text;
			/// <summary>The texture's name, for kind "Texture".</summary>
			public string texture;
			/// <summary>GUI coordinates, y down.</summary>
			public Rect rect;
			/// <summary>GUI.enabled when it was drawn.</summary>
			public bool enabled;
			/// <summary>GUI.color.a when it was drawn.</summary>
			public float alpha;
			/// <summary>GUI.depth when it was drawn.</summary>
			public int depth;

			public override string ToString()
			{
				return kind + " \"" + (kind == "Texture" ? texture : text) + "\" " + rect;
			}
		}

		static List<DrawEntry> drawList = new List<DrawEntry>();
		static readonly List<string> logLines = new List<string>();

		/// <summary>
		/// The last frame's entries in draw order (bottom first).
		/// </summary>
		public static List<DrawEntry> DrawList { get { return drawList; } internal set { drawList = value; } }

		/// <summary>
		/// Every Debug.Log* message since the last Reset, errors prefixed "Error: " and warnings
		/// "Warning: ".
		/// </summary>
		public static List<string> LogLines { get { return logLines; } }

		public static int ScreenWidth = 960;
		public static int ScreenHeight = 640;
		public static int TouchCount;
		public static Vector3 Acceleration;

		/// <summary>
		/// The PlayerPrefs file (a JSON object of strings); null keeps the prefs in memory only.
		/// </summary>
		public static string PrefsFile;

		/// <summary>
		/// Host name → "127.0.0.1:port": WWW requests to that host go there over plain http.
		/// </summary>
		public static Dictionary<string, string> HostMap = new Dictionary<string, string>();

		/// <summary>
		/// The folder Resources.Load reads: by default the Resources folder of the nearest ancestor
		/// of the current directory, or of the program's folder, that has one.
		/// </summary>
		public static string ResourcesFolder = FindResourcesFolder();

		/// <summary>
		/// The 32 layer names, by index ("" for unnamed layers).
		/// </summary>
		public static string[] LayerNames = DefaultLayerNames();

		/// <summary>
		/// Clicks the point (GUI coordinates, y down) in the next frame: mouse button 0 goes down
		/// and up within that frame, and mousePosition moves there. Several clicks take a frame each.
		/// </summary>
		public static void Click(float x, float y)
		{
			Input.QueueClick(x, y);
		}

		/// <summary>
		/// GetKeyDown and GetKey are true for the key in the next frame, and Event.current is its KeyDown.
		/// </summary>
		public static void PressKey(KeyCode key)
		{
			Input.QueueKey(key);
		}

		/// <summary>
		/// Holds the axis at the value until set again.
		/// </summary>
		public static void SetAxis(string name, float value)
		{
			Input.SetAxis(name, value);
		}

		/// <summary>
		/// Holds the virtual button down or up until set again.
		/// </summary>
		public static void SetButton(string name, bool down)
		{
			Input.SetButton(name, down);
		}

		/// <summary>
		/// Types text into the text field focused in the next frame.
		/// </summary>
		public static void Type(string text)
		{
			Input.QueueText(text);
		}

		public static AudioClip CreateClip(string name, float length)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_length = length;
			return clip;
		}

		/// <summary>
		/// Gives the animation a state of that name whose clip lasts length seconds.
		/// </summary>
		public static void AddAnimationState(Animation animation, string name, float length)
		{
			animation.clips[name] = length;
		}

		static partial void ResetIo()
		{
			drawList = new List<DrawEntry>();
			lock (logLines)
				logLines.Clear();
			Input.Reset();
			GUI.ResetState();
			UnityEngine.Random.Reseed();
			PlayerPrefs.Forget();
			Resources.Forget();
			WWW.ForgetPending();
			ScreenWidth = 960;
			ScreenHeight = 640;
			TouchCount = 0;
			Acceleration = Vector3.zero;
		}

		static string FindResourcesFolder()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "Resources");
					if (Directory.Exists(candidate))
						return candidate;
				}
			}
			return null;
		}

		static string[] DefaultLayerNames()
		{
			string[] names = new string[32];
			for (int i = 0; i < names.Length; i++)
				names[i] = string.Empty;
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			return names;
		}
	}
}
