// Stands in for MiniJSON (Json.Deserialize/Serialize over Dictionary<string,object> and List<object>), handing on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                    return ToPlain(JToken.ReadFrom(reader));
            }
            catch (JsonException) { return null; }
        }

        /// <summary>
        /// Newtonsoft writes other objects through their public members, whereas MiniJSON writes an
        /// unknown object as its ToString string.
        /// </summary>
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }

        static object ToPlain(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array: return t.Select(ToPlain).ToList();
                case JTokenType.Integer: return t.Value<long>();
                case JTokenType.Float: return t.Value<double>();
                case JTokenType.Null: return null;
                default: return ((JValue)t).Value;
            }
        }
    }
}
