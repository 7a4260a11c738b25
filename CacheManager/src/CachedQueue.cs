using System;
using System.Collections.Generic;
using System.Linq;


namespace CacheManager
{
    /// <summary>
    /// Queue kept in a cache region; the order is the numeric order of the keys, smallest first.
    /// </summary>
    public class CachedQueue<T> : ICachedQueue<T> where T : class
    {
        /// <summary>
        /// Кэш
        /// </summary>
        private ICache<T> Cache { get; set; }

        public CachedQueue(ICache<T> cache)
        {
            this.Cache = cache;
        }

        /// <summary>
        /// Добавляет элемент в кэш
        /// </summary>
        /// <param name="item"></param>
        /// <param name="key"></param>
        public void Enqueue(T item, long? key = null)
        {
            // Default key is the current local time in ticks; an item enqueued within the same
            // clock step as the one before it gets the next tick, so it does not overwrite it.
            key ??= QueueKeys.Next(DateTime.Now.Ticks);

            this.Cache.Set(key.ToString(), item);
        }

        /// <summary>
        /// Получить первый элемент кэша
        /// </summary>
        public T Peek()
        {
            var cacheItems = this.Cache.GetAll();

            if (!cacheItems.Any())
                return null;

            // Every key must parse as long; a key written any other way makes Peek throw
            // FormatException.
            var cachedItems = cacheItems.Select(item => new { Index = long.Parse(item.Key), Value = item.Value });
            if (cachedItems == null)
                return null;

            var orderedItems = cachedItems.OrderBy(item => item.Index);
            if (orderedItems == null)
                return null;

            return orderedItems.FirstOrDefault().Value;
        }

        /// <summary>
        /// Удалить первый элемент из кэша
        /// </summary>
        public T Dequeue()
        {
            try
            {
                // Dequeue removes the smallest key. Parse errors are FormatException and are not
                // caught by the handler below.
                var keys = this.Cache.GetKeys().Select(key => long.Parse(key));

                if (keys != null && keys.Any())
                {
                    var firstKey = keys.Min();
                    var firstKeyStr = firstKey.ToString();
                    // Peek reads the region again, so an item written between these calls may be
                    // returned while a different key is removed.
                    var firstElement = this.Peek();

                    this.Cache.Remove(firstKeyStr);

                    return firstElement;
                }

                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public bool Contains(Func<T, bool> func)
        {
            return Cache.Contains(func);
        }
    }
}
