// Stand-in replacement for LitJson written for this project: a JSON value tree with the members the game scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    /// <summary>
    /// A JSON value: object (keys kept in insertion order), array, string, int, long, double or bool.
    /// A fresh <c>new JsonData()</c> has no kind yet; it becomes an object when a string key is assigned.
    /// A JSON null is represented by a null reference.
    /// </summary>
    public class JsonData
    {
        private enum Kind { None, Object, Array, String, Int, Long, Double, Boolean }

        private Kind kind;
        private OrderedDictionary<string, JsonData> members;
        private List<JsonData> items;
        private object scalar;

        public JsonData()
        {
            kind = Kind.None;
        }

        private JsonData(Kind kind, object scalar)
        {
            this.kind = kind;
            this.scalar = scalar;
        }

        /// <summary>Number of members of an object or items of an array; 0 for a fresh JsonData.</summary>
        public int Count
        {
            get
            {
                switch (kind)
                {
                    // A fresh instance counts 0 in this stub, whereas LitJson throws
                    // InvalidOperationException because it is not yet an object or an array.
                    case Kind.None: return 0;
                    case Kind.Object: return members.Count;
                    case Kind.Array: return items.Count;
                    default: throw new InvalidOperationException("Count is not available on a JSON " + kind + ".");
                }
            }
        }

        /// <summary>Object member by key. Reading a missing key throws KeyNotFoundException.</summary>
        public JsonData this[string key]
        {
            get
            {
                RequireObject(false);
                return members[key];
            }
            set
            {
                RequireObject(true);
                members[key] = value;
            }
        }

        /// <summary>Array item by index, or for an object the value at that position in insertion order.</summary>
        public JsonData this[int index]
        {
            get
            {
                if (kind == Kind.Object)
                    return members.GetAt(index).Value;
                if (kind == Kind.Array)
                    return items[index];
                throw new InvalidOperationException("A JSON " + kind + " cannot be indexed by position.");
            }
            set
            {
                if (kind == Kind.Object)
                    members.SetAt(index, value);
                else if (kind == Kind.Array)
                    items[index] = value;
                else
                    throw new InvalidOperationException("A JSON " + kind + " cannot be indexed by position.");
            }
        }

        /// <summary>True if this is an object that has the given key.</summary>
        public bool Contains(string key)
        {
            return kind == Kind.Object && members.ContainsKey(key);
        }

        /// <summary>A string gives its own text, a number or bool its JSON text, an object or array its JSON.</summary>
        public override string ToString()
        {
            switch (kind)
            {
                // A fresh instance gives an empty string in this stub, whereas LitJson returns
                // "Uninitialized JsonData".
                case Kind.None: return string.Empty;
                case Kind.String: return (string)scalar;
                case Kind.Int: return ((int)scalar).ToString(CultureInfo.InvariantCulture);
                case Kind.Long: return ((long)scalar).ToString(CultureInfo.InvariantCulture);
                case Kind.Double: return ((double)scalar).ToString(CultureInfo.InvariantCulture);
                // The stub gives lowercase "true" and "false", whereas LitJson returns
                // bool.ToString(), which gives "True" and "False".
                case Kind.Boolean: return (bool)scalar ? "true" : "false";
                // An object or array gives its JSON text in this stub, whereas LitJson returns
                // "JsonData object" or "JsonData array".
                default: return ToJson();
            }
        }

        /// <summary>Writes this value as compact JSON text.</summary>
        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            Write(this, sb);
            return sb.ToString();
        }

        public static implicit operator JsonData(int value) { return new JsonData(Kind.Int, value); }
        public static implicit operator JsonData(long value) { return new JsonData(Kind.Long, value); }
        public static implicit operator JsonData(double value) { return new JsonData(Kind.Double, value); }
        public static implicit operator JsonData(bool value) { return new JsonData(Kind.Boolean, value); }

        public static implicit operator JsonData(string value)
        {
            // A null string becomes a null reference in this stub, whereas LitJson wraps it in a
            // string-kind JsonData.
            return value == null ? null : new JsonData(Kind.String, value);
        }

        public static explicit operator int(JsonData data)
        {
            CheckKind(data, "int", Kind.Int);
            return (int)data.scalar;
        }

        public static explicit operator long(JsonData data)
        {
            CheckKind(data, "long", Kind.Int, Kind.Long);
            return Convert.ToInt64(data.scalar, CultureInfo.InvariantCulture);
        }

        public static explicit operator double(JsonData data)
        {
            CheckKind(data, "double", Kind.Int, Kind.Long, Kind.Double);
            return Convert.ToDouble(data.scalar, CultureInfo.InvariantCulture);
        }

        public static explicit operator bool(JsonData data)
        {
            CheckKind(data, "bool", Kind.Boolean);
            return (bool)data.scalar;
        }

        public static explicit operator string(JsonData data)
        {
            if (data == null)
                return null;
            CheckKind(data, "string", Kind.String);
            return (string)data.scalar;
        }

        /// <summary>Builds a JsonData tree from a parsed System.Text.Json element (used by JsonMapper).</summary>
        internal static JsonData FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonData obj = new JsonData();
                    obj.RequireObject(true);
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj.members[property.Name] = FromElement(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    JsonData array = new JsonData(Kind.Array, null);
                    array.items = new List<JsonData>();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.items.Add(FromElement(item));
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    string raw = element.GetRawText();
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    {
                        int i;
                        if (int.TryParse(raw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
                            return i;
                        long l;
                        if (long.TryParse(raw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                            return l;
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

        private void RequireObject(bool convertIfNone)
        {
            if (kind == Kind.None && convertIfNone)
            {
                kind = Kind.Object;
                members = new OrderedDictionary<string, JsonData>();
            }
            if (kind != Kind.Object)
                throw new InvalidOperationException("A JSON " + kind + " cannot be indexed by key.");
        }

        private static void CheckKind(JsonData data, string target, params Kind[] allowed)
        {
            if (data == null)
                throw new InvalidCastException("Cannot convert a JSON null to " + target + ".");
            if (Array.IndexOf(allowed, data.kind) < 0)
                throw new InvalidCastException("Cannot convert a JSON " + data.kind + " to " + target + ".");
        }

        private static void Write(JsonData data, StringBuilder sb)
        {
            if (data == null || data.kind == Kind.None)
            {
                sb.Append("null");
                return;
            }
            switch (data.kind)
            {
                case Kind.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (KeyValuePair<string, JsonData> pair in data.members)
                    {
                        if (!first)
                            sb.Append(',');
                        first = false;
                        WriteString(pair.Key, sb);
                        sb.Append(':');
                        Write(pair.Value, sb);
                    }
                    sb.Append('}');
                    break;
                case Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < data.items.Count; i++)
                    {
                        if (i > 0)
                            sb.Append(',');
                        Write(data.items[i], sb);
                    }
                    sb.Append(']');
                    break;
                case Kind.String:
                    WriteString((string)data.scalar, sb);
                    break;
                case Kind.Double:
                    double d = (double)data.scalar;
                    if (double.IsNaN(d) || double.IsInfinity(d))
                    {
                        sb.Append("null");
                        break;
                    }
                    string text = d.ToString(CultureInfo.InvariantCulture);
                    sb.Append(text);
                    // Keep a whole double recognisable as a double when the JSON is read back.
                    if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
                        sb.Append(".0");
                    break;
                default:
                    sb.Append(data.ToString());
                    break;
            }
        }

        private static void WriteString(string s, StringBuilder sb)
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
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
