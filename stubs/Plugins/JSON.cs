// Stands in for the JSON codec the scripts call (MiniJSON/Procurios style); parsing and writing
// are handed on to System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// Objects decode to Hashtable (string keys), arrays to ArrayList, numbers to double; text that is
/// not JSON gives null and records where the error is.
/// </summary>
public static class JSON
{
	static bool lastDecodeSuccessful = true;
	static int lastErrorIndex = -1;
	static string lastErrorSnippet = string.Empty;

	public static object JsonDecode(string json)
	{
		lastDecodeSuccessful = false;
		lastErrorIndex = 0;
		lastErrorSnippet = string.Empty;

		if(json == null)
			return null;

		byte[] bytes = Encoding.UTF8.GetBytes(json);
		try
		{
			using(JsonDocument doc = JsonDocument.Parse(bytes))
			{
				object value = ToObject(doc.RootElement);
				lastDecodeSuccessful = true;
				lastErrorIndex = -1;
				return value;
			}
		}
		catch(JsonException e)
		{
			lastErrorIndex = CharIndex(bytes, e.LineNumber ?? 0, e.BytePositionInLine ?? 0);
			lastErrorSnippet = json.Substring(lastErrorIndex, Math.Min(10, json.Length - lastErrorIndex));
			return null;
		}
	}

	public static bool LastDecodeSuccessful()
	{
		return lastDecodeSuccessful;
	}

	public static int GetLastErrorIndex()
	{
		return lastErrorIndex;
	}

	public static string GetLastErrorSnippet()
	{
		return lastErrorSnippet;
	}

	/// <summary>
	/// Writes Hashtables (any IDictionary), lists and arrays, strings, numbers, bools and null;
	/// anything else is written as its ToString() text.
	/// </summary>
	public static string JsonEncode(object json)
	{
		using(MemoryStream stream = new MemoryStream())
		{
			using(Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, json);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static object ToObject(JsonElement e)
	{
		switch(e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach(JsonProperty p in e.EnumerateObject())
					table[p.Name] = ToObject(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach(JsonElement item in e.EnumerateArray())
					list.Add(ToObject(item));
				return list;
			case JsonValueKind.String:	return e.GetString();
			case JsonValueKind.Number:	return e.GetDouble();
			case JsonValueKind.True:	return true;
			case JsonValueKind.False:	return false;
			default:					return null;
		}
	}

	static void Write(Utf8JsonWriter writer, object value)
	{
		if(value == null)
			writer.WriteNullValue();
		else if(value is string || value is char)
			writer.WriteStringValue(value.ToString());
		else if(value is bool)
			writer.WriteBooleanValue((bool)value);
		else if(value is IDictionary)
		{
			writer.WriteStartObject();
			foreach(DictionaryEntry entry in (IDictionary)value)
			{
				writer.WritePropertyName(entry.Key.ToString());
				Write(writer, entry.Value);
			}
			writer.WriteEndObject();
		}
		else if(value is IEnumerable)
		{
			writer.WriteStartArray();
			foreach(object item in (IEnumerable)value)
				Write(writer, item);
			writer.WriteEndArray();
		}
		else if(value is float)
			writer.WriteNumberValue((float)value);
		else if(value is double)
			writer.WriteNumberValue((double)value);
		else if(value is decimal)
			writer.WriteNumberValue((decimal)value);
		else if(value is IConvertible && value.GetType().IsPrimitive)
			writer.WriteNumberValue(Convert.ToInt64(value));
		else
			writer.WriteStringValue(value.ToString());
	}

	/// <summary>
	/// Character index of the error position that System.Text.Json gives as line and byte in line.
	/// </summary>
	static int CharIndex(byte[] bytes, long line, long byteInLine)
	{
		int start = 0;
		for(long l = 0; l < line && start < bytes.Length; start++)
		{
			if(bytes[start] == '\n')
				l++;
		}
		int end = (int)Math.Min(bytes.Length, start + byteInLine);
		return Encoding.UTF8.GetCharCount(bytes, 0, end);
	}
}
