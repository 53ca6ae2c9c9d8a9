// Stand-in for the Unity engine: Object, the base of everything the engine owns. A destroyed
// object compares equal to null; Destroy takes effect at the end of the frame; Instantiate
// deep-copies a GameObject tree and remaps the references that point inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

		string m_Name = string.Empty;
		/// <summary>
		/// Creation order; also orders the trigger pairs.
		/// </summary>
		internal int id;
		internal bool destroyed;

		public Object()
		{
			id = ++nextId;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>
		/// As Unity: a reference to a destroyed object equals null; two live objects are equal
		/// only when they are the same object.
		/// </summary>
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null;
			bool yNull = (object)y == null;
			if (xNull && yNull)
				return true;
			if (yNull)
				return x.destroyed;
			if (xNull)
				return y.destroyed;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return exists != null;
		}

		/// <summary>
		/// Takes effect at the end of the frame: a GameObject goes with its children and
		/// components (OnDisable, then OnDestroy), a component leaves its object.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj == null)
				return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			destroyQueue.Add(obj);
		}

		/// <summary>
		/// The object's GameObject (and everything under it) survives non-additive scene loads.
		/// Other objects are assets here, which loads never destroy.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		/// <summary>
		/// The first component of the type (or GameObject) on an active object, in creation order.
		/// </summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in GameObject.all)
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					return go;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed)
						return c;
			}
			return null;
		}

		// ---- end of frame destruction ----

		/// <summary>
		/// Destroys what Destroy queued, including what OnDisable/OnDestroy queue meanwhile.
		/// </summary>
		internal static void ProcessDestroyQueue()
		{
			if (destroyQueue.Count == 0)
				return;
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				Object obj = destroyQueue[i];
				if (obj.destroyed)
					continue;
				if (obj is GameObject)
					DestroyTrees(new List<GameObject> { (GameObject)obj });
				else if (obj is Component)
					DestroyComponent((Component)obj);
				else
					obj.destroyed = true;
			}
			destroyQueue.Clear();
			Compact();
		}

		/// <summary>
		/// Destroys the trees at once: OnDisable of all, then OnDestroy of all, then they are gone.
		/// </summary>
		internal static void DestroyTrees(List<GameObject> roots)
		{
			List<GameObject> objects = new List<GameObject>();
			foreach (GameObject root in roots)
				if (!root.destroyed)
					root.CollectTree(objects);
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				foreach (Component c in go.components)
					if (c is MonoBehaviour)
						behaviours.Add((MonoBehaviour)c);
			foreach (MonoBehaviour b in behaviours)
			{
				b.StopAllCoroutines();
				b.SendDisable();
			}
			foreach (MonoBehaviour b in behaviours)
				b.SendDestroy();
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			foreach (GameObject root in roots)
			{
				Transform parent = root.transform.parentTransform;
				if (parent != null)
					parent.children.Remove(root.transform);
				root.transform.parentTransform = null;
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				b.StopAllCoroutines();
				b.SendDisable();
				b.SendDestroy();
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		/// <summary>
		/// Drops destroyed objects from the engine's lists.
		/// </summary>
		internal static void Compact()
		{
			GameObject.all.RemoveAll(g => g.destroyed);
			MonoBehaviour.all.RemoveAll(b => b.destroyed);
			Collider.all.RemoveAll(c => c.destroyed);
		}

		internal static void ForgetDestroyQueue()
		{
			destroyQueue.Clear();
		}

		// ---- Instantiate ----

		static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component)
				source = ((Component)original).gameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy.destroyed = false;
				Dictionary<Object, Object> none = new Dictionary<Object, Object>();
				for (Type t = original.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, CopyEngineValue(f.GetValue(original), none));
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, null, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
				CopyFields(pair.Key, pair.Value, map);

			Transform from = source.transform;
			Transform to = root.transform;
			to.localPosition = placed ? position : from.position;
			to.localRotation = placed ? rotation : from.rotation;
			to.localScaleValue = from.localScaleValue;
			root.name = source.name + "(Clone)";
			root.activeSelf = source.isTemplate || source.activeSelf;
			GameObject.Activate(root, null);

			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.name, source.transform);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelf = source.activeSelf;
			copy.activeInHierarchy = false;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null)
			{
				copy.transform.parentTransform = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in source.transform.children.ToArray())
				CloneTree(child.gameObject, copy.transform, map, pairs);
			return copy;
		}

		/// <summary>
		/// Engine components copy every field; game components copy their serialized fields, as
		/// a scene or prefab file would hold them.
		/// </summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Behaviour b = from as Behaviour;
			if (b != null)
				((Behaviour)to).m_Enabled = b.m_Enabled;
			bool engine = from.GetType().Assembly == typeof(Object).Assembly;
			foreach (FieldInfo f in FieldsToCopy(from.GetType(), engine))
			{
				object value = f.GetValue(from);
				f.SetValue(to, engine ? CopyEngineValue(value, map) : CopySerialized(value, f.FieldType, map, 0));
			}
		}

		static FieldInfo[] FieldsToCopy(Type type, bool engine)
		{
			FieldInfo[] fields;
			lock (copiedFields)
			{
				if (copiedFields.TryGetValue(type, out fields))
					return fields;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (engine || IsSerialized(f))
							list.Add(f);
				fields = list.ToArray();
				copiedFields[type] = fields;
				return fields;
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
				return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				return t.GetArrayRank() == 1 && !e.IsArray && !IsList(e) && IsSerializableType(e);
			}
			if (IsList(t))
			{
				Type e = t.GetGenericArguments()[0];
				return !e.IsArray && !IsList(e) && IsSerializableType(e);
			}
			if (t.IsValueType)
				return !t.IsGenericType;
			return IsEngineData(t) || IsPlainSerializable(t);
		}

		/// <summary>
		/// The engine's own data classes (GUIStyle and the like), which Unity serializes whole.
		/// </summary>
		static bool IsEngineData(Type t)
		{
			return t.IsClass && t.Assembly == typeof(Object).Assembly && !typeof(Object).IsAssignableFrom(t);
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object Remap(Object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			if ((object)value != null && map.TryGetValue(value, out mapped))
				return mapped;
			return value;
		}

		/// <summary>
		/// A serialized value as it comes back from a scene file: object references remapped into
		/// the copy, arrays, lists and [Serializable] classes copied member by member.
		/// </summary>
		static object CopySerialized(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			if (value is Object)
				return Remap((Object)value, map);
			if (value is string || type.IsValueType || type.IsEnum)
				return value;
			if (type.IsArray)
			{
				Array source = (Array)value;
				Type e = type.GetElementType();
				Array copy = Array.CreateInstance(e, source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopySerialized(source.GetValue(i), e, map, depth), i);
				return copy;
			}
			if (IsList(type))
			{
				Type e = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					copy.Add(CopySerialized(item, e, map, depth));
				return copy;
			}
			// Unity stops nesting plain classes after a few levels.
			if (depth >= 7)
				return null;
			Type actual = value.GetType();
			if (IsEngineData(actual))
				return CopyEngineData(value, map, depth);
			object result;
			try
			{
				result = Activator.CreateInstance(actual, true);
			}
			catch (MissingMethodException)
			{
				result = RuntimeHelpers.GetUninitializedObject(actual);
			}
			for (Type t = actual; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f))
						f.SetValue(result, CopySerialized(f.GetValue(value), f.FieldType, map, depth + 1));
			return result;
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// A copy of an engine data object with all its fields; the engine data objects inside
		/// it are copied too.
		/// </summary>
		static object CopyEngineData(object value, Dictionary<Object, Object> map, int depth)
		{
			object copy = memberwiseClone.Invoke(value, null);
			for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(value);
					if (v != null && !(v is Object) && IsEngineData(v.GetType()) && depth < 7)
						f.SetValue(copy, CopyEngineData(v, map, depth + 1));
					else
						f.SetValue(copy, CopyEngineValue(v, map));
				}
			}
			return copy;
		}

		/// <summary>
		/// An engine field: object references remapped, arrays copied, everything else as is.
		/// </summary>
		static object CopyEngineValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object)
				return Remap((Object)value, map);
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = (Array)array.Clone();
				if (typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(Remap((Object)copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}
}
