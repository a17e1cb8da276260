// Stand-in for Easy Save 2 (global class ES2, namespace ES2Types): each entry is a JSON file named after its
// identifier under Application.persistentDataPath. A Sprite is kept as its texture's PNG data.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class ES2
{
	static readonly JsonSerializerSettings settings = new JsonSerializerSettings { Converters = { new SpriteConverter() } };

	static string PathOf(string identifier) => Path.Combine(Application.persistentDataPath, identifier);

	public static bool Exists(string identifier) => File.Exists(PathOf(identifier));

	public static void Delete(string identifier) => File.Delete(PathOf(identifier));

	public static void Save<T>(T data, string identifier)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(PathOf(identifier), JsonConvert.SerializeObject(data, settings));
	}

	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier) =>
		JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(File.ReadAllText(PathOf(identifier)), settings);

	// Written as the texture's PNG bytes (base64), read back into a new texture and a sprite covering it.
	class SpriteConverter : JsonConverter<Sprite>
	{
		public override void WriteJson(JsonWriter writer, Sprite value, JsonSerializer serializer)
		{
			if (value == null || value.texture == null) writer.WriteNull();
			else writer.WriteValue(value.texture.EncodeToPNG());
		}

		public override Sprite ReadJson(JsonReader reader, Type objectType, Sprite existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) return null;
			var texture = new Texture2D(2, 2);
			texture.LoadImage(Convert.FromBase64String((string)reader.Value));
			return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}
}

namespace ES2Types
{
	// Only imported by the game, never used; this keeps the namespace in place.
	static class NamespaceMarker { }
}
