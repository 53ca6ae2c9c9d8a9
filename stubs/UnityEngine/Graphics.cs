// Stand-in for the Unity engine: the drawing and effect calls the scripts make (GL, Gizmos,
// RenderSettings, ParticleEmitter, iPhoneUtils). Nothing is drawn or played; settings are kept.
namespace UnityEngine
{
	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; }
	}

	public static class iPhoneUtils
	{
		/// <summary>
		/// There are no movies here; the call returns at once, as after a skipped movie.
		/// </summary>
		public static void PlayMovie(string path, Color bgColor, iPhoneMovieControlMode controlMode) { }
	}
}
