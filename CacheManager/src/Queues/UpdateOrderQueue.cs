/*
 * Queue of order updates kept in the Update_Order_Queue region.
 */
using CacheManager.Queues.Models;

namespace CacheManager.Queues
{
    public class UpdateOrderQueue : CachedQueue<UpdateOrderModel>, IUpdateOrderQueue
    {
        public UpdateOrderQueue() : base(CacheRegionsLibrary.UpdateOrderQueueCache)
        {

        }

        public void Enqueue(int revision, UpdateOrderModel item)
        {
            // The revision becomes the key, so lower revisions dequeue first and a repeated
            // revision replaces the earlier item.
            this.Enqueue(item, revision);
        }
    }
}
