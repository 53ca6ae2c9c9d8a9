// Stand-in for the Unity engine: PlayerPrefs, string values kept in the JSON file Host.PrefsFile
// (memory only while that is null), written on each set.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityHost;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string loadedFile;
		static bool loaded;

		/// <summary>
		/// "" when the key is missing.
		/// </summary>
		public static string GetString(string key)
		{
			string value;
			return Values().TryGetValue(key, out value) ? value : string.Empty;
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static void SetString(string key, string value)
		{
			Values()[key] = value ?? string.Empty;
			if (Host.PrefsFile == null)
				return;
			string folder = Path.GetDirectoryName(Path.GetFullPath(Host.PrefsFile));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Host.PrefsFile, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}

		/// <summary>
		/// Makes the next access read the file again (memory-only values are dropped).
		/// </summary>
		internal static void Forget()
		{
			loaded = false;
		}

		/// <summary>
		/// The values, read again from the file whenever Host.PrefsFile changed.
		/// </summary>
		static Dictionary<string, string> Values()
		{
			if (loaded && loadedFile == Host.PrefsFile)
				return values;
			loaded = true;
			loadedFile = Host.PrefsFile;
			values = new Dictionary<string, string>();
			if (loadedFile != null && File.Exists(loadedFile))
			{
				try
				{
					values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFile)) ?? values;
				}
				catch (JsonException e)
				{
					Debug.LogWarning("PlayerPrefs file " + loadedFile + " is not a JSON object of strings, starting empty: " + e.Message);
				}
			}
			return values;
		}
	}
}
