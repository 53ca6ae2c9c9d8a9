// Stand-in for the Unity engine: Application. Scenes are the builders the host registered, in
// build order; loads happen at the end of the frame. The platform, page URL and data path are
// host settings, and ExternalEval goes to the page the host set up.
using System;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
	public static class Application
	{
		sealed class Scene
		{
			internal string name;
			internal Action build;
		}

		sealed class PendingLoad
		{
			internal int index;
			internal bool additive;
			internal AsyncOperation operation;
		}

		static readonly List<Scene> scenes = new List<Scene>();
		static readonly List<PendingLoad> pending = new List<PendingLoad>();
		static int level = -1;
		static string levelName = string.Empty;

		/// <summary>
		/// Build index of the last scene loaded non-additively.
		/// </summary>
		public static int loadedLevel { get { return level; } }

		public static string loadedLevelName { get { return levelName; } }

		public static void LoadLevel(string name)
		{
			Queue(IndexOf(name), name, false);
		}

		public static void LoadLevel(int index)
		{
			Queue(index, "#" + index, false);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Queue(IndexOf(levelName), levelName, false);
		}

		public static void LoadLevelAdditive(string levelName)
		{
			Queue(IndexOf(levelName), levelName, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Queue(IndexOf(levelName), levelName, true);
		}

		/// <summary>
		/// True for the registered scenes (everything is streamed in already).
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return IndexOf(levelName) >= 0;
		}

		public static float GetStreamProgressForLevel(string levelName)
		{
			return IndexOf(levelName) >= 0 ? 1f : 0f;
		}

		public static RuntimePlatform platform { get { return Host.Platform; } }

		public static bool isWebPlayer
		{
			get { return Host.Platform == RuntimePlatform.WindowsWebPlayer || Host.Platform == RuntimePlatform.OSXWebPlayer; }
		}

		public static bool isEditor
		{
			get { return Host.Platform == RuntimePlatform.WindowsEditor || Host.Platform == RuntimePlatform.OSXEditor; }
		}

		public static string absoluteURL { get { return Host.AbsoluteURL; } }

		public static string dataPath { get { return Host.DataPath; } }

		public static string unityVersion { get { return "4.6.0f3"; } }

		public static ThreadPriority backgroundLoadingPriority { get; set; }

		/// <summary>
		/// Hands the script to the page (Host.PageHandler); printed when there is none.
		/// </summary>
		public static void ExternalEval(string script)
		{
			if (Host.PageHandler != null)
				Host.PageHandler(script);
			else
				Console.WriteLine("ExternalEval: " + script);
		}

		static int IndexOf(string name)
		{
			for (int i = 0; i < scenes.Count; i++)
				if (scenes[i].name == name)
					return i;
			return -1;
		}

		static AsyncOperation Queue(int index, string name, bool additive)
		{
			if (index < 0 || index >= scenes.Count)
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			PendingLoad load = new PendingLoad();
			load.index = index;
			load.additive = additive;
			load.operation = new AsyncOperation(false);
			pending.Add(load);
			return load.operation;
		}

		internal static void RegisterScene(string name, Action build)
		{
			int index = IndexOf(name);
			Scene scene = index >= 0 ? scenes[index] : new Scene();
			scene.name = name;
			scene.build = build;
			if (index < 0)
				scenes.Add(scene);
		}

		internal static int sceneCount { get { return scenes.Count; } }

		/// <summary>
		/// The loads asked for before this end of frame, in order.
		/// </summary>
		internal static void ProcessLoads()
		{
			if (pending.Count == 0)
				return;
			PendingLoad[] batch = pending.ToArray();
			pending.Clear();
			foreach (PendingLoad load in batch)
			{
				if (load.index >= 0 && load.index < scenes.Count)
					LoadNow(load.index, load.additive);
				load.operation.MarkDone();
			}
		}

		/// <summary>
		/// Not additive: every object not kept by DontDestroyOnLoad is destroyed (OnDisable,
		/// OnDestroy) and the scene becomes the loaded level. Then the builder runs; the
		/// behaviours it adds wake when it returns.
		/// </summary>
		internal static void LoadNow(int index, bool additive)
		{
			if (!additive)
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in GameObject.all)
					if (!go.destroyed && go.transform.parentTransform == null && !go.isTemplate && !Kept(go))
						roots.Add(go);
				Object.DestroyTrees(roots);
				Object.Compact();
				level = index;
				levelName = scenes[index].name;
			}
			MonoBehaviour.building++;
			try
			{
				scenes[index].build();
			}
			finally
			{
				MonoBehaviour.building--;
				if (MonoBehaviour.building == 0)
					MonoBehaviour.WakeDeferred();
			}
		}

		static bool Kept(GameObject go)
		{
			if (go.keepOnLoad)
				return true;
			foreach (Transform child in go.transform.children)
				if (Kept(child.gameObject))
					return true;
			return false;
		}

		internal static void ResetAll()
		{
			scenes.Clear();
			pending.Clear();
			level = -1;
			levelName = string.Empty;
			backgroundLoadingPriority = ThreadPriority.Normal;
		}
	}
}
