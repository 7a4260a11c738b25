/*
 * Cuts a raw cache map down to the entries with a non-blank key and a non-blank string value.
 */
using System.Collections.Generic;
using System.Linq;

namespace CacheManager.Extensions
{
    public static class DictionaryExtensions
    {
        public static IDictionary<string, string> WithoutNull(this IDictionary<string, object> value)
        {
            // A value that is not a string fails the as cast and is dropped, so an entry holding a
            // number is left out.
            return value.Where(item => !string.IsNullOrWhiteSpace(item.Key))
                        .Where(item => !string.IsNullOrWhiteSpace(item.Value as string))
                        .ToDictionary(item => item.Key, i => i.Value as string);
        }
    }
}
