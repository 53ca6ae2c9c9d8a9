// Stand-in for the Unity engine: Material and Shader as plain data holders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		/// <summary>
		/// Shaders are not compiled here, so every name is found; one Shader object a name.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!found.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				found[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		internal Shader shader;
		/// <summary>
		/// The renderer this material is an instance for (Renderer.material), else null.
		/// </summary>
		internal Renderer owner;

		/// <summary>
		/// A material from shader source code; the source is kept, not compiled.
		/// </summary>
		public Material(string contents)
		{
			shader = new Shader();
			shader.name = contents;
			name = string.Empty;
			color = Color.white;
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
			color = Color.white;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			renderQueue = source.renderQueue;
			vectors = new Dictionary<string, Vector4>(source.vectors);
		}

		public Color color { get; set; }
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			vectors.TryGetValue(propertyName, out v);
			return v;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			vectors[propertyName] = vector;
		}

		public bool SetPass(int pass)
		{
			return true;
		}
	}
}
