using System;

namespace CacheManager
{
    /// <summary>
    /// Keys of the persistent queues: local time in ticks, or the last key plus one when the clock
    /// has not moved on since it, so two items never share a key.
    /// </summary>
    internal static class QueueKeys
    {
        private static readonly object KeyLock = new object();

        private static long _lastKey;

        public static long Next(long ticks)
        {
            lock (KeyLock)
                return _lastKey = Math.Max(ticks, _lastKey + 1);
        }
    }
}
