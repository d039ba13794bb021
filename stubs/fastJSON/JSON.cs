// Stand-in for the fastJSON library, which no package registry here serves. It holds only the
// members that Sytatix.JsonUtils calls, and hands the work on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fastJSON
{
    public class JSONParamters
    {
        public bool UseFastGuid = true;
        public bool UseOptimizedDatasetSchema = true;
        public bool SerializeNullValues = true;
        public bool UsingGlobalTypes = true;
        public bool UseExtensions = true;
    }

    public class JSON
    {
        public static readonly JSON Instance = new JSON();

        public JSONParamters Parameters = new JSONParamters();

        public string ToJSON(object obj)
        {
            return ToJSON(obj, Parameters);
        }

        public string ToJSON(object obj, JSONParamters param)
        {
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = param.SerializeNullValues ? NullValueHandling.Include : NullValueHandling.Ignore
            };
            return JsonConvert.SerializeObject(obj, Formatting.None, settings);
        }

        public string Beautify(string input)
        {
            return Read(input).ToString(Formatting.Indented);
        }

        // Objects come back as Dictionary<string, object>, arrays as List<object>.
        public object Parse(string json)
        {
            return ToPlain(Read(json));
        }

        public T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        // Strings stay strings: no date is read out of them.
        static JToken Read(string json)
        {
            return JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });
        }

        static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject) token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array:
                    return token.Select(ToPlain).ToList();
                default:
                    return ((JValue) token).Value;
            }
        }
    }
}
