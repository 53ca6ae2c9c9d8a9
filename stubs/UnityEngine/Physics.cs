// Stand-in for the Unity engine: Collider, Rigidbody, Collision and ContactPoint. The only physics
// is trigger overlap: colliders are axis-aligned boxes placed by their transform, and each frame a
// newly begun overlap of a trigger with another collider, one side having a Rigidbody, sends
// OnTriggerEnter to both objects. Bodies do not move by themselves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		/// <summary>
		/// Every live collider, in creation order.
		/// </summary>
		internal static readonly List<Collider> all = new List<Collider>();
		/// <summary>
		/// The pairs (lower id first) that overlapped last frame.
		/// </summary>
		static HashSet<long> overlapping = new HashSet<long>();

		public Collider()
		{
			enabled = true;
			size = Vector3.one;
		}

		public bool enabled { get; set; }

		public bool isTrigger { get; set; }

		/// <summary>
		/// The box centre in the object's local space (scaled, not rotated).
		/// </summary>
		public Vector3 center { get; set; }

		/// <summary>
		/// The box size before the object's scale.
		/// </summary>
		public Vector3 size { get; set; }

		/// <summary>
		/// The world box: the centre offset and the size scaled by the object's scale, placed at
		/// its position; rotation is not applied.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 s = t.lossyScale;
				Vector3 c = center;
				Vector3 d = size;
				return new Bounds(t.position + new Vector3(c.x * s.x, c.y * s.y, c.z * s.z),
					new Vector3(Mathf.Abs(d.x * s.x), Mathf.Abs(d.y * s.y), Mathf.Abs(d.z * s.z)));
			}
		}

		/// <summary>
		/// The Rigidbody on this object or the nearest parent that has one.
		/// </summary>
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentTransform)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		/// <summary>
		/// Sends OnTriggerEnter for the overlaps that began since last frame, to the objects of both
		/// colliders (and of their Rigidbodies, when elsewhere).
		/// </summary>
		internal static void UpdateTriggers()
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in all)
				if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy)
					live.Add(c);
			HashSet<long> now = new HashSet<long>();
			List<Collider[]> begun = new List<Collider[]>();
			if (live.Count > 1)
			{
				Bounds[] boxes = new Bounds[live.Count];
				Rigidbody[] bodies = new Rigidbody[live.Count];
				for (int i = 0; i < live.Count; i++)
				{
					boxes[i] = live[i].bounds;
					bodies[i] = live[i].attachedRigidbody;
				}
				for (int i = 0; i < live.Count; i++)
				{
					for (int j = i + 1; j < live.Count; j++)
					{
						Collider a = live[i], b = live[j];
						if (!a.isTrigger && !b.isTrigger)
							continue;
						if (bodies[i] == null && bodies[j] == null || bodies[i] != null && ReferenceEquals(bodies[i], bodies[j]))
							continue;
						if (!Overlap(boxes[i], boxes[j]))
							continue;
						long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
						now.Add(key);
						if (!overlapping.Contains(key))
							begun.Add(new Collider[] { a, b });
					}
				}
			}
			overlapping = now;
			foreach (Collider[] pair in begun)
			{
				Send(pair[0], pair[1]);
				Send(pair[1], pair[0]);
			}
		}

		static void Send(Collider to, Collider other)
		{
			if (to.destroyed || other.destroyed)
				return;
			MonoBehaviour.SendTriggerEnter(to.gameObject, other);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && !ReferenceEquals(body.gameObject, to.gameObject))
				MonoBehaviour.SendTriggerEnter(body.gameObject, other);
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
		}

		internal static void ResetAll()
		{
			all.Clear();
			overlapping = new HashSet<long>();
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }

		/// <summary>
		/// No dynamics are simulated, so a force moves nothing.
		/// </summary>
		public void AddForce(Vector3 force)
		{
		}
	}

	public class Collision
	{
		Collider m_Collider;
		ContactPoint[] m_Contacts;

		internal Collision(Collider collider, ContactPoint[] contacts)
		{
			m_Collider = collider;
			m_Contacts = contacts;
		}

		public Collider collider { get { return m_Collider; } }

		public ContactPoint[] contacts { get { return m_Contacts; } }
	}

	public struct ContactPoint
	{
		Vector3 m_Normal;

		internal ContactPoint(Vector3 normal)
		{
			m_Normal = normal;
		}

		public Vector3 normal { get { return m_Normal; } }
	}
}
