// Stands in for Unity (UnityEngine.JsonUtility): the engine can't be had here. Writes and reads JSON
// as Unity does: the public and [SerializeField] fields of [Serializable] classes and structs, arrays and
// List<T>, numbers, strings, bools, enums (as numbers) and references to nested serializable objects;
// ISerializationCallbackReceiver is called before writing and after reading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true)
                        && !f.IsInitOnly && Serializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Element types are checked one level at a time, so nested containers such as
                // int[][] or List<int[]> pass here and are written and read as nested JSON arrays;
                // Unity's serializer leaves fields of nested array or list types out.
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            // Fields that refer to a UnityEngine.Object are dropped entirely in this stub; Unity
            // writes such a reference as an object holding its instanceID.
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteObject(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void WriteObject(Utf8JsonWriter w, object obj)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type type, object v)
        {
            if (type == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
            }
            else if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (type.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (type == typeof(float))
            {
                w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(char))
            {
                w.WriteNumberValue((char)v);
            }
            else if (type.IsPrimitive)
            {
                w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            else if (type.IsArray || type.IsGenericType)
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (var item in (IEnumerable)v)
                    {
                        WriteValue(w, element, item);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, v ?? Activator.CreateInstance(type));
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Any type that has a constructor is created here, MonoBehaviour and ScriptableObject
            // types included; Unity's FromJson throws an ArgumentException for those types and
            // needs FromJsonOverwrite on an existing instance instead.
            var obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                ReadInto(doc.RootElement, objectToOverwrite);
            }
        }

        private static object ReadInto(JsonElement e, object obj)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                if (e.TryGetProperty(f.Name, out var value))
                {
                    f.SetValue(obj, ReadValue(value, f.FieldType, f.GetValue(obj)));
                }
            }
            (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return obj;
        }

        private static object ReadValue(JsonElement e, Type type, object current)
        {
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            }
            if (type == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, e.ValueKind == JsonValueKind.Number ? e.GetInt64() : 0L);
            }
            if (type == typeof(long) && e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out long l))
            {
                return l;
            }
            if (type.IsPrimitive)
            {
                return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture) : Activator.CreateInstance(type);
            }
            if (type.IsArray || type.IsGenericType)
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = e.ValueKind == JsonValueKind.Array
                    ? e.EnumerateArray().Select(x => ReadValue(x, element, null)).ToList() : new List<object>();
                if (type.IsArray)
                {
                    var a = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        a.SetValue(items[i], i);
                    }
                    return a;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                return current;
            }
            return ReadInto(e, current ?? Activator.CreateInstance(type, true));
        }
    }
}
