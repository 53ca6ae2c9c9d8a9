// Stand-in for the Unity engine: Resources, assets read from files under Host.ResourcesFolder
// (images become Texture2D, other files TextAsset).
using System;
using System.Collections.Generic;
using System.IO;
using UnityHost;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] extensions = { ".txt", ".json", ".png", ".jpg", ".bytes", "" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>
		/// The first file of path plus .txt, .json, .png, .jpg, .bytes or none whose asset is of
		/// systemTypeInstance; the same object on each load; null when there is none.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path) || Host.ResourcesFolder == null)
				return null;
			foreach (string extension in extensions)
			{
				string file = Path.Combine(Host.ResourcesFolder, path + extension);
				if (!File.Exists(file))
					continue;
				Object asset;
				if (!loaded.TryGetValue(file, out asset) || asset == null)
				{
					asset = Read(file);
					loaded[file] = asset;
				}
				if (systemTypeInstance.IsInstanceOfType(asset))
					return asset;
			}
			return null;
		}

		/// <summary>
		/// Nothing is held that could be unloaded; the operation is done at once.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation(true);
		}

		internal static void Forget()
		{
			loaded.Clear();
		}

		static Object Read(string file)
		{
			string extension = Path.GetExtension(file).ToLowerInvariant();
			Object asset;
			if (extension == ".png" || extension == ".jpg" || extension == ".jpeg")
			{
				Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				texture.LoadImage(File.ReadAllBytes(file));
				asset = texture;
			}
			else
			{
				TextAsset text = new TextAsset();
				text.m_text = File.ReadAllText(file);
				asset = text;
			}
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}
	}
}
