/*
 * String-keyed cache split into named regions; the queues use one region per queue and tick-count
 * strings as keys.
 */
using System;
using System.Collections.Generic;

namespace CacheManager
{
    public interface ICache
    {
        void Clear();
        void Clear(string region);
        void Remove(string key, string region);

        IEnumerable<string> GetKeys(string region);
        /// <summary>
        /// The queues deserialize each returned value as JSON and skip blank ones, so Set&lt;T&gt;
        /// entries must read back as JSON.
        /// </summary>
        IDictionary<string, string> GetAll(string region);
        IDictionary<string, T> GetAll<T>(string region) where T : class;

        string Get(string key, string region);
        T Get<T>(string key, string region) where T : class;

        void Set(string key, string value, string region, DateTimeOffset absoluteExpiration);
        void Set<T>(string key, T value, string region, DateTimeOffset absoluteExpiration) where T : class;

        bool Contains(string key, string region);
    }
}
