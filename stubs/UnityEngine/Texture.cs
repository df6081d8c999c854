// Stand-in for the Unity engine: Texture, Texture2D (real pixels), RenderTexture (size only) and their formats
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		Default = 7
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

		/// <summary>
		/// Format, mipmap and linear are ignored here, and every pixel is kept as a Color.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) {
				pixels[y * width + x] = color;
			}
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int row = 0; row < blockHeight; row++) {
				for (int column = 0; column < blockWidth; column++) {
					SetPixel(x + column, y + row, colors[row * blockWidth + column]);
				}
			}
		}

		/// <summary>
		/// Does nothing, since pixels set here are already in place, whereas in Unity SetPixel
		/// changes show only after Apply uploads them.
		/// </summary>
		public void Apply() { }

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// New size, blank contents (Unity leaves them undefined).
		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			return true;
		}

		// Reads from the active render target, which holds nothing here: the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.pixels = (Color[])pixels.Clone();
			return copy;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer); }

		public static void ReleaseTemporary(RenderTexture temp) { }
	}
}
