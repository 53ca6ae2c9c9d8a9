// Stand-in for the Unity engine: Mesh and MeshFilter as plain data holders (vertex data and bounds).
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Color[] m_colors = new Color[0];
		internal Bounds bounds;
		/// <summary>
		/// The mesh filter this mesh is an instance for (MeshFilter.mesh), else null.
		/// </summary>
		internal MeshFilter owner;

		public Mesh()
		{
			name = string.Empty;
		}

		/// <summary>
		/// Setting the vertices also recalculates the bounds, as Unity.
		/// </summary>
		public Vector3[] vertices
		{
			set
			{
				m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		/// <summary>
		/// Reads and writes copies of the array, as Unity.
		/// </summary>
		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public Vector2[] uv { get; set; }
		public Vector3[] normals { get; set; }
		public int[] triangles { get; set; }

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name + " Instance";
			copy.m_vertices = m_vertices;
			copy.m_colors = m_colors;
			copy.uv = uv;
			copy.normals = normals;
			copy.triangles = triangles;
			copy.bounds = bounds;
			return copy;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;

		/// <summary>
		/// Reading gives this filter its own copy of a shared mesh on first use, as Unity.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (m_mesh != null && m_mesh.owner != this)
				{
					m_mesh = m_mesh.Copy();
					m_mesh.owner = this;
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}

		internal Mesh sharedMesh { get { return m_mesh; } }
	}
}
