// Stands in for the SimpleJSON library: a JSON tree that parses and writes JSON text, with lazy creation of missing keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType
    {
        Array, Object, String, Number, NullValue, Boolean, None
    }

    public abstract class JSONNode
    {
        public abstract JSONNodeType Tag { get; }

        /// <summary>
        /// On a node that is neither array nor object, reading by index or key gives a lazy
        /// creator, which still compares equal to null. SimpleJSON's base indexers return null
        /// instead, so a chain such as a string node's ["a"]["b"] reads on here where SimpleJSON
        /// would throw.
        /// </summary>
        public virtual JSONNode this[int index]
        {
            get => new JSONLazyCreator(this);
            set { }
        }

        public virtual JSONNode this[string key]
        {
            get => new JSONLazyCreator(this, key);
            set { }
        }

        public virtual string Value
        {
            get => "";
            set { }
        }

        public virtual int Count => 0;
        public bool IsNumber => Tag == JSONNodeType.Number;
        public virtual IEnumerable<JSONNode> Children => Array.Empty<JSONNode>();
        public virtual IEnumerable<string> Keys => Array.Empty<string>();

        public IEnumerator<JSONNode> GetEnumerator() => Children.GetEnumerator();

        public virtual void Add(string key, JSONNode item)
        {
        }

        public void Add(JSONNode item) => Add(null, item);

        public virtual double AsDouble
        {
            get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0.0;
            set => SetNumber(value);
        }

        public int AsInt
        {
            get => (int)AsDouble;
            set => SetNumber(value);
        }

        public float AsFloat
        {
            get => (float)AsDouble;
            set => SetNumber(value);
        }

        public virtual bool AsBool
        {
            // A Value that is neither true nor false counts as true only when its number is
            // non-zero, so "0" and "abc" give false. SimpleJSON returns true for any non-empty
            // Value.
            get => bool.TryParse(Value, out bool b) ? b : AsDouble != 0.0;
            set => Value = value ? "true" : "false";
        }

        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONObject AsObject => this as JSONObject;

        protected virtual void SetNumber(double number) => Value = JSONNumber.Format(number);

        internal abstract void WriteTo(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Writes JSON text as UTF-8 without a byte order mark, whereas SimpleJSON's SaveToFile
        /// writes its binary format, so files from one do not load in the other.
        /// </summary>
        public void SaveToFile(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// Reads JSON text, the counterpart of SaveToFile here, whereas SimpleJSON's LoadFromFile
        /// reads its binary format.
        /// </summary>
        public static JSONNode LoadFromFile(string path) => Parse(File.ReadAllText(path, Encoding.UTF8));

        /// <summary>
        /// Parsing is strict: unquoted words, for one, throw FormatException here, while
        /// SimpleJSON's parser takes such input as values.
        /// </summary>
        public static JSONNode Parse(string json) => new JSONParser(json).ParseDocument();

        internal static bool IsNullLike(object node) => node is null || node is JSONNull || node is JSONLazyCreator;

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = IsNullLike(a);
            bool bNull = IsNullLike(b);
            return aNull || bNull ? aNull && bNull : a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => base.GetHashCode();

        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONString(s);
        public static implicit operator JSONNode(int n) => new JSONNumber(n);
        public static implicit operator JSONNode(float n) => new JSONNumber(n);
        public static implicit operator JSONNode(double n) => new JSONNumber(n);
        public static implicit operator JSONNode(bool b) => new JSONBool(b);

        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        public static implicit operator int(JSONNode d) => d == null ? 0 : d.AsInt;
        public static implicit operator float(JSONNode d) => d == null ? 0f : d.AsFloat;
        public static implicit operator double(JSONNode d) => d == null ? 0.0 : d.AsDouble;
        public static implicit operator bool(JSONNode d) => d == null ? false : d.AsBool;

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                int k = "\"\\\b\f\n\r\t".IndexOf(c);
                if (k >= 0)
                {
                    sb.Append('\\').Append("\"\\bfnrt"[k]);
                }
                else if (c < ' ')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                }
                else
                {
                    sb.Append(c);
                }
            }
            sb.Append('"');
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) => JSONNode.Parse(json);
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNodeType Tag => JSONNodeType.Array;
        public override int Count => items.Count;
        public override IEnumerable<JSONNode> Children => items;

        public override JSONNode this[int index]
        {
            get => index >= 0 && index < items.Count ? items[index] : new JSONLazyCreator(this);
            set
            {
                if (index >= 0 && index < items.Count)
                {
                    items[index] = value ?? new JSONNull();
                }
                else
                {
                    Add(value);
                }
            }
        }

        public override JSONNode this[string key]
        {
            get => new JSONLazyCreator(this);
            set => Add(value);
        }

        public override void Add(string key, JSONNode item) => items.Add(item ?? new JSONNull());

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                items[i].WriteTo(sb.Append(i > 0 ? "," : ""));
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();
        private readonly List<string> order = new List<string>();

        public override JSONNodeType Tag => JSONNodeType.Object;
        public override int Count => order.Count;
        public override IEnumerable<string> Keys => order.ToArray();
        public override IEnumerable<JSONNode> Children => order.ConvertAll(k => values[k]);

        public override JSONNode this[string key]
        {
            get => key != null && values.TryGetValue(key, out JSONNode node) ? node : new JSONLazyCreator(this, key);
            set => Add(key, value);
        }

        /// <summary>
        /// An index past the end reads as a lazy creator, and a write there adds a new entry under
        /// a generated key. SimpleJSON's object returns null for such an index and ignores the
        /// write.
        /// </summary>
        public override JSONNode this[int index]
        {
            get => index >= 0 && index < order.Count ? values[order[index]] : new JSONLazyCreator(this);
            set => Add(index >= 0 && index < order.Count ? order[index] : null, value);
        }

        public override void Add(string key, JSONNode item)
        {
            key = key ?? Guid.NewGuid().ToString("N");
            if (!values.ContainsKey(key))
            {
                order.Add(key);
            }
            values[key] = item ?? new JSONNull();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < order.Count; i++)
            {
                WriteString(sb.Append(i > 0 ? "," : ""), order[i]);
                values[order[i]].WriteTo(sb.Append(':'));
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        private string data;

        public JSONString(string value) => data = value ?? "";

        public override JSONNodeType Tag => JSONNodeType.String;

        public override string Value
        {
            get => data;
            set => data = value ?? "";
        }

        public override bool Equals(object obj) => obj is string s ? data == s : obj is JSONString n && data == n.data;
        public override int GetHashCode() => data.GetHashCode();
        internal override void WriteTo(StringBuilder sb) => WriteString(sb, data);
    }

    public class JSONNumber : JSONNode
    {
        private double data;

        public JSONNumber(double value) => data = value;

        public override JSONNodeType Tag => JSONNodeType.Number;

        public override string Value
        {
            get => Format(data);
            set => data = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : data;
        }

        public override double AsDouble
        {
            get => data;
            set => data = value;
        }

        protected override void SetNumber(double number) => data = number;

        internal static string Format(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return "null";
            }
            if (Math.Floor(value) == value && Math.Abs(value) < 1e15)
            {
                return ((long)value).ToString(CultureInfo.InvariantCulture);
            }
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            if (obj is JSONNumber n)
            {
                return data == n.data;
            }
            TypeCode code = obj == null ? TypeCode.Empty : Type.GetTypeCode(obj.GetType());
            return code >= TypeCode.SByte && code <= TypeCode.Decimal && data == Convert.ToDouble(obj, CultureInfo.InvariantCulture);
        }

        public override int GetHashCode() => data.GetHashCode();
        internal override void WriteTo(StringBuilder sb) => sb.Append(Format(data));
    }

    public class JSONBool : JSONNode
    {
        private bool data;

        public JSONBool(bool value) => data = value;

        public override JSONNodeType Tag => JSONNodeType.Boolean;

        public override string Value
        {
            get => data ? "true" : "false";
            set => data = bool.TryParse(value, out bool b) ? b : data;
        }

        public override double AsDouble
        {
            get => data ? 1.0 : 0.0;
            set => data = value != 0.0;
        }

        public override bool Equals(object obj) => obj is JSONBool n ? data == n.data : obj is bool b && data == b;
        public override int GetHashCode() => data.GetHashCode();
        internal override void WriteTo(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag => JSONNodeType.NullValue;
        public override string Value => "null";
        public override bool AsBool => false;
        public override bool Equals(object obj) => IsNullLike(obj);
        public override int GetHashCode() => 0;
        internal override void WriteTo(StringBuilder sb) => sb.Append("null");
    }

    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONNode created;

        public JSONLazyCreator(JSONNode parent, string key = null) => (this.parent, this.key) = (parent, key);

        public override JSONNodeType Tag => JSONNodeType.None;

        private T Set<T>(T node) where T : JSONNode
        {
            parent.Add(key, node);
            created = node;
            return node;
        }

        private T Container<T>() where T : JSONNode, new() => created is T existing ? existing : Set(new T());

        public override JSONNode this[int index]
        {
            get => new JSONLazyCreator(this);
            set => Container<JSONArray>().Add(value);
        }

        public override JSONNode this[string name]
        {
            get => new JSONLazyCreator(this, name);
            set => Container<JSONObject>().Add(name, value);
        }

        public override string Value
        {
            get => "";
            set => Set(new JSONString(value));
        }

        public override void Add(string name, JSONNode item)
        {
            (name == null ? (JSONNode)Container<JSONArray>() : Container<JSONObject>()).Add(name, item);
        }

        public override JSONArray AsArray => Container<JSONArray>();
        public override JSONObject AsObject => Container<JSONObject>();

        public override bool AsBool
        {
            get => false;
            set => Set(new JSONBool(value));
        }

        protected override void SetNumber(double number) => Set(new JSONNumber(number));
        public override bool Equals(object obj) => IsNullLike(obj);
        public override int GetHashCode() => 0;

        /// <summary>
        /// A lazy creator that was never assigned writes nothing, so its ToString gives an empty
        /// string, where SimpleJSON writes null.
        /// </summary>
        internal override void WriteTo(StringBuilder sb)
        {
        }
    }

    internal class JSONParser
    {
        private readonly string text;
        private int pos;

        public JSONParser(string text) => this.text = text ?? throw new ArgumentNullException(nameof(text));

        public JSONNode ParseDocument()
        {
            JSONNode node = ParseValue();
            SkipWhitespace();
            return pos == text.Length ? node : throw Error("Unexpected text after the JSON value");
        }

        private FormatException Error(string message) => new FormatException("Invalid JSON: " + message + " at position " + pos + ".");

        private void SkipWhitespace()
        {
            while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r' || text[pos] == '\uFEFF'))
            {
                pos++;
            }
        }

        private bool TryConsume(char c)
        {
            SkipWhitespace();
            if (pos < text.Length && text[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        private void Expect(char c)
        {
            if (!TryConsume(c))
            {
                throw Error("expected '" + c + "'");
            }
        }

        private bool ConsumeWord(string word)
        {
            bool match = string.CompareOrdinal(text, pos, word, 0, word.Length) == 0;
            pos += match ? word.Length : 0;
            return match;
        }

        private JSONNode ParseValue()
        {
            SkipWhitespace();
            char c = pos < text.Length ? text[pos] : throw Error("unexpected end");
            if (c == '{')
            {
                pos++;
                var obj = new JSONObject();
                if (!TryConsume('}'))
                {
                    do
                    {
                        SkipWhitespace();
                        string key = pos < text.Length && text[pos] == '"' ? ParseString() : throw Error("expected a string key");
                        Expect(':');
                        obj.Add(key, ParseValue());
                    }
                    while (TryConsume(','));
                    Expect('}');
                }
                return obj;
            }
            if (c == '[')
            {
                pos++;
                var array = new JSONArray();
                if (!TryConsume(']'))
                {
                    do
                    {
                        array.Add(ParseValue());
                    }
                    while (TryConsume(','));
                    Expect(']');
                }
                return array;
            }
            if (c == '"')
            {
                return new JSONString(ParseString());
            }
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                return ParseNumber();
            }
            if (ConsumeWord("true") || ConsumeWord("false"))
            {
                return new JSONBool(c == 't');
            }
            if (ConsumeWord("null"))
            {
                return new JSONNull();
            }
            throw Error("unexpected character '" + c + "'");
        }

        private JSONNode ParseNumber()
        {
            int start = pos;
            pos += text[pos] == '-' ? 1 : 0;
            int digits = SkipDigits();
            if (pos < text.Length && text[pos] == '.')
            {
                pos++;
                digits = Math.Min(digits, SkipDigits());
            }
            if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
            {
                pos++;
                pos += pos < text.Length && (text[pos] == '+' || text[pos] == '-') ? 1 : 0;
                digits = Math.Min(digits, SkipDigits());
            }
            if (digits == 0)
            {
                throw Error("malformed number");
            }
            return new JSONNumber(double.Parse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        private int SkipDigits()
        {
            int start = pos;
            while (pos < text.Length && text[pos] >= '0' && text[pos] <= '9')
            {
                pos++;
            }
            return pos - start;
        }

        private string ParseString()
        {
            pos++;
            var sb = new StringBuilder();
            while (true)
            {
                char c = pos < text.Length ? text[pos++] : throw Error("unterminated string");
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = pos < text.Length ? text[pos++] : throw Error("unterminated escape");
                int k = "\"\\/bfnrt".IndexOf(e);
                if (k >= 0)
                {
                    sb.Append("\"\\/\b\f\n\r\t"[k]);
                }
                else if (e == 'u' && pos + 4 <= text.Length && int.TryParse(text.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int code))
                {
                    sb.Append((char)code);
                    pos += 4;
                }
                else
                {
                    throw Error("bad escape '\\" + e + "'");
                }
            }
        }
    }
}
