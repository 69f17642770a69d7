// Stand-in for the SimpleJSON plugin: a JSON tree (JSONClass, JSONArray, values) with its own small parser.
// A missing key or a JSON null is a node that compares equal to null; numbers keep their text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Parse(text);
    }

    public abstract class JSONNode
    {
        public static JSONNode Parse(string text) => new Parser(text).Run();

        public virtual JSONNode this[string key]
        {
            get => new JSONNull();
            // Setting a key on a node that is not a JSONClass throws here, where SimpleJSON's base
            // indexer setter ignores the value.
            set => throw new InvalidOperationException("Not a JSON object");
        }

        public virtual JSONNode this[int index] => new JSONNull();
        public virtual string Value => null;
        public virtual IEnumerator<JSONNode> GetEnumerator() { yield break; }

        public double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        public int AsInt => (int)AsDouble;
        /// <summary>
        /// Only text that bool.TryParse accepts, such as true or False, can give true; other text
        /// such as 1 gives false here, while SimpleJSON treats any non-empty value that is not a
        /// bool as true.
        /// </summary>
        public bool AsBool => bool.TryParse(Value, out bool b) && b;
        /// <summary>
        /// A node that is not an array gives a new empty JSONArray rather than null as in
        /// SimpleJSON, so comparing AsArray with null is never true.
        /// </summary>
        public JSONArray AsArray => this as JSONArray ?? new JSONArray();

        public static implicit operator string(JSONNode node) => node?.Value;
        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONData(s, true);

        static bool IsNull(object o) => o is null || o is JSONNull;
        public static bool operator ==(JSONNode a, object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object o) => this == o;
        public override int GetHashCode() => this is JSONNull ? 0 : base.GetHashCode();

        internal static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
                sb.Append(c == '"' ? "\\\"" : c == '\\' ? "\\\\" : c == '\n' ? "\\n" : c == '\r' ? "\\r" : c == '\t' ? "\\t"
                    : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            return sb.Append('"').ToString();
        }
    }

    public class JSONClass : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get => items.TryGetValue(key, out JSONNode n) ? n : new JSONNull();
            set => items[key] = value ?? new JSONNull();
        }

        public override IEnumerator<JSONNode> GetEnumerator() => items.Values.GetEnumerator();
        public override string ToString() => "{" + string.Join(",", items.Select(p => Quote(p.Key) + ":" + p.Value.ToString())) + "}";
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> items = new List<JSONNode>();
        public override JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : new JSONNull();
        public override IEnumerator<JSONNode> GetEnumerator() => items.GetEnumerator();
        public override string ToString() => "[" + string.Join(",", items) + "]";
    }

    // A string (quoted) or a number, true or false (kept as their JSON text).
    public class JSONData : JSONNode
    {
        readonly string text;
        internal readonly bool quoted;
        internal JSONData(string text, bool quoted) { this.text = text; this.quoted = quoted; }
        public override string Value => text;
        public override string ToString() => quoted ? Quote(text) : text;
    }

    public class JSONNull : JSONNode
    {
        public override string ToString() => "null";
    }

    class Parser
    {
        readonly string s;
        int i;
        internal Parser(string s) { this.s = s ?? ""; }

        internal JSONNode Run()
        {
            JSONNode n = Value();
            if (Peek() != '\0') throw Error();
            return n;
        }

        Exception Error() => new FormatException("Invalid JSON at " + i);

        char Peek()
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            return i < s.Length ? s[i] : '\0';
        }

        bool More(char end)
        {
            char c = Peek();
            i++;
            if (c == ',') return true;
            if (c == end) return false;
            throw Error();
        }

        JSONNode Value()
        {
            char c = Peek();
            if (c == '{')
            {
                var o = new JSONClass();
                i++;
                if (Peek() == '}') { i++; return o; }
                do
                {
                    string key = Str();
                    if (Peek() != ':') throw Error();
                    i++;
                    o[key] = Value();
                } while (More('}'));
                return o;
            }
            if (c == '[')
            {
                var a = new JSONArray();
                i++;
                if (Peek() == ']') { i++; return a; }
                do a.items.Add(Value()); while (More(']'));
                return a;
            }
            if (c == '"') return new JSONData(Str(), true);
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.')) i++;
            string t = s.Substring(start, i - start);
            if (t == "null") return new JSONNull();
            if (t == "true" || t == "false" || (t.Length > 0 && (char.IsDigit(t[0]) || t[0] == '-')
                && double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                return new JSONData(t, false);
            throw Error();
        }

        string Str()
        {
            if (Peek() != '"') throw Error();
            i++;
            var sb = new StringBuilder();
            while (true)
            {
                if (i >= s.Length) throw Error();
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) throw Error();
                c = s[i++];
                if (c == 'u')
                {
                    if (i + 4 > s.Length) throw Error();
                    sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                    i += 4;
                }
                else sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c == 'r' ? '\r' : c == 'b' ? '\b' : c == 'f' ? '\f' : c);
            }
        }
    }
}
