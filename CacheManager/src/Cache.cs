/*
 * Stores strings, and objects turned into JSON text, in a file-backed cache, grouped by region.
 * The folder is a "plugin-cache" subfolder of the plugin's data storage directory. Every member
 * gets its FileCache from GetFileCahe, which builds a new instance each time, so no cache object
 * is kept between calls. The typed overloads serialize with Newtonsoft.Json on Set and parse JSON
 * on Get, and the clear, remove and set calls log the cache directory they touched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using LogManager;
using NinjectKernel;
using Resto.Front.Api;
using Newtonsoft.Json;

namespace CacheManager
{
    internal class Cache : ICache
    {
        /// <summary>
        /// Appended to the data storage directory; changing it points the cache at a different
        /// folder, and entries in the old folder are no longer read.
        /// </summary>
        private const string CacheFolderName = "plugin-cache";

        private readonly ILogger Logger;

        /// <summary>
        /// Resolved from the plugin DI container on every access instead of being held in a field.
        /// </summary>
        private IPluginIntegrationService IntegrationService => PluginDIController.Get<IPluginIntegrationService>();

        public Cache()
        {
            Logger = LogDIController.GetLogger(nameof(Cache));
        }

        /// <inheritdoc />
        public void Clear()
        {
            var cache = GetFileCahe;
            // Unlike the overload below, no region is passed here.
            cache.Clear();

            Logger.Info($"Call {nameof(Clear)}" +
                        $"\n{nameof(FileCache.CacheDir)}:{cache.CacheDir}");
        }

        /// <inheritdoc />
        public void Clear(string region)
        {
            var cache = GetFileCahe;

            // Only the named region is passed to Flush.
            cache.Flush(region);

            Logger.Info($"Call {nameof(Clear)}" +
                        $"\n{nameof(FileCache.CacheDir)}:{cache.CacheDir}");
        }

        /// <inheritdoc />
        public void Remove(string key, string region)
        {
            var cache = GetFileCahe;
            cache.Remove(key, region);

            Logger.Info($"Call {nameof(Remove)} with {nameof(key)}:{key} {nameof(region)}:{region}" +
                        $"\n{nameof(FileCache.CacheDir)}:{cache.CacheDir}");
        }

        public IEnumerable<string> GetKeys(string region)
        {
            return GetFileCahe.GetKeys(region);
        }

        /// <inheritdoc />
        public IDictionary<string, string> GetAll(string region)
        {
            var keys = GetKeys(region);
            // Values are cast with as string, so an entry that is not a string, or is null,
            // appears with a null value instead of being left out.
            return GetFileCahe.GetValues(keys, region)
                .ToDictionary(i => i.Key, i => i.Value as string);
        }

        public IDictionary<string, T> GetAll<T>(string region) where T : class
        {
            var keys = GetKeys(region);
            // Each value is parsed as JSON, so a region holding a non-JSON string makes the whole
            // call throw. An expired entry reads as null and is left out.
            return GetFileCahe.GetValues(keys, region)
                .Where(i => i.Value != null)
                .ToDictionary(i => i.Key, i => JsonConvert.DeserializeObject<T>(i.Value as string));
        }

        /// <inheritdoc />
        public string Get(string key, string region)
        {
            var fileCache = GetFileCahe;
            var value = fileCache.Get(key, region);

            // A null result stays null; any other stored object comes back as its ToString text.
            return value?.ToString();
        }

        public T Get<T>(string key, string region) where T : class
        {
            var value = Get(key, region);
            // Blank or whitespace-only text counts as absent and never reaches the JSON parser.
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<T>(value);
        }

        /// <inheritdoc />
        public void Set(string key, string value, string region, DateTimeOffset absoluteExpiration)
        {
            var cache = GetFileCahe;
            cache.Set(key, value, absoluteExpiration, region);

            // The full value is written to the log, so large values appear there in full.
            Logger.Info($"Call {nameof(Set)} with {nameof(key)}:{key} {nameof(region)}:{region} {nameof(absoluteExpiration)}:{absoluteExpiration}" +
                        $"\n{nameof(value)}:{value}" +
                        $"\n{nameof(FileCache.CacheDir)}:{cache.CacheDir}");
        }

        public void Set<T>(string key, T value, string region, DateTimeOffset absoluteExpiration) where T : class
        {
            // A null value serializes to the text "null", which Get<T> later parses back to null.
            Set(key, JsonConvert.SerializeObject(value), region, absoluteExpiration);
        }

        /// <inheritdoc />
        public bool Contains(string key, string region)
        {
            return GetFileCahe.Contains(key, region);
        }

        private FileCache GetFileCahe
        {
            get
            {
                var cacheFolder = Path.Combine(IntegrationService.GetDataStorageDirectoryPath(), CacheFolderName);
                var cleanInterval = TimeSpan.FromDays(2);

                // The two-day span is how often the cache clears out expired entries; each entry's
                // own expiry is the absolute expiration that Set passes.
                return new FileCache(cacheFolder, false, cleanInterval);
            }
        }
    }
}
