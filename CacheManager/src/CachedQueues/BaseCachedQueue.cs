using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace CacheManager.CachedQueues
{
    public abstract class BaseCachedQueue<T> : ICachedQueue<T> where T : class
    {
        public abstract string ModuleName { get;}

        private ICache Cache => CacheDIController.Get<ICache>();

        public virtual void Enqueue(T item)
        {
            // Keys are the current local time in ticks, so ordering by the numeric key gives
            // arrival order. An item enqueued within the same clock step as the one before it
            // gets the next tick, so it does not overwrite the earlier one.
            var dateTimeNow = DateTime.Now;
            var dateTicks = QueueKeys.Next(dateTimeNow.Ticks).ToString();
            // Entries expire two days after enqueue, so items never dequeued disappear from the
            // queue silently.
            var dateTimeNowWith2Days = dateTimeNow.AddDays(2);

            Cache.Set(dateTicks, item, ModuleName, dateTimeNowWith2Days);
        }

        public T Peek()
        {
            // On an empty region FirstOrDefault yields a default tuple, so Peek returns null.
            return Cache.GetAll(ModuleName)
                        .Where(item => !string.IsNullOrWhiteSpace(item.Value))
                        .Select(item => (Int64.Parse(item.Key), JsonConvert.DeserializeObject<T>(item.Value)))
                        .OrderBy(item => item.Item1)
                        .FirstOrDefault().Item2;
        }

        public T Dequeue()
        {
            try
            {
                // Every key in the region must parse as Int64; a non-numeric key throws
                // FormatException, which the catch below does not handle.
                var keysInt64 = Cache.GetKeys(ModuleName).Select(key => Int64.Parse(key));
                if (keysInt64 != null && keysInt64.Any())
                {
                    var minKeyInt64 = keysInt64.Min();
                    var minKey = minKeyInt64.ToString();
                    var res = Peek();

                    // Peek and removal of the smallest key are separate reads, so concurrent
                    // enqueue or dequeue between them is not guarded.
                    Cache.Remove(minKey, ModuleName);

                    return res;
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
            return Cache.GetAll(ModuleName)
                        .Where(item => !string.IsNullOrWhiteSpace(item.Value))
                        .Select(item => JsonConvert.DeserializeObject<T>(item.Value))
                        .Any(func);
        }
    }
}
