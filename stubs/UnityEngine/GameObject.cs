// Stand-in for the Unity engine: GameObject, a named holder of components with a Transform, a
// tag, a layer and an active flag. Objects are kept in creation order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		/// <summary>
		/// Every live GameObject, prefab templates included, in creation order.
		/// </summary>
		internal static readonly List<GameObject> all = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		readonly Transform m_Transform;
		string m_Tag = "Untagged";
		internal bool activeSelf = true;
		/// <summary>
		/// Cached: active, and every parent active. Kept up to date by Activate.
		/// </summary>
		internal bool activeInHierarchy = true;
		/// <summary>
		/// A prefab template (Host.Prefab): inactive, found by nothing, copied by Instantiate.
		/// </summary>
		internal bool isTemplate;
		internal bool keepOnLoad;

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			all.Add(this);
		}

		/// <summary>
		/// An Instantiate copy, with the source's local position, rotation and scale.
		/// </summary>
		internal GameObject(string name, Transform source) : this(name)
		{
			m_Transform.localPosition = source.localPosition;
			m_Transform.localRotation = source.localRotation;
			m_Transform.localScaleValue = source.localScaleValue;
		}

		public Transform transform { get { return m_Transform; } }

		public int layer { get; set; }

		/// <summary>
		/// Any string; "Untagged" at first.
		/// </summary>
		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		/// <summary>
		/// The object's own active flag (Unity 3's active); its behaviours get messages only
		/// while it and all its parents are active.
		/// </summary>
		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf == value)
					return;
				Activate(this, () => activeSelf = value);
			}
		}

		/// <summary>
		/// Sets the active flag of the object and of everything under it.
		/// </summary>
		public void SetActiveRecursively(bool state)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			Activate(this, () => {
				foreach (GameObject go in tree)
					go.activeSelf = state;
			});
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Awake and OnEnable run at once on an active object outside scene builders; otherwise
		/// when the object becomes active, or when the builder returns.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && activeInHierarchy)
				b.Refresh();
			return c;
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			components.Add(c);
			if (c is MonoBehaviour)
				MonoBehaviour.all.Add((MonoBehaviour)c);
			else if (c is Collider)
				Collider.all.Add((Collider)c);
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				T found = c as T;
				if (found != null)
					return found;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T)
					found.Add((T)c);
			return found.ToArray();
		}

		/// <summary>
		/// Depth first through this object and its children; active objects only.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy)
				return null;
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in m_Transform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return null;
		}

		internal void CollectInChildren<T>(List<T> found) where T : Component
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in components)
				if (c is T)
					found.Add((T)c);
			foreach (Transform child in m_Transform.children)
				child.gameObject.CollectInChildren(found);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>
		/// The first active object with the tag, in creation order, or null.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in all)
				if (!go.destroyed && go.activeInHierarchy && go.m_Tag == tag)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in all)
				if (!go.destroyed && go.activeInHierarchy && go.m_Tag == tag)
					found.Add(go);
			return found.ToArray();
		}

		/// <summary>
		/// Calls the method of that name on every behaviour of this object (any access level;
		/// a method with one parameter gets null). Inactive objects get nothing.
		/// </summary>
		public void SendMessage(string methodName, SendMessageOptions options)
		{
			bool received = false;
			if (!destroyed && activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || b.destroyed)
						continue;
					MethodInfo m = MonoBehaviour.FindMethod(b.GetType(), methodName, 0);
					object[] args = null;
					if (m == null)
					{
						m = MonoBehaviour.FindMethod(b.GetType(), methodName, 1);
						if (m == null || m.GetParameters()[0].ParameterType.IsValueType)
							continue;
						args = new object[] { null };
					}
					received = true;
					b.Call(m, args);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal void CollectTree(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform child in m_Transform.children)
				child.gameObject.CollectTree(list);
		}

		/// <summary>
		/// Runs change (if any), brings activeInHierarchy of root's tree up to date and sends the
		/// messages: OnDisable (and the end of its coroutines) to behaviours whose object became
		/// inactive, then Awake/OnEnable to those whose object became active.
		/// </summary>
		internal static void Activate(GameObject root, Action change)
		{
			List<GameObject> tree = new List<GameObject>();
			root.CollectTree(tree);
			bool[] before = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++)
				before[i] = tree[i].activeInHierarchy;
			if (change != null)
				change();
			foreach (GameObject go in tree)
			{
				Transform parent = go.m_Transform.parentTransform;
				go.activeInHierarchy = go.activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
			}
			for (int i = 0; i < tree.Count; i++)
				if (before[i] && !tree[i].activeInHierarchy)
					tree[i].RefreshBehaviours();
			for (int i = 0; i < tree.Count; i++)
				if (!before[i] && tree[i].activeInHierarchy)
					tree[i].RefreshBehaviours();
		}

		void RefreshBehaviours()
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
					b.Refresh();
			}
		}
	}
}
