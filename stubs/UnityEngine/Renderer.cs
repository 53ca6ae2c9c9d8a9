// Stand-in for the Unity engine: Renderer and MeshRenderer as plain data holders (materials,
// enabled, bounds from the mesh filter and transform).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] materials = new Material[0];
		bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

		/// <summary>
		/// Reading gives this renderer its own copy of a shared material on first use, as Unity; a
		/// material assigned here that no other renderer owns becomes this renderer's own.
		/// </summary>
		public Material material
		{
			get
			{
				if (materials.Length == 0 || materials[0] == null)
					return null;
				if (materials[0].owner != this)
				{
					Material instance = new Material(materials[0]);
					instance.name = materials[0].name + " (Instance)";
					instance.owner = this;
					SetFirst(instance);
				}
				return materials[0];
			}
			set
			{
				if (value != null && value.owner == null)
					value.owner = this;
				SetFirst(value);
			}
		}

		public Material sharedMaterial
		{
			set { SetFirst(value); }
		}

		/// <summary>
		/// Reads and writes copies of the array, as Unity.
		/// </summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])materials.Clone(); }
			set { materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>
		/// The world box of the mesh filter's mesh (scaled, rotated and moved by the transform); a
		/// point at the position when there is no mesh.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
					return new Bounds(t.position, Vector3.zero);
				Bounds local = filter.sharedMesh.bounds;
				Vector3 s = t.localScale;
				Vector3 min = Vector3.zero, max = Vector3.zero;
				for (int i = 0; i < 8; i++)
				{
					Vector3 c = new Vector3((i & 1) == 0 ? local.min.x : local.max.x,
						(i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
					Vector3 w = t.position + t.rotation * new Vector3(c.x * s.x, c.y * s.y, c.z * s.z);
					min = i == 0 ? w : new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
					max = i == 0 ? w : new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		void SetFirst(Material value)
		{
			Material[] copy = materials.Length == 0 ? new Material[1] : (Material[])materials.Clone();
			copy[0] = value;
			materials = copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
