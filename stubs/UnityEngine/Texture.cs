// Stand-in for UnityEngine's textures (Unity is not available on .NET): Texture2D pixels with PNG decoding and encoding,
// MovieTexture timed from the AVI header, the Resources loaders for .png and movie files, and
// Application.CaptureScreenshot writing a blank PNG of the screen size at the end of the frame. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int m_width, m_height;

		protected Texture() { }

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		/// <summary>
		/// Only stored; nothing in this stub reads filterMode, whereas in Unity it changes how the
		/// texture is sampled when drawn.
		/// </summary>
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}

	public sealed class Texture2D : Texture, ICloneHook
	{
		TextureFormat m_format;
		Color32[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		/// <summary>
		/// The mipmap argument is ignored and no mip levels are kept, whereas Unity allocates a mip
		/// chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Init(width, height, format); }

		// A new texture is black, transparent where the format has alpha.
		void Init(int width, int height, TextureFormat format)
		{
			m_width = Math.Max(0, width); m_height = Math.Max(0, height); m_format = format;
			m_pixels = new Color32[m_width * m_height];
			if (!HasAlpha) for (int i = 0; i < m_pixels.Length; i++) m_pixels[i].a = 255;
		}

		void ICloneHook.AfterClone(Object copy) { ((Texture2D)copy).m_pixels = (Color32[])m_pixels.Clone(); }

		public TextureFormat format { get { return m_format; } }
		bool HasAlpha { get { return m_format != TextureFormat.RGB24; } }

		// The colour as the format stores it: bytes, and opaque without alpha.
		Color32 Store(Color c)
		{
			Color32 s = c;
			if (!HasAlpha) s.a = 255;
			return s;
		}

		int Wrap(int i, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp) return i < 0 ? 0 : i >= size ? size - 1 : i;
			i %= size;
			return i < 0 ? i + size : i;
		}

		// Out-of-range coordinates repeat or clamp by the wrap mode; y = 0 is the bottom row.
		public Color GetPixel(int x, int y)
		{
			if (m_pixels.Length == 0) return Color.clear;
			return m_pixels[Wrap(y, m_height) * m_width + Wrap(x, m_width)];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = Store(color);
		}

		// Between the four nearest texel centres.
		public Color GetPixelBilinear(float u, float v)
		{
			if (m_pixels.Length == 0) return Color.clear;
			float x = u * m_width - 0.5f, y = v * m_height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < m_pixels.Length) throw new ArgumentException("SetPixels: the array must hold width * height colours.");
			for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = Store(colors[i]);
		}

		/// <summary>
		/// These do nothing because the pixel array is the only copy; Unity uploads the pixels to
		/// the GPU here, and with makeNoLongerReadable true it frees the CPU copy so that later
		/// GetPixel calls fail, while here the texture stays readable.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// As in Unity, the contents after a resize are not kept.
		public bool Resize(int width, int height) { Init(width, height, m_format); return true; }
		/// <summary>
		/// As in the constructor, hasMipMap is ignored and no mip levels are made.
		/// </summary>
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height, format); return true; }

		// A PNG replaces size and pixels and makes the texture ARGB32; anything else leaves it as it was.
		public bool LoadImage(byte[] data)
		{
			// Only PNG data decodes here, so JPG bytes make LoadImage return false and leave the
			// texture unchanged, whereas Unity's LoadImage also loads JPG.
			Color32[] pixels = Png.Decode(data, out int w, out int h);
			if (pixels == null) return false;
			m_width = w; m_height = h; m_format = TextureFormat.ARGB32; m_pixels = pixels;
			return true;
		}

		public byte[] EncodeToPNG() { return Png.Encode(m_width, m_height, HasAlpha, m_pixels); }
	}

	public sealed class MovieTexture : Texture
	{
		float m_duration, m_position, m_startTime;
		bool m_playing;
		AudioClip m_audioClip;

		internal MovieTexture(string name, float duration, int width, int height)
		{
			this.name = name;
			m_duration = duration; m_width = width; m_height = height;
			m_audioClip = AudioClip.Create(name, duration);
		}

		public float duration { get { return m_duration; } }
		public AudioClip audioClip { get { return m_audioClip; } }
		public bool loop { get; set; }

		float Position() { return m_playing ? m_position + Time.time - m_startTime : m_position; }
		// It plays for its duration from Play, unless it loops.
		public bool isPlaying { get { return m_playing && (loop || Position() < m_duration); } }

		public void Play()
		{
			if (isPlaying) return;
			float from = m_playing ? m_duration : m_position;
			m_position = from >= m_duration ? 0f : from;
			m_startTime = Time.time;
			m_playing = true;
		}
		public void Pause()
		{
			if (!m_playing) return;
			m_position = Math.Min(Position(), m_duration);
			m_playing = false;
		}
		public void Stop() { m_playing = false; m_position = 0f; }

		// The length of a RIFF AVI: microseconds per frame times frames from the 'avih' header (or the OpenDML frame
		// count when larger); 0 for anything else.
		internal static MovieTexture FromFile(string file)
		{
			byte[] head = new byte[1 << 16];
			int n;
			using (FileStream fs = File.OpenRead(file)) n = fs.Read(head, 0, head.Length);
			float duration = 0f;
			int width = 0, height = 0;
			int avih = n >= 12 && Tag(head, 0) == "RIFF" && Tag(head, 8) == "AVI " ? Find(head, n, "avih") : -1;
			if (avih >= 0 && avih + 8 + 40 <= n)
			{
				int data = avih + 8;
				long usPerFrame = BitConverter.ToUInt32(head, data), frames = BitConverter.ToUInt32(head, data + 16);
				int dmlh = Find(head, n, "dmlh");
				if (dmlh >= 0 && dmlh + 12 <= n) frames = Math.Max(frames, BitConverter.ToUInt32(head, dmlh + 8));
				duration = (float)(usPerFrame * frames / 1e6);
				width = (int)Math.Min(BitConverter.ToUInt32(head, data + 32), 1u << 16);
				height = (int)Math.Min(BitConverter.ToUInt32(head, data + 36), 1u << 16);
			}
			return new MovieTexture(Path.GetFileNameWithoutExtension(file), duration, width, height);
		}

		static string Tag(byte[] b, int at) { return Encoding.ASCII.GetString(b, at, 4); }
		static int Find(byte[] b, int n, string tag)
		{
			for (int i = 12; i + 4 <= n; i++)
				if (b[i] == tag[0] && b[i + 1] == tag[1] && b[i + 2] == tag[2] && b[i + 3] == tag[3]) return i;
			return -1;
		}
	}

	// Resources.Load serves .png files as Texture2D and movie files as MovieTexture.
	static class TextureLoaders
	{
		static readonly string[] s_movieExtensions = { ".avi", ".ogv", ".mov", ".mp4", ".m4v", ".mpg", ".mpeg", ".wmv", ".asf", ".dv" };

#pragma warning disable CA2255
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Register()
		{
			Resources.AddLoader(typeof(Texture2D), LoadTexture);
			Resources.AddLoader(typeof(MovieTexture), LoadMovie);
		}

		static Object LoadTexture(string file)
		{
			if (!string.Equals(Path.GetExtension(file), ".png", StringComparison.OrdinalIgnoreCase)) return null;
			Texture2D tex = new Texture2D(2, 2);
			return tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
		}

		static Object LoadMovie(string file)
		{
			return Array.IndexOf(s_movieExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0 ? MovieTexture.FromFile(file) : null;
		}
	}

	public static partial class Application
	{
		static readonly List<KeyValuePair<string, int>> s_screenshots = new List<KeyValuePair<string, int>>();
		static bool s_screenshotHooked;

		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 0); }
		// Written at the end of the frame: a blank PNG of the screen size (times superSize when above 1).
		public static void CaptureScreenshot(string filename, int superSize)
		{
			if (!s_screenshotHooked)
			{
				s_screenshotHooked = true;
				Engine.EndOfFrame += WriteScreenshots;
				Engine.OnReset += s_screenshots.Clear;
			}
			s_screenshots.Add(new KeyValuePair<string, int>(Path.GetFullPath(filename), superSize));
		}

		static void WriteScreenshots()
		{
			KeyValuePair<string, int>[] shots = s_screenshots.ToArray();
			s_screenshots.Clear();
			foreach (var shot in shots)
			{
				int scale = Math.Max(1, shot.Value);
				try { File.WriteAllBytes(shot.Key, Png.Encode(Screen.width * scale, Screen.height * scale, false, null)); }
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Debug.LogError("CaptureScreenshot: " + e.Message); }
			}
		}
	}

	// PNG files: decoding 1- to 16-bit greyscale, RGB, palette and with-alpha images (not interlaced), encoding 8-bit RGB(A).
	static class Png
	{
		static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly uint[] s_crcTable = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		static uint Crc(byte[] data, int start, int length)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = start; i < start + length; i++) c = s_crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		static int ReadInt(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
		static void WriteInt(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

		// The pixels bottom row first, as Unity keeps them; null when the data is not a PNG this can read.
		internal static Color32[] Decode(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(s_signature)) return null;
			int depth = 0, type = -1, interlace = 0;
			byte[] palette = null, trns = null;
			MemoryStream idat = new MemoryStream();
			for (int pos = 8; pos + 8 <= data.Length;)
			{
				int len = ReadInt(data, pos), start = pos + 8;
				if (len < 0 || start + len > data.Length) return null;
				string kind = Encoding.ASCII.GetString(data, pos + 4, 4);
				if (kind == "IHDR" && len >= 13)
				{
					width = ReadInt(data, start); height = ReadInt(data, start + 4);
					depth = data[start + 8]; type = data[start + 9]; interlace = data[start + 12];
				}
				else if (kind == "PLTE") palette = data.AsSpan(start, len).ToArray();
				else if (kind == "tRNS") trns = data.AsSpan(start, len).ToArray();
				else if (kind == "IDAT") idat.Write(data, start, len);
				else if (kind == "IEND") break;
				pos = start + len + 4;
			}
			int channels = type == 0 || type == 3 ? 1 : type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 0;
			bool depthOk = type == 0 ? depth == 1 || depth == 2 || depth == 4 || depth == 8 || depth == 16
				: type == 3 ? depth == 1 || depth == 2 || depth == 4 || depth == 8 : depth == 8 || depth == 16;
			if (width <= 0 || height <= 0 || channels == 0 || !depthOk || interlace != 0 || (type == 3 && palette == null)) return null;
			if ((long)width * height > 1 << 28) return null;

			int bitsPerPixel = channels * depth, bpp = Math.Max(1, bitsPerPixel / 8), stride = (int)(((long)width * bitsPerPixel + 7) / 8);
			byte[] raw;
			try
			{
				idat.Position = 0;
				using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
				using (MemoryStream outStream = new MemoryStream())
				{
					z.CopyTo(outStream);
					raw = outStream.ToArray();
				}
			}
			catch (InvalidDataException) { return null; }
			if (raw.LongLength < (long)height * (stride + 1)) return null;

			Color32[] pixels = new Color32[width * height];
			byte[] prev = new byte[stride], cur = new byte[stride];
			int max = (1 << depth) - 1;
			for (int r = 0; r < height; r++)
			{
				int rowStart = r * (stride + 1), filter = raw[rowStart];
				Buffer.BlockCopy(raw, rowStart + 1, cur, 0, stride);
				if (!Unfilter(filter, cur, prev, bpp)) return null;
				int outRow = (height - 1 - r) * width;
				for (int x = 0; x < width; x++)
				{
					Color32 c = new Color32(0, 0, 0, 255);
					int i = x * channels;
					switch (type)
					{
						case 0:
						{
							int g = Sample(cur, i, depth);
							c.r = c.g = c.b = Scale(g, depth, max);
							if (trns != null && trns.Length >= 2 && g == (trns[0] << 8 | trns[1])) c.a = 0;
							break;
						}
						case 2:
						{
							int rr = Sample(cur, i, depth), gg = Sample(cur, i + 1, depth), bb = Sample(cur, i + 2, depth);
							c.r = Scale(rr, depth, max); c.g = Scale(gg, depth, max); c.b = Scale(bb, depth, max);
							if (trns != null && trns.Length >= 6 && rr == (trns[0] << 8 | trns[1]) && gg == (trns[2] << 8 | trns[3]) && bb == (trns[4] << 8 | trns[5])) c.a = 0;
							break;
						}
						case 3:
						{
							int index = Sample(cur, i, depth);
							if (index * 3 + 2 < palette.Length) { c.r = palette[index * 3]; c.g = palette[index * 3 + 1]; c.b = palette[index * 3 + 2]; }
							if (trns != null && index < trns.Length) c.a = trns[index];
							break;
						}
						case 4:
							c.r = c.g = c.b = Scale(Sample(cur, i, depth), depth, max);
							c.a = Scale(Sample(cur, i + 1, depth), depth, max);
							break;
						default:
							c.r = Scale(Sample(cur, i, depth), depth, max); c.g = Scale(Sample(cur, i + 1, depth), depth, max);
							c.b = Scale(Sample(cur, i + 2, depth), depth, max); c.a = Scale(Sample(cur, i + 3, depth), depth, max);
							break;
					}
					pixels[outRow + x] = c;
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return pixels;
		}

		// The i-th sample of a row at its full bit depth.
		static int Sample(byte[] row, int i, int depth)
		{
			if (depth == 8) return row[i];
			if (depth == 16) return row[2 * i] << 8 | row[2 * i + 1];
			int bit = i * depth;
			return row[bit >> 3] >> (8 - depth - (bit & 7)) & ((1 << depth) - 1);
		}

		static byte Scale(int v, int depth, int max)
		{
			if (depth == 8) return (byte)v;
			if (depth == 16) return (byte)(v >> 8);
			return (byte)(v * 255 / max);
		}

		static bool Unfilter(int filter, byte[] cur, byte[] prev, int bpp)
		{
			switch (filter)
			{
				case 0: return true;
				case 1: for (int i = bpp; i < cur.Length; i++) cur[i] += cur[i - bpp]; return true;
				case 2: for (int i = 0; i < cur.Length; i++) cur[i] += prev[i]; return true;
				case 3: for (int i = 0; i < cur.Length; i++) cur[i] += (byte)(((i >= bpp ? cur[i - bpp] : 0) + prev[i]) >> 1); return true;
				case 4:
					for (int i = 0; i < cur.Length; i++)
					{
						int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
						int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
						cur[i] += (byte)(pa <= pb && pa <= pc ? a : pb <= pc ? b : c);
					}
					return true;
				default: return false;
			}
		}

		// An 8-bit RGB or RGBA PNG, top row first; null pixels give a black image.
		internal static byte[] Encode(int width, int height, bool alpha, Color32[] pixels)
		{
			int channels = alpha ? 4 : 3;
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[width * channels + 1];
				for (int r = 0; r < height; r++)
				{
					if (pixels != null)
					{
						int y = height - 1 - r;
						for (int x = 0; x < width; x++)
						{
							Color32 c = pixels[y * width + x];
							int o = 1 + x * channels;
							row[o] = c.r; row[o + 1] = c.g; row[o + 2] = c.b;
							if (alpha) row[o + 3] = c.a;
						}
					}
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(s_signature, 0, s_signature.Length);
			MemoryStream ihdr = new MemoryStream();
			WriteInt(ihdr, (uint)width); WriteInt(ihdr, (uint)height);
			ihdr.WriteByte(8); ihdr.WriteByte((byte)(alpha ? 6 : 2)); ihdr.WriteByte(0); ihdr.WriteByte(0); ihdr.WriteByte(0);
			WriteChunk(png, "IHDR", ihdr.ToArray());
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream s, string kind, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(kind, 0, 4, body, 0);
			Buffer.BlockCopy(data, 0, body, 4, data.Length);
			WriteInt(s, (uint)data.Length);
			s.Write(body, 0, body.Length);
			WriteInt(s, Crc(body, 0, body.Length));
		}
	}
}
