// Stand-in for the Unity engine: Texture, Texture2D and RenderTexture as plain data holders (size,
// format, pixels kept in memory), and the PNG/JPEG header reader that gives downloaded images
// their size.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public TextureWrapMode wrapMode { get; set; }
		public float mipMapBias { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
			name = string.Empty;
		}

		public TextureFormat format { get; private set; }

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
				return;
			Pixels()[y * m_Width + x] = color;
		}

		/// <summary>
		/// The array must hold width * height colors, row by row from the bottom.
		/// </summary>
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Width * m_Height)
			{
				Debug.LogError("SetPixels: the array size does not match the texture size");
				return;
			}
			pixels = (Color[])colors.Clone();
		}

		public Color[] GetPixels()
		{
			return (Color[])Pixels().Clone();
		}

		/// <summary>
		/// Reads from RenderTexture.active; rendering is not simulated, so the pixels read are clear.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			if (RenderTexture.active == null)
				Debug.LogError("ReadPixels was called with no active RenderTexture");
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.clear);
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		/// <summary>
		/// Gives the texture the size of an encoded PNG or JPEG image; data that is neither gives
		/// Unity's 8x8 placeholder. Returns whether the data was an image.
		/// </summary>
		internal bool LoadImage(byte[] data)
		{
			int w, h;
			bool ok = ImageHeader.TryReadSize(data, out w, out h);
			m_Width = ok ? w : 8;
			m_Height = ok ? h : 8;
			pixels = null;
			return ok;
		}

		Color[] Pixels()
		{
			if (pixels == null || pixels.Length != m_Width * m_Height)
				pixels = new Color[m_Width * m_Height];
			return pixels;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			name = string.Empty;
		}

		public static RenderTexture active { get; set; }
	}

	/// <summary>
	/// Reads the pixel size from a PNG IHDR chunk or a JPEG start-of-frame segment.
	/// </summary>
	internal static class ImageHeader
	{
		internal static bool TryReadSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null)
				return false;
			// PNG: 8-byte signature, then the IHDR chunk (length, "IHDR", width, height).
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'
				&& d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
			{
				width = BigEndian(d, 16, 4);
				height = BigEndian(d, 20, 4);
				return width > 0 && height > 0;
			}
			// JPEG: walk the segments from SOI to the first SOFn (not DHT C4, JPG C8, DAC CC).
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			int i = 2;
			while (i + 3 < d.Length)
			{
				if (d[i] != 0xFF)
					return false;
				int marker = d[i + 1];
				if (marker == 0xFF)
				{
					i++;
					continue;
				}
				if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
				{
					i += 2;
					continue;
				}
				if (marker == 0xD9 || marker == 0xDA)
					return false;
				int length = BigEndian(d, i + 2, 2);
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					if (i + 8 >= d.Length)
						return false;
					height = BigEndian(d, i + 5, 2);
					width = BigEndian(d, i + 7, 2);
					return width > 0 && height > 0;
				}
				i += 2 + length;
			}
			return false;
		}

		static int BigEndian(byte[] d, int at, int count)
		{
			int v = 0;
			for (int k = 0; k < count; k++)
				v = (v << 8) | d[at + k];
			return v;
		}
	}
}
