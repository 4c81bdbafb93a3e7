// Stand-in for the engine's JsonUtility: public and [SerializeField] fields (not properties), nested
// [Serializable] classes, lists and arrays, enums as numbers; unknown members are ignored.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Serial.Fields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(o), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (v == null && typeof(Object).IsAssignableFrom(t) || depth > 10) w.WriteNullValue();
            else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v.GetHashCode()); w.WriteEndObject(); }
            else if (t.IsArray || t.IsGenericType)
            {
                w.WriteStartArray();
                if (v != null) foreach (var x in (IList)v) WriteValue(w, x, Serial.Elem(t), depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t, true), depth + 1);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Any type is created here, including ones derived from UnityEngine.Object, while Unity's
        /// FromJson throws an ArgumentException for those types and leaves them to
        /// FromJsonOverwrite.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            var o = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, o);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            ReadObject(doc.RootElement, objectToOverwrite);
        }

        static void ReadObject(JsonElement e, object o)
        {
            // A root that is an array or a scalar leaves the object untouched here, while Unity
            // throws an ArgumentException for JSON that does not represent an object.
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Serial.Fields(o.GetType()))
                if (!typeof(Object).IsAssignableFrom(f.FieldType) && e.TryGetProperty(f.Name, out var v))
                    f.SetValue(o, ReadValue(v, f.FieldType));
        }

        static object ReadValue(JsonElement e, Type t)
        {
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.TryGetInt64(out var l) ? l : e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType)
            {
                var et = Serial.Elem(t);
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => ReadValue(x, et)).ToList() : new();
                IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            var o = Activator.CreateInstance(t, true);
            ReadObject(e, o);
            return o;
        }
    }
}
