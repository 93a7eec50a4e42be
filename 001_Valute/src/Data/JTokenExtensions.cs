using Newtonsoft.Json.Linq;

namespace Valute.Data
{
    public static class JTokenExtensions
    {
        /// <summary>
        /// True when the token is an object holding the key.
        /// </summary>
        public static bool ContainsKey(this JToken token, string key)
        {
            var obj = token as JObject;
            return obj != null && obj.ContainsKey(key);
        }

        public static T Get<T>(this JToken token, string key)
        {
            return token.Value<T>(key);
        }
    }
}
