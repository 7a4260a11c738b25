/*
 * Serializes a non-null object to JSON with optional Newtonsoft settings; a null value throws
 * ArgumentNullException instead of giving "null".
 */
using Newtonsoft.Json;
using System;

namespace CacheManager.Extensions
{
    public static class ObjectExtensions
    { 
        public static string GetJson(this object value, JsonSerializerSettings serializerSettings = null)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            return JsonConvert.SerializeObject(value, serializerSettings);
        }
    }
}
