// Stand-in for the SimpleJSON library: JSON.Parse hands on to Newtonsoft.Json (JToken). A missing key gives a
// node that compares equal to null, as SimpleJSON's lazy nodes do.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON) =>
			new JSONNode(JToken.ReadFrom(new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None }));
	}

	public class JSONNode
	{
		readonly JToken token;
		internal JSONNode(JToken token) { this.token = token; }

		// A key that is not there, or JSON null, is a null node.
		static bool IsNull(JSONNode n) => ReferenceEquals(n, null) || n.token == null || n.token.Type == JTokenType.Null;

		public JSONNode this[string aKey] => new JSONNode((token as JObject)?[aKey]);

		// A string's text, a number's or bool's JSON text; "" for a null node, an object or an array.
		public string Value => IsNull(this) || !(token is JValue v) ? "" : v.Type == JTokenType.String ? (string)v : v.ToString(Formatting.None);

		public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
		public bool AsBool => bool.TryParse(Value, out bool b) && b;

		public static implicit operator string(JSONNode d) => IsNull(d) ? null : d.Value;

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = IsNull(a), bNull = b == null || b is JSONNode n && IsNull(n);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b) || b is JSONNode other && ReferenceEquals(a.token, other.token);
		}
		public static bool operator !=(JSONNode a, object b) => !(a == b);
		public override bool Equals(object obj) => this == obj;
		public override int GetHashCode() => token == null ? 0 : token.GetHashCode();

		// The node's JSON text (a string with its quotes); "null" for a null node.
		public override string ToString() => token == null ? "null" : token.ToString(Formatting.None);
	}
}
