// Replacement for the SimpleJSON parser: a node tree read with System.Text.Json and written back as JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
    }

    /// <summary>A value (string or number as text), or the base of JSONClass and JSONArray.</summary>
    public class JSONNode
    {
        protected string value = string.Empty;
        bool quoted = true;

        public JSONNode() { }
        public JSONNode(string value) { this.value = value ?? string.Empty; }

        public virtual JSONNode this[int index] { get { return new JSONLazy(this, null); } set { } }
        public virtual JSONNode this[string key] { get { return new JSONLazy(this, key); } set { } }
        public virtual int Count { get { return 0; } }
        public virtual void Add(JSONNode item) { }
        public virtual void Add(string key, JSONNode item) { }

        public virtual string Value { get { return value; } set { SetValue(value, true); } }

        /// <summary>Text is written quoted, numbers bare.</summary>
        internal virtual void SetValue(string text, bool quote) { value = text ?? string.Empty; quoted = quote; }

        public int AsInt
        {
            get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0; }
            set { SetValue(value.ToString(CultureInfo.InvariantCulture), false); }
        }

        public float AsFloat
        {
            get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
        }

        public static implicit operator JSONNode(string s) { return new JSONNode(s); }
        public static implicit operator string(JSONNode node) { return node == null || node is JSONLazy ? null : node.Value; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal virtual void Write(StringBuilder sb)
        {
            if (quoted) WriteString(sb, value);
            else sb.Append(value);
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append(JsonSerializer.Serialize(s, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        public static JSONNode Parse(string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text)) return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, From(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONNode(e.GetString());
                case JsonValueKind.Null:
                    return new JSONNode(string.Empty) { quoted = false, value = "null" };
                default:
                    return new JSONNode(e.GetRawText()) { quoted = false };
            }
        }
    }

    /// <summary>What a missing key or index gives: it reads as empty and stores itself into its parent when set.</summary>
    class JSONLazy : JSONNode
    {
        JSONNode parent;
        string key;
        JSONNode real;

        public JSONLazy(JSONNode parent, string key) { this.parent = parent; this.key = key; }

        JSONNode Real(JSONNode made)
        {
            if (real != null) return real;
            real = made;
            if (key == null) parent.Add(made); else parent[key] = made;
            return made;
        }

        public override string Value { get { return real == null ? string.Empty : real.Value; } }

        internal override void SetValue(string text, bool quote) { (real ?? Real(new JSONNode())).SetValue(text, quote); }

        public override JSONNode this[string k] { get { return real != null ? real[k] : new JSONLazy(Real(new JSONClass()), k); } set { Real(new JSONClass())[k] = value; } }
        public override JSONNode this[int i] { get { return real != null ? real[i] : new JSONLazy(this, null); } set { Real(new JSONArray())[i] = value; } }
        public override void Add(JSONNode item) { Real(new JSONArray()).Add(item); }
        internal override void Write(StringBuilder sb) { if (real == null) sb.Append("null"); else real.Write(sb); }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONLazy(this, null); }
            set { if (index >= 0 && index < list.Count) list[index] = value; else list.Add(value); }
        }

        public override int Count { get { return list.Count; } }
        public override void Add(JSONNode item) { list.Add(item); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); list[i].Write(sb); }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> m in members) if (m.Key == key) return m.Value;
                return new JSONLazy(this, key);
            }
            set
            {
                for (int i = 0; i < members.Count; i++)
                    if (members[i].Key == key) { members[i] = new KeyValuePair<string, JSONNode>(key, value); return; }
                members.Add(new KeyValuePair<string, JSONNode>(key, value));
            }
        }

        /// <summary>
        /// An index set on a JSONClass reaches the empty base setter and is dropped here, while
        /// SimpleJSON replaces the member at that index when it is in range.
        /// </summary>
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < members.Count ? members[index].Value : new JSONLazy(this, null); }
        }

        public override int Count { get { return members.Count; } }
        public override void Add(string key, JSONNode item) { this[key] = item; }
        public override void Add(JSONNode item) { members.Add(new KeyValuePair<string, JSONNode>(string.Empty, item)); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < members.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, members[i].Key);
                sb.Append(':');
                members[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }
}
