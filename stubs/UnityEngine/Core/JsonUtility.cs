// Part of the engine stand-in: JsonUtility with the engine's rules (serialized fields only; no dictionaries, properties or Object references).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, obj.GetType(), prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = SerializedFields.New(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
                return;
            if (objectToOverwrite == null)
                throw new ArgumentNullException(nameof(objectToOverwrite));
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                ReadFields(doc.RootElement, objectToOverwrite, 0);
            }
        }

        // Object references are not written or read.
        private static bool Allowed(Type type)
        {
            if (type.IsArray || SerializedFields.IsList(type))
                type = SerializedFields.ElementType(type);
            return !typeof(Object).IsAssignableFrom(type);
        }

        private static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (pretty)
                sb.Append('\n').Append(' ', indent * 4);
        }

        private static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int indent, int depth)
        {
            sb.Append('{');
            bool first = true;
            if (!type.IsPrimitive && type != typeof(string) && !type.IsArray)
                foreach (FieldInfo f in SerializedFields.Of(type))
                {
                    if (!Allowed(f.FieldType))
                        continue;
                    bool nested = !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string);
                    if (nested && depth >= SerializedFields.MaxDepth)
                        continue;
                    if (!first)
                        sb.Append(',');
                    first = false;
                    NewLine(sb, pretty, indent + 1);
                    WriteString(sb, f.Name);
                    sb.Append(pretty ? ": " : ":");
                    WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, indent + 1, depth + 1);
                }
            if (!first)
                NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        private static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int indent, int depth)
        {
            if (type == typeof(string))
                WriteString(sb, (string)value ?? "");
            else if (type == typeof(bool))
                sb.Append((bool)value ? "true" : "false");
            else if (type.IsEnum)
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            else if (type == typeof(float))
                sb.Append(Number(((float)value).ToString("R", CultureInfo.InvariantCulture)));
            else if (type == typeof(double))
                sb.Append(Number(((double)value).ToString("R", CultureInfo.InvariantCulture)));
            else if (type == typeof(char))
                sb.Append((int)(char)value);
            else if (type.IsPrimitive)
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (type.IsArray || SerializedFields.IsList(type))
            {
                Type element = SerializedFields.ElementType(type);
                sb.Append('[');
                bool first = true;
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                    {
                        if (!first)
                            sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, indent + 1);
                        WriteValue(sb, item, element, pretty, indent + 1, depth + 1);
                    }
                if (!first)
                    NewLine(sb, pretty, indent);
                sb.Append(']');
            }
            else
                WriteObject(sb, value ?? SerializedFields.New(type), type, pretty, indent, depth);
        }

        private static string Number(string text)
        {
            return text.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0 ? text + ".0" : text;
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        private static void ReadFields(JsonElement json, object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
                if (Allowed(f.FieldType) && json.TryGetProperty(f.Name, out JsonElement v) && TryRead(v, f.FieldType, f.GetValue(target), depth + 1, out object value))
                    f.SetValue(target, value);
        }

        private static bool TryRead(JsonElement v, Type type, object existing, int depth, out object value)
        {
            value = null;
            switch (v.ValueKind)
            {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return false;
            }
            if (type == typeof(string))
            {
                value = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                return true;
            }
            if (type == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False)
                    value = v.GetBoolean();
                else if (v.ValueKind == JsonValueKind.Number)
                    value = v.GetDouble() != 0;
                else if (v.ValueKind == JsonValueKind.String && bool.TryParse(v.GetString(), out bool b))
                    value = b;
                return value != null;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                double number;
                if (v.ValueKind == JsonValueKind.Number)
                    number = v.GetDouble();
                else if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed))
                    number = parsed;
                else
                    return false;
                try
                {
                    if (type == typeof(float))
                        value = (float)number;
                    else if (type == typeof(double))
                        value = number;
                    else if (type.IsEnum)
                        value = Enum.ToObject(type, (long)number);
                    else if (type == typeof(char))
                        value = (char)(int)number;
                    else if (v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out long whole))
                        value = Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
                    else
                        value = Convert.ChangeType((long)number, type, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
            if (type.IsArray || SerializedFields.IsList(type))
            {
                if (v.ValueKind != JsonValueKind.Array)
                    return false;
                Type element = SerializedFields.ElementType(type);
                IList items = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
                foreach (JsonElement item in v.EnumerateArray())
                    items.Add(TryRead(item, element, null, depth + 1, out object x) ? x : (element.IsValueType ? Activator.CreateInstance(element) : null));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    items.CopyTo(array, 0);
                    value = array;
                }
                else
                    value = items;
                return true;
            }
            if (v.ValueKind != JsonValueKind.Object || depth > SerializedFields.MaxDepth)
                return false;
            value = existing ?? SerializedFields.New(type);
            ReadFields(v, value, depth);
            return true;
        }
    }
}
