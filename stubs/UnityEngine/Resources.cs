// Stand-in for Unity's Resources, TextAsset, Texture2D and Sprite. The resources are the files in the folder
// "Resources" beside the running program; an asset's name is its file name less the extension. Texture2D
// keeps real PNG data and its size.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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

	// Keeps the PNG data it loaded as it came, and reads the image's size from its header.
	public class Texture2D : Object
	{
		static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		byte[] png;
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

		// Takes PNG data; false (the texture unchanged) when the data is no PNG.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature)) return false;
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			png = data;
			return true;
		}

		public byte[] EncodeToPNG() => png;
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture };
	}
}
