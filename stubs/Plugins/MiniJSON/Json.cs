// Stand-in for the MiniJSON library (namespace MiniJSON, static class Json): a small working
// replacement written from its callers. Deserialize gives Dictionary<string, object>, List<object>,
// long, double, string, bool or null (null for text that is not JSON); it hands the parsing on to
// System.Text.Json. Serialize writes compact JSON, dictionaries in insertion order, non-ASCII
// characters as \u escapes, so the same object always gives the same text (the client signs it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> table = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					// A repeated key keeps its last value.
					table[property.Name] = ToObject(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				List<object> array = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					array.Add(ToObject(item));
				}
				return array;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long integer;
				if (element.TryGetInt64(out integer))
				{
					return integer;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			WriteValue(builder, obj);
			return builder.ToString();
		}

		private static void WriteValue(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				WriteString(builder, (string)value);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				WriteObject(builder, (IDictionary)value);
			}
			else if (value is IList)
			{
				WriteArray(builder, (IList)value);
			}
			else if (value is char)
			{
				WriteString(builder, value.ToString());
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is Enum)
			{
				// Enums are written as their numbers here; MiniJSON has no enum case and writes an
				// enum's name as a string.
				builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is int || value is uint || value is long || value is ulong || value is short
				|| value is ushort || value is byte || value is sbyte || value is decimal)
			{
				// A decimal keeps its own text here (1.50m gives 1.50), while MiniJSON converts
				// decimals to double and writes 1.5.
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				// Any other object is written as its text.
				WriteString(builder, value.ToString());
			}
		}

		private static void WriteObject(StringBuilder builder, IDictionary table)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in table)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				WriteString(builder, entry.Key.ToString());
				builder.Append(':');
				WriteValue(builder, entry.Value);
			}
			builder.Append('}');
		}

		private static void WriteArray(StringBuilder builder, IList array)
		{
			builder.Append('[');
			for (int i = 0; i < array.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				WriteValue(builder, array[i]);
			}
			builder.Append(']');
		}

		private static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
				case '"':
					builder.Append("\\\"");
					break;
				case '\\':
					builder.Append("\\\\");
					break;
				case '\b':
					builder.Append("\\b");
					break;
				case '\f':
					builder.Append("\\f");
					break;
				case '\n':
					builder.Append("\\n");
					break;
				case '\r':
					builder.Append("\\r");
					break;
				case '\t':
					builder.Append("\\t");
					break;
				default:
					if (c >= ' ' && c <= '~')
					{
						builder.Append(c);
					}
					else
					{
						builder.Append("\\u");
						builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					}
					break;
				}
			}
			builder.Append('"');
		}
	}
}
