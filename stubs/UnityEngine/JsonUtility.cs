// Stand-in for Unity's JsonUtility: hands on to Newtonsoft.Json with Unity's serializer rules: public fields
// (no properties) of [Serializable] types, exact names, missing keys keep their defaults, and nested
// [Serializable] class fields are never null after FromJson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			Converters = { new IntConverter() },
			NullValueHandling = NullValueHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateParseHandling = DateParseHandling.None,
		};

		public static T FromJson<T>(string json)
		{
			var obj = JsonConvert.DeserializeObject<T>(json, settings);
			Fill(obj, 0);
			return obj;
		}

		public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);

		static IEnumerable<FieldInfo> Fields(Type t) =>
			t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType, false));

		// Unity's field types: primitives, enums, strings, the project's [Serializable] types, and
		// one-dimensional arrays and List<T> of those.
		static bool Serializable(Type t, bool element)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (t.IsArray) return !element && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), true);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !element && Serializable(t.GetGenericArguments()[0], true);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t.Assembly != typeof(object).Assembly
				&& !typeof(IEnumerable).IsAssignableFrom(t);
		}

		// Unity instantiates nested serializable objects that the JSON leaves out (down to depth 10).
		static void Fill(object o, int depth)
		{
			if (o == null || depth > 10 || o is string || o.GetType().IsValueType) return;
			if (o is IList list) { foreach (var e in list) Fill(e, depth + 1); return; }
			foreach (var f in Fields(o.GetType()))
			{
				var v = f.GetValue(o);
				if (v == null && f.FieldType.IsClass && !typeof(IEnumerable).IsAssignableFrom(f.FieldType))
					f.SetValue(o, v = Activator.CreateInstance(f.FieldType, true));
				Fill(v, depth + 1);
			}
		}

		// A JSON number with a fraction (3.0) or a numeric string goes into an int field too.
		class IntConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) => objectType == typeof(int) || objectType == typeof(long);
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return existingValue;
				long l = reader.Value is long v ? v : (long)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
				return Convert.ChangeType(l, objectType);
			}
		}

		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Fields(objectType).Cast<MemberInfo>().ToList();
		}
	}
}
