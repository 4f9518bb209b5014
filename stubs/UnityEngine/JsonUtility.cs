// Stands in for Unity's UnityEngine.JsonUtility: Unity's serialization rules (public and
// [SerializeField] fields, nested [Serializable] classes, lists and arrays, enums as numbers) over
// System.Text.Json's reader and writer.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null)
                return string.Empty;
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream))
                    WriteObject(writer, obj, obj.GetType(), 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (obj == null && depth < MaxDepth)
                obj = Cloner.NewInstance(type);
            if (obj != null)
            {
                foreach (var f in Cloner.SerializedFields(type))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            writer.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            Type element = Cloner.ElementType(type);
            if (element != null)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (var item in (IEnumerable)value)
                        WriteValue(writer, item, element, depth);
                }
                writer.WriteEndArray();
            }
            else if (type == typeof(string))
                writer.WriteStringValue((string)value ?? string.Empty);
            else if (type == typeof(bool))
                writer.WriteBooleanValue((bool)value);
            else if (type.IsEnum)
                writer.WriteNumberValue(Convert.ToInt64(value));
            else if (type == typeof(float))
                writer.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double))
                writer.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type.IsPrimitive)
                writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                // Every UnityEngine.Object field is written with instanceID 0 here, whereas Unity
                // writes the referenced object's real instance ID.
                writer.WriteNumber("instanceID", 0);
                writer.WriteEndObject();
            }
            else
                WriteObject(writer, value, type, depth);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            // Malformed JSON throws System.Text.Json's JsonException here, where Unity's
            // JsonUtility throws an ArgumentException.
            using (var doc = JsonDocument.Parse(json))
                return ReadObject(doc.RootElement, type, null);
        }

        // Fields missing from the JSON keep the values the constructor gave them.
        static object ReadObject(JsonElement e, Type type, object existing)
        {
            if (e.ValueKind != JsonValueKind.Object)
                return existing;
            object obj = existing ?? Cloner.NewInstance(type);
            foreach (var f in Cloner.SerializedFields(type))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v))
                    f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
            }
            return obj;
        }

        static object ReadValue(JsonElement e, Type type, object current)
        {
            Type element = Cloner.ElementType(type);
            if (element != null)
            {
                if (e.ValueKind != JsonValueKind.Array)
                    return current;
                var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
                foreach (var item in e.EnumerateArray())
                    list.Add(ReadValue(item, element, null));
                if (!type.IsArray)
                    return list;
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (type == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : current;
            if (type == typeof(bool))
                return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False ? e.GetBoolean() : current;
            if (type.IsEnum || type.IsPrimitive)
            {
                if (e.ValueKind != JsonValueKind.Number)
                    return current;
                long l;
                if (type == typeof(float) || type == typeof(double) || !e.TryGetInt64(out l))
                    return Convert.ChangeType(e.GetDouble(), type.IsEnum ? typeof(long) : type, CultureInfo.InvariantCulture);
                return type.IsEnum ? Enum.ToObject(type, l) : Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
                return current;
            return ReadObject(e, type, null) ?? current;
        }
    }
}
