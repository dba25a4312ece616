// Stand-in for LightJson: JSON values, objects and arrays over System.Text.Json's nodes,
// which do the parsing and the writing. Only the members this project calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Nodes = System.Text.Json.Nodes;

namespace LightJson
{
	public readonly struct JsonValue
	{
		internal readonly Nodes.JsonNode node;

		internal JsonValue(Nodes.JsonNode node)
		{
			this.node = node;
		}

		/// <summary>
		/// A number or boolean node throws here, unlike LightJson, which gives their text.
		/// </summary>
		public string AsString => node?.GetValue<string>();
		public bool AsBoolean => node != null && node.GetValue<bool>();
		/// <summary>
		/// A string or boolean node throws here, unlike LightJson, which gives 1 or 0 for a boolean
		/// and parses a numeric string.
		/// </summary>
		public double AsNumber => node?.GetValue<double>() ?? 0;
		public int AsInteger => (int)AsNumber;
		/// <summary>
		/// A node that is not an object throws here, unlike LightJson, which gives null.
		/// </summary>
		public JsonObject AsJsonObject => node == null ? null : new JsonObject(node.AsObject());
		public JsonArray AsJsonArray => node == null ? null : new JsonArray(node.AsArray());

		public static implicit operator JsonValue(string value) => new JsonValue(value);
		public static implicit operator JsonValue(bool value) => new JsonValue(value);
		public static implicit operator JsonValue(double value) => new JsonValue(value);
		public static implicit operator JsonValue(JsonObject value) => new JsonValue(value?.node);
		public static implicit operator JsonValue(JsonArray value) => new JsonValue(value?.node);
		public static implicit operator string(JsonValue value) => value.AsString;
		public static explicit operator JsonObject(JsonValue value) => value.AsJsonObject;

		public static JsonValue Parse(string text) => new JsonValue(Nodes.JsonNode.Parse(text));

		public override string ToString() => node?.ToJsonString() ?? "null";
	}

	public class JsonObject : IEnumerable<KeyValuePair<string, JsonValue>>
	{
		internal readonly Nodes.JsonObject node;

		public JsonObject() : this(new Nodes.JsonObject()) { }

		internal JsonObject(Nodes.JsonObject node)
		{
			this.node = node;
		}

		public JsonValue this[string key] => new JsonValue(node[key]);

		public bool ContainsKey(string key) => node.ContainsKey(key);

		public JsonObject Add(string key, JsonValue value)
		{
			node.Add(key, value.node?.DeepClone());
			return this;
		}

		public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator() =>
			node.Select(x => new KeyValuePair<string, JsonValue>(x.Key, new JsonValue(x.Value))).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public override string ToString() => node.ToJsonString();
	}

	public class JsonArray : IEnumerable<JsonValue>
	{
		internal readonly Nodes.JsonArray node;

		public JsonArray() : this(new Nodes.JsonArray()) { }

		internal JsonArray(Nodes.JsonArray node)
		{
			this.node = node;
		}

		public JsonArray Add(JsonValue value)
		{
			node.Add(value.node?.DeepClone());
			return this;
		}

		public IEnumerator<JsonValue> GetEnumerator() => node.Select(x => new JsonValue(x)).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public override string ToString() => node.ToJsonString();
	}
}
