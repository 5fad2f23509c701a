// Stand-in of Unity's Texture, Texture2D and Sprite: textures hold real pixels; PNG/JPEG are decoded and encoded with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public abstract class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	// Pixels are kept bottom row first, as Unity's are.
	public class Texture2D : Texture
	{
		TextureFormat m_Format;
		Color32[] m_Pixels;

		// A blank texture: 1x1, clear.
		internal Texture2D() : this(1, 1, TextureFormat.RGBA32, false)
		{
			m_Pixels[0] = new Color32(0, 0, 0, 0);
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Format = format;
			Allocate(width, height);
		}

		void Allocate(int w, int h)
		{
			m_Width = w;
			m_Height = h;
			m_Pixels = new Color32[w * h];
			// A new Unity texture is opaque grey-white until written.
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				m_Pixels[i] = new Color32(205, 205, 205, 255);
			}
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			try
			{
				using (MemoryStream ms = new MemoryStream(data))
				using (Bitmap bmp = new Bitmap(ms))
				{
					bool png = data.Length > 4 && data[0] == 0x89 && data[1] == (byte)'P';
					m_Format = png ? TextureFormat.ARGB32 : TextureFormat.RGB24;
					FromBitmap(bmp);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		void FromBitmap(Bitmap bmp)
		{
			int w = bmp.Width;
			int h = bmp.Height;
			m_Width = w;
			m_Height = h;
			m_Pixels = new Color32[w * h];
			BitmapData bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				byte[] row = new byte[w * 4];
				for (int y = 0; y < h; y++)
				{
					Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), row, 0, row.Length);
					int dst = (h - 1 - y) * w;
					for (int x = 0; x < w; x++)
					{
						// Memory order of 32bppArgb is B, G, R, A.
						m_Pixels[dst + x] = new Color32(row[x * 4 + 2], row[x * 4 + 1], row[x * 4], row[x * 4 + 3]);
					}
				}
			}
			finally
			{
				bmp.UnlockBits(bd);
			}
		}

		Bitmap ToBitmap()
		{
			Bitmap bmp = new Bitmap(m_Width, m_Height, PixelFormat.Format32bppArgb);
			BitmapData bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, m_Width, m_Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			try
			{
				byte[] row = new byte[m_Width * 4];
				for (int y = 0; y < m_Height; y++)
				{
					int src = (m_Height - 1 - y) * m_Width;
					for (int x = 0; x < m_Width; x++)
					{
						Color32 c = m_Pixels[src + x];
						row[x * 4] = c.b;
						row[x * 4 + 1] = c.g;
						row[x * 4 + 2] = c.r;
						row[x * 4 + 3] = c.a;
					}
					Marshal.Copy(row, 0, new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), row.Length);
				}
			}
			finally
			{
				bmp.UnlockBits(bd);
			}
			return bmp;
		}

		public byte[] EncodeToPNG()
		{
			using (Bitmap bmp = ToBitmap())
			using (MemoryStream ms = new MemoryStream())
			{
				bmp.Save(ms, ImageFormat.Png);
				return ms.ToArray();
			}
		}

		// At Unity's default quality, 75.
		public byte[] EncodeToJPG()
		{
			using (Bitmap bmp = ToBitmap())
			using (Bitmap rgb = new Bitmap(m_Width, m_Height, PixelFormat.Format24bppRgb))
			using (MemoryStream ms = new MemoryStream())
			{
				using (Graphics g = Graphics.FromImage(rgb))
				{
					g.DrawImageUnscaled(bmp, 0, 0);
				}
				ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
				EncoderParameters ps = new EncoderParameters(1);
				ps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 75L);
				rgb.Save(ms, codec, ps);
				return ms.ToArray();
			}
		}

		public Color[] GetPixels()
		{
			return GetPixels(0, 0, m_Width, m_Height);
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
			{
				throw new ArgumentException("Texture rectangle is out of bounds");
			}
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
				}
			}
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			for (int i = 0; i < colors.Length; i++)
			{
				m_Pixels[i] = colors[i];
			}
		}

		// As Unity's, a size under 1 is refused and the texture stays as it was.
		public bool Resize(int width, int height)
		{
			if (width < 1 || height < 1)
			{
				return false;
			}
			Allocate(width, height);
			return true;
		}

		public void Apply()
		{
		}

		// There is no screen to read: the read block is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width;
			int h = (int)source.height;
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					int x = destX + i;
					int y = destY + j;
					if (x < m_Width && y < m_Height)
					{
						m_Pixels[y * m_Width + x] = new Color32(0, 0, 0, 255);
					}
				}
			}
		}

		// The pixels in the texture's format, bottom row first.
		public byte[] GetRawTextureData()
		{
			int bpp = m_Format == TextureFormat.RGB24 ? 3 : 4;
			byte[] data = new byte[m_Pixels.Length * bpp];
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				Color32 c = m_Pixels[i];
				int o = i * bpp;
				if (m_Format == TextureFormat.RGB24)
				{
					data[o] = c.r;
					data[o + 1] = c.g;
					data[o + 2] = c.b;
				}
				else if (m_Format == TextureFormat.ARGB32)
				{
					data[o] = c.a;
					data[o + 1] = c.r;
					data[o + 2] = c.g;
					data[o + 3] = c.b;
				}
				else
				{
					data[o] = c.r;
					data[o + 1] = c.g;
					data[o + 2] = c.b;
					data[o + 3] = c.a;
				}
			}
			return data;
		}
	}

	public class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;

		// A blank sprite, on a blank texture.
		internal Sprite() : this(new Texture2D(), new Rect(0f, 0f, 1f, 1f), Vector2.zero)
		{
		}

		Sprite(Texture2D texture, Rect rect, Vector2 pivot)
		{
			m_Texture = texture;
			m_Rect = rect;
			m_Pivot = pivot;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }

		// In pixels from the rect's bottom left, as Unity reports it.
		public Vector2 pivot { get { return m_Pivot; } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null)
			{
				return null;
			}
			return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height));
		}
	}
}
