// Stand-in for Prime31's P31RestKit JSON helpers (MiniJSON and MiniJsonExtensions): decoding is
// handed to System.Text.Json and mapped to Hashtable (objects), ArrayList (arrays), string, bool,
// boxed int (whole numbers that fit in int) or double, and null; encoding writes JsonInterface
// objects (through ToJsonObject), dictionaries, lists and arrays, enums as numbers, strings,
// numbers (culture-invariant), bools and null. Bad input decodes to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace P31RestKit
{
    public static class JsonEncoder
    {
        public static string Encode(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    Write(writer, value);
                }
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string || value is char)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is Enum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is float)
            {
                writer.WriteNumberValue((float)value);
            }
            else if (value is double)
            {
                writer.WriteNumberValue((double)value);
            }
            else if (value is decimal)
            {
                writer.WriteNumberValue((decimal)value);
            }
            else if (value is ulong)
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (value.GetType().IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is JsonInterface)
            {
                Hashtable json = new Hashtable();
                ((JsonInterface)value).ToJsonObject(json);
                Write(writer, json);
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }
}

namespace P31RestKit.MiniJSON
{
    public static class JsonDecoder
    {
        public static object Decode(string json)
        {
            if (string.IsNullOrEmpty(json))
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

        static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        table[property.Name] = ToObject(property.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    double number = element.GetDouble();
                    if (Math.Floor(number) == number && number >= int.MinValue && number <= int.MaxValue)
                    {
                        return (int)number;
                    }
                    return number;
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}

public static class MiniJSON
{
    public static string jsonEncode(object json)
    {
        return P31RestKit.JsonEncoder.Encode(json);
    }

    public static object jsonDecode(string json)
    {
        return P31RestKit.MiniJSON.JsonDecoder.Decode(json);
    }
}

public static class MiniJsonExtensions
{
    public static Hashtable hashtableFromJson(this string json)
    {
        return MiniJSON.jsonDecode(json) as Hashtable;
    }

    public static ArrayList arrayListFromJson(this string json)
    {
        return MiniJSON.jsonDecode(json) as ArrayList;
    }

    public static string toJson(this Hashtable obj)
    {
        return MiniJSON.jsonEncode(obj);
    }

    public static int GetInt32(this Hashtable json, string key)
    {
        return Convert.ToInt32(json[key], CultureInfo.InvariantCulture);
    }

    public static float GetFloat(this Hashtable json, string key)
    {
        return Convert.ToSingle(json[key], CultureInfo.InvariantCulture);
    }

    public static string GetString(this Hashtable json, string key)
    {
        object value = json[key];
        return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static T toObject<T>(this Hashtable json) where T : JsonInterface, new()
    {
        if (json == null)
        {
            return null;
        }

        T result = new T();
        result.FromJson(json);
        return result;
    }

    public static T toObject<T>(this string json) where T : JsonInterface, new()
    {
        return json.hashtableFromJson().toObject<T>();
    }

    public static List<T> toList<T>(this ArrayList array) where T : JsonInterface, new()
    {
        if (array == null)
        {
            return null;
        }

        List<T> result = new List<T>(array.Count);
        foreach (object item in array)
        {
            result.Add(((Hashtable)item).toObject<T>());
        }
        return result;
    }

    public static T[] toArray<T>(this ArrayList array) where T : JsonInterface, new()
    {
        List<T> list = array.toList<T>();
        return list == null ? null : list.ToArray();
    }

    public static List<T> asList<T>(this ArrayList array)
    {
        if (array == null)
        {
            return null;
        }

        List<T> result = new List<T>(array.Count);
        foreach (object item in array)
        {
            result.Add((T)item);
        }
        return result;
    }

    public static Dictionary<K, V> HashtableToDictionary<K, V>(this Hashtable table)
    {
        if (table == null)
        {
            return null;
        }

        Dictionary<K, V> result = new Dictionary<K, V>();
        foreach (DictionaryEntry entry in table)
        {
            result[ConvertTo<K>(entry.Key)] = ConvertTo<V>(entry.Value);
        }
        return result;
    }

    static T ConvertTo<T>(object value)
    {
        if (value == null || value is T)
        {
            return (T)value;
        }
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
}
