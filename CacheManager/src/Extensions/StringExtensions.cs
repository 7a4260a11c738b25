/*
 * Parses JSON text into a reference type with the given Newtonsoft settings; Cache<T> uses it to
 * read values back.
 */
using Newtonsoft.Json;

namespace CacheManager.Extensions
{
    internal static class StringExtensions
    { 
        public static T GetObject<T>(this string json, JsonSerializerSettings serializerSettings) where T : class
        {
            return JsonConvert.DeserializeObject<T>(json, serializerSettings);
        }
    }
}
