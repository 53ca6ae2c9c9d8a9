// Stand-in for the Unity engine: Component, the base of everything attached to a GameObject, with
// the shortcuts to the object's other components.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject.transform; } }

		internal override string GetName()
		{
			return m_GameObject == null ? base.GetName() : m_GameObject.name;
		}

		internal override void SetName(string value)
		{
			if (m_GameObject == null)
				base.SetName(value);
			else
				m_GameObject.name = value;
		}

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		/// <summary>
		/// This object's and its children's, depth first; active objects only.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			m_GameObject.CollectInChildren(found);
			return found.ToArray();
		}

		public Collider collider { get { return GetComponent<Collider>(); } }

		public Camera camera { get { return GetComponent<Camera>(); } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}
}
