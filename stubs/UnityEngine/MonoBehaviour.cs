// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts. The engine calls
// their messages (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy,
// OnTriggerEnter, OnApplicationQuit) by name, at any access level, searching base classes too;
// scripts start coroutines and Invoke methods by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityHost;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// The messages a script class has, looked up once a class.
		/// </summary>
		internal sealed class MessageSet
		{
			internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy,
				OnTriggerEnter, OnApplicationQuit;
		}

		sealed class PendingInvoke
		{
			internal MonoBehaviour target;
			internal string methodName;
			internal double due;
		}

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Every live behaviour, in creation order.
		/// </summary>
		internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
		/// <summary>
		/// Awoken, Start not yet called.
		/// </summary>
		static readonly List<MonoBehaviour> startPending = new List<MonoBehaviour>();
		/// <summary>
		/// Behaviours added while a scene builder runs; woken when it returns.
		/// </summary>
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly Dictionary<Type, MessageSet> messageSets = new Dictionary<Type, MessageSet>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		/// <summary>
		/// Above zero while a scene builder runs.
		/// </summary>
		internal static int building;

		internal bool awoken;
		internal bool started;
		bool enableSent;
		bool destroySent;
		bool awaitingAwake;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		MessageSet m_Messages;

		internal MessageSet messages
		{
			get
			{
				if (m_Messages == null)
					m_Messages = MessagesOf(GetType());
				return m_Messages;
			}
		}

		/// <summary>
		/// Starts the coroutine; its first step runs now.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		/// <summary>
		/// Starts this behaviour's IEnumerator method of that name (no parameters).
		/// </summary>
		public Coroutine StartCoroutine(string methodName)
		{
			return StartNamed(methodName, false, null);
		}

		/// <summary>
		/// Starts this behaviour's IEnumerator method of that name with one parameter.
		/// </summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartNamed(methodName, true, value);
		}

		/// <summary>
		/// Stops the coroutines that were started by that name.
		/// </summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.methodName == methodName)
					c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
				c.Stop();
		}

		/// <summary>
		/// Calls the method of that name after time seconds of game time.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			PendingInvoke invoke = new PendingInvoke();
			invoke.target = this;
			invoke.methodName = methodName;
			invoke.due = Time.timeValue + time;
			invokes.Add(invoke);
		}

		Coroutine StartNamed(string methodName, bool withValue, object value)
		{
			MethodInfo m = FindMethod(GetType(), methodName, withValue ? 1 : 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!CanRunCoroutines())
				return null;
			object routine = Call(m, withValue ? new object[] { value } : null);
			return routine == null ? null : Begin((IEnumerator)routine, methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null.");
				return null;
			}
			if (!CanRunCoroutines())
				return null;
			return Coroutine.Begin(this, routine, methodName);
		}

		bool CanRunCoroutines()
		{
			if (!destroyed && m_GameObject != null && m_GameObject.activeInHierarchy)
				return true;
			Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
			return false;
		}

		// ---- lifecycle ----

		/// <summary>
		/// Brings the behaviour's state in line with its object and enabled flag: Awake the first
		/// time its object is active (later while a scene builder runs), then OnEnable or
		/// OnDisable; coroutines end when the object is inactive.
		/// </summary>
		internal void Refresh()
		{
			if (destroyed || m_GameObject == null)
				return;
			bool active = m_GameObject.activeInHierarchy;
			if (active && !awoken)
			{
				if (building > 0)
				{
					if (!awaitingAwake)
					{
						awaitingAwake = true;
						deferred.Add(this);
					}
					return;
				}
				awoken = true;
				startPending.Add(this);
				Call(messages.Awake, null);
				if (destroyed)
					return;
				active = m_GameObject.activeInHierarchy;
			}
			bool want = active && awoken && m_Enabled;
			if (want && !enableSent)
			{
				enableSent = true;
				Call(messages.OnEnable, null);
			}
			else if (!want && enableSent)
			{
				enableSent = false;
				Call(messages.OnDisable, null);
			}
			if (!active)
				StopAllCoroutines();
		}

		internal void SendDisable()
		{
			if (!enableSent)
				return;
			enableSent = false;
			Call(messages.OnDisable, null);
		}

		internal void SendDestroy()
		{
			if (!awoken || destroySent)
				return;
			destroySent = true;
			Call(messages.OnDestroy, null);
		}

		/// <summary>
		/// For a new prefab template: no message is sent; it just stops counting as enabled.
		/// </summary>
		internal void Silence()
		{
			enableSent = false;
			StopAllCoroutines();
		}

		/// <summary>
		/// Calls the method; an exception is logged and kept in Host.Exceptions, and the frame
		/// goes on. Returns what the method returned.
		/// </summary>
		internal object Call(MethodInfo method, object[] args)
		{
			if (method == null)
				return null;
			try
			{
				return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Host.Fail(e);
				return null;
			}
		}

		/// <summary>
		/// Calls a message that may be a coroutine (Start, OnTriggerEnter).
		/// </summary>
		void CallMaybeCoroutine(MethodInfo method, object[] args)
		{
			IEnumerator routine = Call(method, args) as IEnumerator;
			if (routine != null)
				Begin(routine, null);
		}

		internal static MessageSet MessagesOf(Type type)
		{
			MessageSet set;
			if (messageSets.TryGetValue(type, out set))
				return set;
			set = new MessageSet();
			set.Awake = FindMessage(type, "Awake");
			set.OnEnable = FindMessage(type, "OnEnable");
			set.Start = FindMessage(type, "Start");
			set.Update = FindMessage(type, "Update");
			set.LateUpdate = FindMessage(type, "LateUpdate");
			set.OnGUI = FindMessage(type, "OnGUI");
			set.OnDisable = FindMessage(type, "OnDisable");
			set.OnDestroy = FindMessage(type, "OnDestroy");
			set.OnApplicationQuit = FindMessage(type, "OnApplicationQuit");
			MethodInfo trigger = FindMethod(type, "OnTriggerEnter", 1);
			if (trigger != null && trigger.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(Collider)))
				set.OnTriggerEnter = trigger;
			messageSets[type] = set;
			return set;
		}

		/// <summary>
		/// A parameterless message declared by the script class or one of its bases below
		/// MonoBehaviour.
		/// </summary>
		static MethodInfo FindMessage(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
						return m;
			return null;
		}

		/// <summary>
		/// The instance method of that name and parameter count, at any access level, in the
		/// class or its bases (the most derived first); null when there is none. Cached.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			if (name == null)
				return null;
			Dictionary<string, MethodInfo> cache;
			if (!methods.TryGetValue(type, out cache))
			{
				cache = new Dictionary<string, MethodInfo>();
				methods[type] = cache;
			}
			string key = parameterCount + ":" + name;
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			cache[key] = found;
			return found;
		}

		// ---- the frame's phases, in Host.Step order ----

		/// <summary>
		/// Wakes the behaviours added while a scene builder ran, in order of addition.
		/// </summary>
		internal static void WakeDeferred()
		{
			MonoBehaviour[] batch = deferred.ToArray();
			deferred.Clear();
			foreach (MonoBehaviour b in batch)
			{
				b.awaitingAwake = false;
				b.Refresh();
			}
		}

		/// <summary>
		/// Start of each awoken behaviour that is enabled on an active object and has not started.
		/// Behaviours awoken meanwhile start next frame.
		/// </summary>
		internal static void RunStarts()
		{
			if (startPending.Count == 0)
				return;
			MonoBehaviour[] batch = startPending.ToArray();
			startPending.Clear();
			List<MonoBehaviour> waiting = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in batch)
			{
				if (b.destroyed)
					continue;
				if (!b.m_Enabled || !b.m_GameObject.activeInHierarchy)
				{
					waiting.Add(b);
					continue;
				}
				b.started = true;
				b.CallMaybeCoroutine(b.messages.Start, null);
			}
			startPending.InsertRange(0, waiting);
		}

		internal static void RunUpdate()
		{
			foreach (MonoBehaviour b in all.ToArray())
				if (b.messages.Update != null && b.Running)
					b.Call(b.messages.Update, null);
		}

		internal static void RunLateUpdate()
		{
			foreach (MonoBehaviour b in all.ToArray())
				if (b.messages.LateUpdate != null && b.Running)
					b.Call(b.messages.LateUpdate, null);
		}

		/// <summary>
		/// The behaviours whose OnGUI runs this frame, in creation order.
		/// </summary>
		internal static List<MonoBehaviour> GuiBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in all)
				if (b.messages.OnGUI != null && b.Running)
					list.Add(b);
			return list;
		}

		internal static void CallOnGUI(MonoBehaviour b)
		{
			if (b.Running)
				b.Call(b.messages.OnGUI, null);
		}

		/// <summary>
		/// Started, enabled, on an active object, not destroyed.
		/// </summary>
		bool Running
		{
			get { return started && m_Enabled && !destroyed && m_GameObject.activeInHierarchy; }
		}

		internal static void RunInvokes()
		{
			if (invokes.Count == 0)
				return;
			foreach (PendingInvoke invoke in invokes.ToArray())
			{
				if (invoke.due > Time.timeValue)
					continue;
				invokes.Remove(invoke);
				MonoBehaviour b = invoke.target;
				if (b.destroyed || !b.m_GameObject.activeInHierarchy)
					continue;
				MethodInfo m = FindMethod(b.GetType(), invoke.methodName, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + invoke.methodName + " couldn't be called.");
				else
					b.Call(m, null);
			}
		}

		/// <summary>
		/// OnTriggerEnter(other) to every behaviour of the object, enabled or not, as Unity.
		/// </summary>
		internal static void SendTriggerEnter(GameObject target, Collider other)
		{
			if (target.destroyed || !target.activeInHierarchy)
				return;
			foreach (Component c in target.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken && !b.destroyed && b.messages.OnTriggerEnter != null)
					b.CallMaybeCoroutine(b.messages.OnTriggerEnter, new object[] { other });
			}
		}

		internal static void SendApplicationQuit()
		{
			foreach (MonoBehaviour b in all.ToArray())
				if (b.awoken && !b.destroyed && b.m_GameObject.activeInHierarchy)
					b.Call(b.messages.OnApplicationQuit, null);
		}

		internal static void ResetAll()
		{
			foreach (MonoBehaviour b in all)
				b.destroyed = true;
			all.Clear();
			startPending.Clear();
			deferred.Clear();
			invokes.Clear();
			building = 0;
		}
	}
}
