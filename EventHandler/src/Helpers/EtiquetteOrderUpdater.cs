/*
 * Serializes a front-end order to compact JSON and puts it on the update-order queue taken from
 * the cache container, together with its id, revision, transaction id and local time.
 */
using System;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Orders;
using CacheManager;
using CacheManager.Queues;
using CacheManager.Queues.Models;
using Resto.Front.Api.Data.Common;

namespace EventHandler.Helpers
{
    public static class EtiquetteOrderUpdater
    {
        public static void EtiquetteOrderUpdate(IOrder order, Guid? transactionId)
        {
            // Reference loops in the order graph are skipped instead of raising an error, and null
            // properties are still written into the JSON.
            var serializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.None,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            var updateOrderQueue = CacheDIController.Get<IUpdateOrderQueue>();

            // The queue entry is keyed by the order's revision, and a null transaction id is
            // stored as Guid.Empty.
            updateOrderQueue.Enqueue(order.Revision, new UpdateOrderModel
            {
                OrderJson = JsonConvert.SerializeObject(order, serializerSettings),
                OrderId = order.Id,
                Revision = order.Revision,
                DefaultTransactionId = transactionId ?? Guid.Empty,
                UpdateTime = DateTime.Now
            });
        }
    }
}
