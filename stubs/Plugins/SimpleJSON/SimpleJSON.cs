// Stands in for SimpleJSON (JSONNode, JSONObject, JSON.Parse), handing on to Newtonsoft.Json's JToken.
// A missing key yields a node that equals null, as SimpleJSON's lazy creator does.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        bool IsNull { get { return token == null || token.Type == JTokenType.Null; } }

        public JSONNode this[string key]
        {
            get { return new JSONNode((token as JObject)?[key]); }
            // Assigning through a node that is not an object does nothing here, whereas in
            // SimpleJSON an array appends the value and a missing-key node creates itself in its
            // parent.
            set { if (token is JObject o) o[key] = value?.token ?? JValue.CreateNull(); }
        }

        public string Value
        {
            get
            {
                if (token is JValue v && v.Value != null)
                    return v.Value is bool b ? (b ? "true" : "false") : System.Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                return token != null && token.Type == JTokenType.Null ? "null" : "";
            }
        }

        public int AsInt
        {
            get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0; }
        }

        public bool AsBool
        {
            get { bool b; return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value); }
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            if (token is JObject o)
                return o.Properties().Select(p => new KeyValuePair<string, JSONNode>(p.Name, new JSONNode(p.Value))).ToList().GetEnumerator();
            if (token is JArray a)
                return a.Select(t => new KeyValuePair<string, JSONNode>(string.Empty, new JSONNode(t))).ToList().GetEnumerator();
            return Enumerable.Empty<KeyValuePair<string, JSONNode>>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public static implicit operator JSONNode(string s) { return new JSONNode(s == null ? JValue.CreateNull() : new JValue(s)); }
        public static implicit operator JSONNode(int n) { return new JSONNode(new JValue(n)); }
        public static implicit operator JSONNode(bool b) { return new JSONNode(new JValue(b)); }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            bool bNull = ReferenceEquals(b, null) || (b is JSONNode n && n.IsNull);
            if (aNull && bNull) return true;
            return !aNull && a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JObject()) { }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                    return new JSONNode(JToken.ReadFrom(reader));
            }
            catch (JsonException) { return null; }
        }
    }
}
