// Stand-in for the Unity engine: Time. Frames are stepped by the host (Host.Step): each advances
// real time by Host.FrameStep and game time by that step times timeScale. No wall clock is read.
using UnityHost;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Game time kept in double so that long runs do not drift.
		/// </summary>
		internal static double timeValue;
		static double realTime;
		static float delta;
		static float scale = 1f;
		static int frames;

		/// <summary>
		/// Seconds of game time since the start.
		/// </summary>
		public static float time { get { return (float)timeValue; } }

		/// <summary>
		/// Game time of the current frame (scaled).
		/// </summary>
		public static float deltaTime { get { return delta; } }

		/// <summary>
		/// 1 is real speed, 0 pauses game time; never below 0.
		/// </summary>
		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		public static float realtimeSinceStartup { get { return (float)realTime; } }

		public static int frameCount { get { return frames; } }

		internal static void BeginFrame()
		{
			frames++;
			realTime += Host.FrameStep;
			delta = Host.FrameStep * scale;
			timeValue += delta;
		}

		internal static void ResetAll()
		{
			timeValue = 0;
			realTime = 0;
			delta = 0f;
			scale = 1f;
			frames = 0;
		}
	}
}
