using CacheManager.CachedQueues.Models;

namespace CacheManager.CachedQueues
{
    public class DeliveryCloseCachedQueue : BaseCachedQueue<DeliveryCloseData>
    {
        /// <summary>
        /// The class name doubles as the cache region, so renaming the class orphans any items
        /// already queued.
        /// </summary>
        public override string ModuleName => nameof(DeliveryCloseCachedQueue);

        /// <summary>
        /// This overrides the base Enqueue, so calls through ICachedQueue or the base type make the
        /// duplicate check too.
        /// </summary>
        public override void Enqueue(DeliveryCloseData value)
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
