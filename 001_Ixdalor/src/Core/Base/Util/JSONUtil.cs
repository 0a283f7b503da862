using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// JSON text to and from the plain collections the SDK reads with DicUtil: objects become
    /// Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long. Json.NET does
    /// the parsing and writing.
    /// </summary>
    public class JSONUtil
    {
        private static readonly JsonSerializerSettings readSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Null or empty text, and JSON whose top is not an object, give null; malformed JSON
        /// throws.
        /// </summary>
        public static Dictionary<string, object> Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            JToken token = JsonConvert.DeserializeObject<JToken>(json, readSettings);
            return ToPlain(token) as Dictionary<string, object>;
        }

        private static object ToPlain(JToken token)
        {
            if (token == null)
            {
                return null;
            }
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dic[property.Name] = ToPlain(property.Value);
                    }
                    return dic;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
