// Stand-in for the Unity engine: textures with real pixel storage (bottom row first) and PNG reading/writing (not Unity's code).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13, BGRA32 = 14 }
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum RenderTextureFormat { Default = 7 }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public sealed class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// The format and mipmap arguments are ignored: every texture keeps float Color pixels and
		/// no mip levels, whereas Unity stores the pixels in the given format and builds mip levels
		/// when asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width; h = height;
			pixels = new Color[width * height];
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public Color GetPixel(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat) { x = Mod(x, w); y = Mod(y, h); }
			else { x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1); }
			return pixels[x + y * w];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * w - 0.5f, fy = v * h - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.LerpUnclamped(bottom, top, ty);
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public Color32[] GetPixels32()
		{
			Color32[] r = new Color32[pixels.Length];
			for (int i = 0; i < r.Length; i++) r[i] = pixels[i];
			return r;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
		}

		/// <summary>
		/// Does nothing here, since pixels are read back from the same array; Unity's Apply uploads
		/// the changed pixels to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps) { }

		static int Mod(int a, int n) { int r = a % n; return r < 0 ? r + n : r; }

		// Reads PNG bytes (8-bit grey, RGB, palette, grey+alpha or RGBA; not interlaced). Other data leaves the texture as it is.
		public bool LoadImage(byte[] data)
		{
			try
			{
				int iw, ih;
				// Only PNG is decoded here; Unity's LoadImage also accepts JPG data, which fails
				// the signature check in Png.Decode and so gives false.
				Color32[] px = Png.Decode(data, out iw, out ih);
				if (px == null) return false;
				w = iw; h = ih;
				pixels = new Color[w * h];
				for (int i = 0; i < px.Length; i++) pixels[i] = px[i];
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public byte[] EncodeToPNG() { return Png.Encode(GetPixels32(), w, h); }
	}

	// PNG codec over System.IO.Compression's zlib streams; rows are stored top first, textures bottom first.
	static class Png
	{
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		public static Color32[] Decode(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data == null || data.Length < 8) return null;
			for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return null;
			int pos = 8, depth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, trns = null;
			MemoryStream idat = new MemoryStream();
			while (pos + 8 <= data.Length)
			{
				int len = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (type == "IHDR")
				{
					w = ReadInt(data, body); h = ReadInt(data, body + 4);
					depth = data[body + 8]; colorType = data[body + 9]; interlace = data[body + 12];
				}
				else if (type == "PLTE") { palette = new byte[len]; Array.Copy(data, body, palette, 0, len); }
				else if (type == "tRNS") { trns = new byte[len]; Array.Copy(data, body, trns, 0, len); }
				else if (type == "IDAT") idat.Write(data, body, len);
				else if (type == "IEND") break;
				pos = body + len + 4;
			}
			if (w <= 0 || h <= 0 || depth != 8 || interlace != 0) return null;
			int channels;
			switch (colorType) { case 0: channels = 1; break; case 2: channels = 3; break; case 3: channels = 1; break; case 4: channels = 2; break; case 6: channels = 4; break; default: return null; }
			int stride = w * channels;
			byte[] raw = new byte[(stride + 1) * h];
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				int read = 0, n;
				while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
				if (read < raw.Length) return null;
			}
			byte[] cur = new byte[stride], prev = new byte[stride];
			Color32[] px = new Color32[w * h];
			for (int y = 0; y < h; y++)
			{
				int f = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int add;
					switch (f)
					{
						case 1: add = a; break;
						case 2: add = b; break;
						case 3: add = (a + b) / 2; break;
						case 4: { int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c); add = pa <= pb && pa <= pc ? a : (pb <= pc ? b : c); break; }
						default: add = 0; break;
					}
					cur[i] = (byte)(cur[i] + add);
				}
				int row = (h - 1 - y) * w;
				for (int x = 0; x < w; x++)
				{
					int o = x * channels;
					Color32 col;
					switch (colorType)
					{
						case 0: col = new Color32(cur[o], cur[o], cur[o], 255); break;
						case 2: col = new Color32(cur[o], cur[o + 1], cur[o + 2], 255); break;
						case 3:
						{
							int k = cur[o];
							col = new Color32(palette[k * 3], palette[k * 3 + 1], palette[k * 3 + 2], trns != null && k < trns.Length ? trns[k] : (byte)255);
							break;
						}
						case 4: col = new Color32(cur[o], cur[o], cur[o], cur[o + 1]); break;
						default: col = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]); break;
					}
					px[row + x] = col;
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return px;
		}

		public static byte[] Encode(Color32[] px, int w, int h)
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] line = new byte[w * 4 + 1];
				for (int y = h - 1; y >= 0; y--)
				{
					for (int x = 0; x < w; x++)
					{
						Color32 c = px[x + y * w];
						line[1 + x * 4] = c.r; line[2 + x * 4] = c.g; line[3 + x * 4] = c.b; line[4 + x * 4] = c.a;
					}
					z.Write(line, 0, line.Length);
				}
			}
			MemoryStream o = new MemoryStream();
			o.Write(Signature, 0, 8);
			byte[] ihdr = new byte[13];
			WriteInt(ihdr, 0, w); WriteInt(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr);
			Chunk(o, "IDAT", raw.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static void Chunk(Stream o, string type, byte[] body)
		{
			byte[] head = new byte[8];
			WriteInt(head, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			o.Write(head, 0, 8);
			o.Write(body, 0, body.Length);
			uint crc = 0xffffffff;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte b in body) crc = Crc(crc, b);
			byte[] tail = new byte[4];
			WriteInt(tail, 0, (int)(crc ^ 0xffffffff));
			o.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			return crc;
		}

		static int ReadInt(byte[] d, int p) { return (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3]; }
		static void WriteInt(byte[] d, int p, int v) { d[p] = (byte)(v >> 24); d[p + 1] = (byte)(v >> 16); d[p + 2] = (byte)(v >> 8); d[p + 3] = (byte)v; }
	}

	// Size only: nothing is rendered into it.
	public class RenderTexture : Texture
	{
		int w, h;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { w = width; h = height; this.depth = depth; }

		public override int width { get { return w; } }
		public override int height { get { return h; } }
		public int depth { get; set; }

		/// <summary>
		/// Returns true without creating anything; Unity's Create allocates the render texture on
		/// the GPU.
		/// </summary>
		public bool Create() { return true; }
	}
}
