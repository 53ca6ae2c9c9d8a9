// Stand-in for the Unity engine: Debug. Each message is printed to the console (errors to
// standard error) and added to Host.LogLines.
using System;
using System.IO;
using UnityHost;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Write(Console.Out, string.Empty, message);
		}

		public static void Log(object message, Object context)
		{
			Write(Console.Out, string.Empty, message);
		}

		public static void LogWarning(object message)
		{
			Write(Console.Out, "Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write(Console.Error, "Error: ", message);
		}

		/// <summary>
		/// Pauses the editor in Unity; nothing here.
		/// </summary>
		public static void Break()
		{
		}

		static void Write(TextWriter writer, string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			lock (Host.LogLines)
				Host.LogLines.Add(line);
			writer.WriteLine(line);
		}
	}
}
