using CacheManager.CachedQueues.Models;

namespace CacheManager.CachedQueues
{
    public class DeliveryCloseCachedQueue : BaseCachedQueue<DeliveryCloseData>, ICachedQueue<DeliveryCloseData>
    {
        /// <summary>
        /// The class name doubles as the cache region, so renaming the class orphans any items
        /// already queued.
        /// </summary>
        public override string ModuleName => nameof(DeliveryCloseCachedQueue);

        /// <summary>
        /// This hides the base Enqueue; the class implements ICachedQueue again so calls through the
        /// interface reach it too. Calls through the base type skip the duplicate check.
        /// </summary>
        public void Enqueue(DeliveryCloseData value)
        {
            // The duplicate check and the insert are separate steps, so two simultaneous calls can
            // both add the same order.
            var contains = Contains(item => item.OrderId == value.OrderId);
            if (!contains)
            {
                base.Enqueue(value);
            }
        }
    }
}
