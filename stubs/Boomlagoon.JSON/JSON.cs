// Replacement for the Boomlagoon.JSON library (JSONObject, JSONValue, JSONArray), written for this
// project from its callers: real parsing and writing, handed on to System.Text.Json for parsing.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; set; }
		public double Number { get; set; }
		public JSONObject Obj { get; set; }
		public JSONArray Array { get; set; }
		public bool Boolean { get; set; }

		public JSONValue(JSONValueType type) { Type = type; }
		public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
		public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
		public JSONValue(JSONObject obj) { Type = obj == null ? JSONValueType.Null : JSONValueType.Object; Obj = obj; }
		public JSONValue(JSONArray array) { Type = JSONValueType.Array; Array = array; }
		public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

		internal static JSONValue From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return new JSONValue(JSONObject.From(e));
				case JsonValueKind.Array:
					var a = new JSONArray();
					foreach (var item in e.EnumerateArray()) a.Add(From(item));
					return new JSONValue(a);
				case JsonValueKind.String: return new JSONValue(e.GetString());
				case JsonValueKind.Number: return new JSONValue(e.GetDouble());
				case JsonValueKind.True: return new JSONValue(true);
				case JsonValueKind.False: return new JSONValue(false);
				default: return new JSONValue(JSONValueType.Null);
			}
		}

		internal static string Quote(string s)
		{
			var sb = new StringBuilder("\"");
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
						break;
				}
			}
			return sb.Append('"').ToString();
		}

		public override string ToString()
		{
			switch (Type)
			{
				case JSONValueType.Object: return Obj.ToString();
				case JSONValueType.Array: return Array.ToString();
				case JSONValueType.Boolean: return Boolean ? "true" : "false";
				case JSONValueType.Number: return Number.ToString("R", CultureInfo.InvariantCulture);
				case JSONValueType.String: return Quote(Str);
				default: return "null";
			}
		}
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		readonly List<JSONValue> _values = new List<JSONValue>();
		public JSONArray() { }
		public void Add(JSONValue value) { _values.Add(value); }
		public void Remove(int index) { if (index >= 0 && index < _values.Count) _values.RemoveAt(index); }
		public int Length { get { return _values.Count; } }
		public JSONValue this[int index] { get { return _values[index]; } set { _values[index] = value; } }
		public IEnumerator<JSONValue> GetEnumerator() { return _values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _values.GetEnumerator(); }
		public override string ToString() { return "[" + string.Join(",", _values.Select(v => v.ToString())) + "]"; }
	}

	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		readonly List<KeyValuePair<string, JSONValue>> _values = new List<KeyValuePair<string, JSONValue>>();

		public JSONObject() { }

		internal static JSONObject From(JsonElement e)
		{
			var o = new JSONObject();
			foreach (var p in e.EnumerateObject()) o[p.Name] = JSONValue.From(p.Value);
			return o;
		}

		/// <summary>Parses a JSON object; anything else, or broken text, gives null.</summary>
		public static JSONObject Parse(string text)
		{
			if (string.IsNullOrEmpty(text)) return null;
			try
			{
				using (var doc = JsonDocument.Parse(text))
				{
					return doc.RootElement.ValueKind == JsonValueKind.Object ? From(doc.RootElement) : null;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		int IndexOf(string key) { return _values.FindIndex(p => p.Key == key); }
		public void Add(string key, JSONValue value) { this[key] = value; }
		/// <summary>The value under key, or null when there is none.</summary>
		public JSONValue this[string key]
		{
			get { int i = IndexOf(key); return i >= 0 ? _values[i].Value : null; }
			set
			{
				int i = IndexOf(key);
				var pair = new KeyValuePair<string, JSONValue>(key, value);
				if (i >= 0) _values[i] = pair; else _values.Add(pair);
			}
		}
		public JSONArray GetArray(string key) { var v = this[key]; return v == null ? null : v.Array; }
		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return _values.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _values.GetEnumerator(); }
		public override string ToString()
		{
			return "{" + string.Join(",", _values.Select(p => JSONValue.Quote(p.Key) + ":" + (p.Value == null ? "null" : p.Value.ToString()))) + "}";
		}
	}
}
