// Stand-in for the SimpleJSON script: the parsing is handed on to System.Text.Json. A missing key or
// index gives an empty node; text that is not JSON gives no node at all, as SimpleJSON does.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			try
			{
				return new JSONNode(JsonDocument.Parse(text).RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}

	public class JSONNode
	{
		private readonly JsonElement element;

		public JSONNode(JsonElement element)
		{
			this.element = element;
		}

		public JSONNode this[int index]
		{
			get
			{
				return element.ValueKind == JsonValueKind.Array && index < element.GetArrayLength()
					? new JSONNode(element[index]) : new JSONNode(default);
			}
		}

		public JSONNode this[string key]
		{
			get
			{
				return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement value)
					? new JSONNode(value) : new JSONNode(default);
			}
		}

		public int Count
		{
			get
			{
				return element.ValueKind == JsonValueKind.Array ? element.GetArrayLength()
					: element.ValueKind == JsonValueKind.Object ? element.EnumerateObject().Count() : 0;
			}
		}

		public string Value
		{
			get
			{
				return element.ValueKind == JsonValueKind.String ? element.GetString()
					: element.ValueKind == JsonValueKind.Number || element.ValueKind == JsonValueKind.True
					|| element.ValueKind == JsonValueKind.False ? element.GetRawText() : string.Empty;
			}
		}

		public float AsFloat
		{
			get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0; }
		}

		public static implicit operator string(JSONNode node)
		{
			return node.Value;
		}
	}
}
