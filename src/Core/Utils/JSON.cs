/*
 * Turns values into JSON text and back. Decoding builds plain objects: Hashtable for objects,
 * ArrayList for arrays, and the raw value otherwise, with integers read as long.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core.Utils
{
    public static class JSON
    {
        public static string JsonEncode(object json)
        {
            return JsonConvert.SerializeObject(json);
        }

        public static object JsonDecode(string json)
        {
            try
            {
                // Turning off date parsing keeps date-like strings as strings instead of DateTime
                // values.
                return ToPlain(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
            }
            catch (JsonException)
            {
                // Malformed JSON gives null instead of an exception, and callers fall back to
                // their defaults.
                return null;
            }
        }

        static object ToPlain(JToken token)
        {
            if (token is JObject obj)
            {
                Hashtable table = new Hashtable();
                foreach (JProperty property in obj.Properties())
                {
                    table[property.Name] = ToPlain(property.Value);
                }
                return table;
            }
            if (token is JArray array)
            {
                return new ArrayList(array.Select(ToPlain).ToArray());
            }
            return ((JValue)token).Value;
        }
    }
}
