/*
 * OrderChangeTests follows a table subscription through the fake server. Subscribing with a table
 * id and a transaction id yields updateOrder messages carrying that id for each new order
 * revision. Paying the table's order removes the table from SubscriptionTablesCache, and a later
 * storno is sent with an empty transaction id. QueueTests enqueues into the update-order and
 * delivery-close queues and rebuilds the cache container. It then checks what survives: updates
 * come back by ascending key, and one delivery-close entry is returned for the order id enqueued
 * twice.
 */
using System;
using System.Linq;
using CacheManager;
using CacheManager.CachedQueues.Models;
using CacheManager.Queues;
using CacheManager.Queues.Models;
using NUnit.Framework;
using Resto.Front.Api;

namespace EtiquettePlugin.Tests
{
    [TestFixture, NonParallelizable]
    public class OrderChangeTests
    {
        [Test]
        public void ChangesOnASubscribedTableAreSentAndPayingItsLastOrderEndsTheSubscription()
        {
            using (var server = new EtiquetteServer())
            using (var terminal = TestTerminal.Start(server))
            {
                var order = terminal.OrderByNumber(1);
                // Single throws unless order 1 has exactly one table, so the subscription targets
                // that one table.
                var table = order.Tables.Single().Id.ToString();
                var subscription = Guid.NewGuid();
                server.Emit("subscribeToTable", new { TableId = table, TransactionId = subscription });
                // This consumes the update sent for the subscription itself, so the checks below
                // see only updates caused by the commands.
                server.TakeMessage("updateOrder", message => (Guid)message["args"][0]["transactionId"] == subscription);

                // The revision is read after each command, and only the message whose order has
                // that Revision is taken. A message without an order gives null and never matches,
                // so a stale update cannot pass the check.
                Func<Newtonsoft.Json.Linq.JObject> updateOfCurrentRevision = () =>
                {
                    var revision = terminal.OrderByNumber(1).Revision;
                    return (Newtonsoft.Json.Linq.JObject)server.TakeMessage("updateOrder", message => (int?)message["args"][0]["order"]?["Revision"] == revision)["args"][0];
                };

                terminal.Run("edit 1 3");
                Assert.AreEqual(subscription, (Guid)updateOfCurrentRevision()["transactionId"]);

                terminal.Run("pay 1");
                Assert.AreEqual(subscription, (Guid)updateOfCurrentRevision()["transactionId"]);
                Assert.IsFalse(CacheRegionsLibrary.SubscriptionTablesCache.Contains(table));

                terminal.Run("storno 1");
                // Once the subscription has ended, further updates for the order carry Guid.Empty
                // as the transaction id.
                Assert.AreEqual(Guid.Empty, (Guid)updateOfCurrentRevision()["transactionId"]);
            }
        }
    }

    [TestFixture, NonParallelizable]
    public class QueueTests
    {
        [Test]
        public void QueuesKeepTheirItemsAcrossRestarts()
        {
            using (var terminal = TestTerminal.Create())
            {
                PluginContext.SetHost(terminal, terminal, terminal, terminal);
                var orderId = Guid.NewGuid();
                var updates = CacheDIController.Get<IUpdateOrderQueue>();
                updates.Enqueue(7, new UpdateOrderModel { Revision = 7 });
                // The keys go in as 7 and then 3 but come out as 3, 7, then null when empty:
                // dequeuing follows ascending key, not insertion order.
                updates.Enqueue(3, new UpdateOrderModel { Revision = 3 });
                var closing = CacheDIController.Get<CacheManager.CachedQueues.ICachedQueue<DeliveryCloseData>>();
                closing.Enqueue(new DeliveryCloseData { OrderId = orderId });
                // The same order id is queued twice, yet after the restart one Dequeue returns it
                // and the next gives null.
                closing.Enqueue(new DeliveryCloseData { OrderId = orderId });

                // Reset rebuilds the cache container, so the queues fetched below are new
                // instances that must find their items in the stored cache.
                CacheDIController.Reset();

                updates = CacheDIController.Get<IUpdateOrderQueue>();
                Assert.AreEqual(3, updates.Dequeue().Revision);
                Assert.AreEqual(7, updates.Dequeue().Revision);
                Assert.IsNull(updates.Dequeue());
                closing = CacheDIController.Get<CacheManager.CachedQueues.ICachedQueue<DeliveryCloseData>>();
                Assert.AreEqual(orderId, closing.Dequeue().OrderId);
                Assert.IsNull(closing.Dequeue());
            }
        }
    }
}
