// Stand-in for the SimpleJSON library: a JSON node tree (objects, arrays, strings, numbers, booleans, null); parsing is handed to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            JsonDocumentOptions options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
            };
            using (JsonDocument document = JsonDocument.Parse(aJSON, options))
            {
                return Build(document.RootElement);
            }
        }

        static JSONNode Build(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj[property.Name] = Build(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(Build(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONString(element.GetString());
                case JsonValueKind.Number:
                    return new JSONNumber(element.GetDouble());
                case JsonValueKind.True:
                    return new JSONBool(true);
                case JsonValueKind.False:
                    return new JSONBool(false);
                default:
                    return new JSONNull();
            }
        }
    }

    public abstract class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        public virtual JSONNode this[int aIndex]
        {
            get { return null; }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return null; }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<string> Keys
        {
            get { return new List<string>(); }
        }

        public virtual double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
        }

        public virtual float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public virtual int AsInt
        {
            get { return (int)AsDouble; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual JSONObject AsObject
        {
            get { return this as JSONObject; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        // Objects give their key/value pairs; arrays give their items with an empty key.
        public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string s)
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

        // A missing key, a missing item and a JSON null all compare equal to null.
        static bool IsNullNode(object o)
        {
            return ReferenceEquals(o, null) || (o is JSONNode && ((JSONNode)o).IsNull);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            bool aNull = IsNullNode(a);
            bool bNull = IsNullNode(b);
            if (aNull && bNull)
                return true;
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static implicit operator string(JSONNode d)
        {
            return (d == null) ? null : d.Value;
        }

        public static implicit operator JSONNode(KeyValuePair<string, JSONNode> aKeyValue)
        {
            return aKeyValue.Value;
        }
    }

    public class JSONObject : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                // A null key reads as a missing key in this stub; the real JSONObject looks the
                // key up in its Dictionary, which throws ArgumentNullException for null.
                if (aKey != null && dict.TryGetValue(aKey, out node))
                    return node;
                return new JSONLazyCreator();
            }
            set
            {
                // A null key is stored under the empty string in this stub, where the real
                // JSONObject passes it to its Dictionary, which throws ArgumentNullException.
                dict[aKey ?? ""] = value ?? new JSONNull();
            }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= dict.Count)
                    return new JSONLazyCreator();
                return dict.GetAt(aIndex).Value;
            }
            set
            {
                if (aIndex >= 0 && aIndex < dict.Count)
                    dict.SetAt(aIndex, value ?? new JSONNull());
            }
        }

        public override int Count
        {
            get { return dict.Count; }
        }

        public override IEnumerable<string> Keys
        {
            get { return new List<string>(dict.Keys); }
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in dict)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= list.Count)
                    return new JSONLazyCreator();
                return list[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= list.Count)
                    list.Add(value ?? new JSONNull());
                else
                    list[aIndex] = value ?? new JSONNull();
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(); }
            set { list.Add(value ?? new JSONNull()); }
        }

        public override int Count
        {
            get { return list.Count; }
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (JSONNode node in list)
                yield return new KeyValuePair<string, JSONNode>(string.Empty, node);
        }

        public virtual void Add(JSONNode aItem)
        {
            list.Add(aItem ?? new JSONNull());
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                list[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        string data;

        public JSONString(string aData)
        {
            data = aData ?? "";
        }

        public override string Value
        {
            get { return data; }
            set { data = value ?? ""; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            WriteString(sb, data);
        }
    }

    public class JSONNumber : JSONNode
    {
        double data;

        public JSONNumber(double aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data.ToString("R", CultureInfo.InvariantCulture); }
            set
            {
                double v;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    data = v;
            }
        }

        public override double AsDouble
        {
            get { return data; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONBool : JSONNode
    {
        bool data;

        public JSONBool(bool aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data ? "true" : "false"; }
            set
            {
                bool v;
                if (bool.TryParse(value, out v))
                    data = v;
            }
        }

        public override double AsDouble
        {
            get { return data ? 1.0 : 0.0; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONNull : JSONNode
    {
        public override string Value
        {
            get { return "null"; }
            set { }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }

    // What a missing key or index reads as: equal to null, empty Value, and further lookups give more of the same.
    internal class JSONLazyCreator : JSONNode
    {
        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(); }
            // Writes through a missing index or key are dropped in this stub. In the real
            // SimpleJSON a lazy creator adds itself to its parent when assigned, so node["a"]["b"]
            // = x builds the missing path. Here the tree is left unchanged.
            set { }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(); }
            set { }
        }

        /// <summary>
        /// This stub gives a new detached array. The real lazy creator also stores the new array in
        /// its parent, so items added to it there reach the tree, and here they never do.
        /// </summary>
        public override JSONArray AsArray
        {
            get { return new JSONArray(); }
        }

        /// <summary>
        /// This stub gives a new detached object, while the real lazy creator also stores it under
        /// the missing key in its parent.
        /// </summary>
        public override JSONObject AsObject
        {
            get { return new JSONObject(); }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
