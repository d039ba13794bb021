/*
 * Wraps one shared fastJSON instance in static helpers for serializing, pretty-printing and
 * parsing. The static constructor sets the shared default parameters that the single-argument
 * ToJson uses. The JsonOptions overload builds fresh parameters per call, so only null handling
 * varies. Parsing yields fastJSON's dictionary form, or a typed object through ToObject.
 */
using System.Collections.Generic;

namespace Sytatix {
    using global::fastJSON;

    public static class JsonUtils
    {
        static readonly fastJSON.JSON Json = fastJSON.JSON.Instance;
        static JsonUtils()
        {
            Json.Parameters.UseFastGuid = false;
            Json.Parameters.UseOptimizedDatasetSchema = false;
            Json.Parameters.SerializeNullValues = true;
            Json.Parameters.UsingGlobalTypes = false;
            Json.Parameters.UseExtensions = false;
        }

        public static string ToJson(object o, JsonOptions jo)
        {
            fastJSON.JSONParamters p = new JSONParamters {
                SerializeNullValues = jo.SerializeNulls,
                UsingGlobalTypes = false,
                UseExtensions=false
            };

            return Json.ToJSON(o, p);
        }

        public static string ToJson(object o)
        {
            return Json.ToJSON(o);
        }
        
        public static string ToPrettyJson(object o)
        {
            return Json.Beautify(ToJson(o));
        }

        public static string ToPrettyJson(object o, JsonOptions jo)
        {
            return Json.Beautify(ToJson(o, jo));
        }

        public static Dictionary<string, object> ToDictionary(string json)
        {
            return (Dictionary<string, object>)Json.Parse(json);
        }

        /// <summary>
        /// Reads an object keyed "0", "1", "2" and so on into a string array sized by the key
        /// count. For example, {"0":"a","2":"c"} has two keys, so only indices 0 and 1 are filled,
        /// giving ["a", ""]. Non-string values fail the cast.
        /// </summary>
        public static string[] ToArray(string json)
        {
            Dictionary<string, object> d = (Dictionary<string, object>)Json.Parse(json);
            
            int len = d.Count;
            var ret = new string[len];
            
            for (int x = 0; x < len; x++)
            {
                var key = string.Format("{0}", x);
                
                if (d.ContainsKey(key))
                {
                    ret[x] = (string)d[key];
                }
                else
                {
                    ret[x] = "";
                }
            }

            return ret;
        }

        public static T ToObject<T>(string json) {
            return Json.ToObject<T>(json);
        }
    }

    // Wraps the options we need for the encoder/decoder
    public class JsonOptions
    {
        public bool SerializeNulls { get; set; }
    }
}
