// Stand-in for the Unity engine: Screen, whose size is the host's setting (default 960x640).
using UnityHost;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return Host.ScreenWidth; } }
		public static int height { get { return Host.ScreenHeight; } }
		public static bool fullScreen { get { return false; } }

		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = Host.ScreenWidth;
				r.height = Host.ScreenHeight;
				return r;
			}
		}

		/// <summary>
		/// Kept only; the screen never sleeps here.
		/// </summary>
		public static float sleepTimeout { get; set; }
	}
}
