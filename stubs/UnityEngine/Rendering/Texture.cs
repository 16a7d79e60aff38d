// Stand-in for Unity's UnityEngine.Texture, Texture2D, TextureFormat and RenderTexture: sizes kept, blank pixels, a real PNG of them.
using System;

namespace UnityEngine
{
	/// <summary>Base class of textures: a size in pixels.</summary>
	public class Texture : Object
	{
		readonly int w, h;

		internal Texture(int width, int height)
		{
			w = width;
			h = height;
		}

		public int width
		{
			get { return w; }
		}

		public int height
		{
			get { return h; }
		}
	}

	/// <summary>
	/// A texture with pixels in memory, 3 bytes a pixel, rows bottom-up. Nothing is ever drawn, so what ReadPixels
	/// copies from the screen (or the active RenderTexture) is black.
	/// </summary>
	public sealed class Texture2D : Texture
	{
		internal readonly TextureFormat format;
		internal readonly bool mipmap;
		internal readonly byte[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base(width, height)
		{
			this.format = format;
			this.mipmap = mipmap;
			pixels = new byte[width * height * 3];
		}

		/// <summary>Copies the source's size of blank (black) pixels to (destX, destY), clipped to the texture.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int right = Math.Min(width, destX + (int)source.size.x), top = Math.Min(height, destY + (int)source.size.y);
			for (int y = Math.Max(0, destY); y < top; y++)
				for (int x = Math.Max(0, destX); x < right; x++)
					Array.Clear(pixels, (y * width + x) * 3, 3);
		}

		/// <summary>The pixels as a PNG file's bytes.</summary>
		public byte[] EncodeToPNG()
		{
			return Png.Encode(width, height, pixels);
		}
	}

	/// <summary>Pixel formats.</summary>
	public enum TextureFormat
	{
		RGB24 = 3
	}

	/// <summary>A texture cameras would draw into; nothing is drawn.</summary>
	public class RenderTexture : Texture
	{
		/// <summary>Bits of the depth buffer.</summary>
		internal readonly int depth;

		public RenderTexture(int width, int height, int depth) : base(width, height)
		{
			this.depth = depth;
		}

		/// <summary>The texture ReadPixels would read from (null: the screen).</summary>
		public static RenderTexture active { get; set; }

		internal static void ResetState()
		{
			active = null;
		}
	}
}
