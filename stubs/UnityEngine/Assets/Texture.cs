// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and FilterMode: plain state holders;
// a Texture2D keeps its pixels, nothing is uploaded or drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal Texture()
		{
		}

		public int width { get; protected set; }

		public int height { get; protected set; }

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		readonly Color[] pixels;

		/// <summary>A blank texture, as a missing art asset loads.</summary>
		internal Texture2D() : this(0, 0)
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && x < width && y >= 0 && y < height)
			{
				pixels[y * width + x] = color;
			}
		}

		/// <summary>Sets every pixel, row by row from the bottom left.</summary>
		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < pixels.Length && i < colors.Length; i++)
			{
				pixels[i] = colors[i];
			}
		}

		/// <summary>Sends the pixels to the graphics card; there is none.</summary>
		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>The texture that is drawn into; null is the screen.</summary>
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public bool useMipMap { get; set; }

		/// <summary>Makes the texture on the graphics card; there is none, so there is nothing to make.</summary>
		public bool Create()
		{
			return true;
		}
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1
	}
}
