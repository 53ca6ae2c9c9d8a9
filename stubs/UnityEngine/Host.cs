// Stand-in for the Unity engine: the host API, core part (the Unity player's side): scenes are
// registered as builders, the first is loaded by Start, and the host steps the frames. The GUI,
// input and IO part is Host.Io.cs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityHost
{
	public static partial class Host
	{
		/// <summary>
		/// Real seconds per frame.
		/// </summary>
		public static float FrameStep = 1f / 30f;
		public static RuntimePlatform Platform = RuntimePlatform.WindowsWebPlayer;
		/// <summary>
		/// Application.absoluteURL: the page the player runs in.
		/// </summary>
		public static string AbsoluteURL = string.Empty;
		public static string DataPath = Directory.GetCurrentDirectory();
		/// <summary>
		/// The page: gets each Application.ExternalEval script.
		/// </summary>
		public static Action<string> PageHandler;
		/// <summary>
		/// Every exception a message or coroutine threw since the last Reset.
		/// </summary>
		public static List<Exception> Exceptions = new List<Exception>();

		/// <summary>
		/// Adds a scene; the build order is the order of registration.
		/// </summary>
		public static void RegisterScene(string name, Action build)
		{
			Application.RegisterScene(name, build);
		}

		/// <summary>
		/// Loads the scene of build index 0 now.
		/// </summary>
		public static void Start()
		{
			if (Application.sceneCount == 0)
				throw new InvalidOperationException("No scene is registered.");
			Application.LoadNow(0, false);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Frame();
		}

		/// <summary>
		/// Runs frames until Time.time has advanced by gameSeconds. While time stands still
		/// (timeScale 0) it gives up after as many frames as gameSeconds of real time.
		/// </summary>
		public static void RunFor(float gameSeconds)
		{
			double target = UnityEngine.Time.timeValue + gameSeconds;
			int still = 0;
			int cap = (int)Math.Ceiling(gameSeconds / FrameStep);
			while (UnityEngine.Time.timeValue < target - 1e-6)
			{
				double before = UnityEngine.Time.timeValue;
				Frame();
				if (UnityEngine.Time.timeValue <= before && ++still >= cap)
					break;
			}
		}

		static void Frame()
		{
			WWW.WaitForPending();
			UnityEngine.Time.BeginFrame();
			Input.BeginFrame();
			Collider.UpdateTriggers();
			MonoBehaviour.RunStarts();
			MonoBehaviour.RunUpdate();
			MonoBehaviour.RunInvokes();
			Coroutine.RunPhase();
			MonoBehaviour.RunLateUpdate();
			GUI.RunFrame(MonoBehaviour.GuiBehaviours(), MonoBehaviour.CallOnGUI);
			Coroutine.RunEndOfFrame();
			UnityEngine.Object.ProcessDestroyQueue();
			Application.ProcessLoads();
		}

		/// <summary>
		/// Makes go a prefab template: inactive, found by nothing, its components get no
		/// messages; Instantiate of it gives an active copy. Templates outlive scene loads, as
		/// assets do.
		/// </summary>
		public static GameObject Prefab(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			go.CollectTree(tree);
			go.isTemplate = true;
			go.activeSelf = false;
			foreach (GameObject g in tree)
			{
				Transform parent = g.transform.parentTransform;
				g.activeInHierarchy = g.activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
				foreach (Component c in g.components)
					if (c is MonoBehaviour)
						((MonoBehaviour)c).Silence();
			}
			return go;
		}

		/// <summary>
		/// Back to before Start: every object goes without messages (kept ones too), and the
		/// scenes, coroutines, Invokes, pending loads and Exceptions are forgotten; time is 0 and
		/// timeScale 1.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.all)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			GameObject.all.Clear();
			MonoBehaviour.ResetAll();
			Collider.ResetAll();
			Coroutine.ResetAll();
			UnityEngine.Object.ForgetDestroyQueue();
			Application.ResetAll();
			UnityEngine.Time.ResetAll();
			Exceptions.Clear();
			ResetIo();
		}

		/// <summary>
		/// Sends OnApplicationQuit to every behaviour on an active object.
		/// </summary>
		public static void Quit()
		{
			MonoBehaviour.SendApplicationQuit();
		}

		/// <summary>
		/// The root objects of the loaded scenes, active or not, in creation order (prefab
		/// templates left out).
		/// </summary>
		public static List<GameObject> RootObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in GameObject.all)
				if (!go.destroyed && !go.isTemplate && go.transform.parentTransform == null)
					roots.Add(go);
			return roots;
		}

		/// <summary>
		/// An exception from a message or coroutine: logged with its stack trace and kept; the
		/// frame goes on.
		/// </summary>
		internal static void Fail(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e.ToString());
		}

		static partial void ResetIo();
	}
}
