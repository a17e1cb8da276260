// Stand-in for Unity's Resources, TextAsset, Texture2D and Sprite. The resources are the files in the folder
// "Resources" beside the running program; an asset's name is its file name less the extension. Texture2D
// reads and writes real PNG data (8-bit images are decoded to pixels; other PNGs give their size only).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			lock (loaded)
			{
				if (loaded.TryGetValue(key, out var hit)) return hit;
				string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
					.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name) : null;
				if (file == null) return null;
				Object asset;
				if (Path.GetExtension(file).ToLowerInvariant() == ".png")
				{
					var tex = new Texture2D(2, 2);
					tex.LoadImage(File.ReadAllBytes(file));
					asset = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
				}
				else asset = new TextAsset(File.ReadAllText(file));
				if (!type.IsInstanceOfType(asset)) return null;
				asset.name = name;
				return loaded[key] = asset;
			}
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }
		internal TextAsset(string text) { this.text = text; }
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture2D : Object
	{
		byte[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

		// Takes the size and pixels of PNG data; false (the texture unchanged) when the data is no PNG.
		public bool LoadImage(byte[] data)
		{
			try
			{
				if (!Png.Decode(data, out int w, out int h, out var rgba)) return false;
				width = w; height = h; pixels = rgba;
				return true;
			}
			catch (Exception) { return false; }
		}

		public byte[] EncodeToPNG() => Png.Encode(width, height, pixels);
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture };
	}

	// PNG reading and writing: RGBA pixels, 4 bytes each, top row first.
	static class Png
	{
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		internal static bool Decode(byte[] data, out int w, out int h, out byte[] rgba)
		{
			w = h = 0; rgba = null;
			if (data == null || data.Length < 33 || !data.AsSpan(0, 8).SequenceEqual(Signature)) return false;
			int depth = 0, type = 0, interlace = 0;
			byte[] palette = null, alpha = null;
			var idat = new MemoryStream();
			for (int p = 8; p + 12 <= data.Length;)
			{
				int len = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(p)), s = p + 8;
				string kind = Encoding.ASCII.GetString(data, p + 4, 4);
				if (len < 0 || s + len > data.Length) return false;
				if (kind == "IHDR")
				{
					w = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(s));
					h = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(s + 4));
					depth = data[s + 8]; type = data[s + 9]; interlace = data[s + 12];
				}
				else if (kind == "PLTE") palette = data[s..(s + len)];
				else if (kind == "tRNS") alpha = data[s..(s + len)];
				else if (kind == "IDAT") idat.Write(data, s, len);
				else if (kind == "IEND") break;
				p = s + len + 4;
			}
			if (w <= 0 || h <= 0) return false;
			rgba = new byte[w * h * 4];
			int n = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (depth != 8 || interlace != 0 || n == 0 || (type == 3 && palette == null)) return true;
			idat.Position = 0;
			var inflated = new MemoryStream();
			using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(inflated);
			byte[] raw = inflated.ToArray();
			int stride = w * n;
			if (raw.Length < h * (stride + 1)) return false;
			byte[] prev = new byte[stride], cur = new byte[stride];
			for (int y = 0; y < h; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= n ? cur[i - n] : 0, b = prev[i], c = i >= n ? prev[i - n] : 0;
					cur[i] += (byte)(filter switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => 0 });
				}
				for (int x = 0; x < w; x++)
				{
					int i = x * n, o = (y * w + x) * 4, k = cur[i] * 3;
					if (type == 3 && k + 2 < palette.Length) { rgba[o] = palette[k]; rgba[o + 1] = palette[k + 1]; rgba[o + 2] = palette[k + 2]; }
					else if (type == 2 || type == 6) { rgba[o] = cur[i]; rgba[o + 1] = cur[i + 1]; rgba[o + 2] = cur[i + 2]; }
					else if (type != 3) rgba[o] = rgba[o + 1] = rgba[o + 2] = cur[i];
					rgba[o + 3] = type == 6 ? cur[i + 3] : type == 4 ? cur[i + 1]
						: type == 3 && alpha != null && cur[i] < alpha.Length ? alpha[cur[i]] : (byte)255;
				}
				(prev, cur) = (cur, prev);
			}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		internal static byte[] Encode(int w, int h, byte[] rgba)
		{
			var idat = new MemoryStream();
			using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
				for (int y = 0; y < h; y++) { z.WriteByte(0); z.Write(rgba, y * w * 4, w * 4); }
			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, w);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
			header[8] = 8; header[9] = 6;
			var png = new MemoryStream();
			png.Write(Signature);
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", idat.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string kind, byte[] body)
		{
			var buf = new byte[body.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(buf, body.Length);
			Encoding.ASCII.GetBytes(kind, 0, 4, buf, 4);
			body.CopyTo(buf, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < buf.Length - 4; i++)
			{
				crc ^= buf[i];
				for (int bit = 0; bit < 8; bit++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(buf.Length - 4), ~crc);
			s.Write(buf);
		}
	}
}
