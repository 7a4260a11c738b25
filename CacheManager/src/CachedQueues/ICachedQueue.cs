/*
 * Queue contract; implementations keep each queue in its own cache region.
 */
using System;

namespace CacheManager.CachedQueues
{
    public interface ICachedQueue<T> where T: class
    {
        bool Contains(Func<T, bool> func);

        T Dequeue();

        void Enqueue(T item);

        T Peek();
    }
}
