/*
 * Sends queued order updates to the etiquette socket client once each has waited at least three
 * seconds. The base timer calls Elapsed every second, and each tick moves at most one update: it
 * peeks the queue head, returns while disconnected, empty or too recent, and otherwise dequeues it
 * and sends it.
 */
using CacheManager;
using CacheManager.Models;
using CacheManager.Queues;
using CacheManager.Queues.Models;
using EtiquetteSocketClients;
using Ninject;
using NinjectKernel;
using PluginKernel;
using Resto.Front.Api;

using System;

namespace Workers
{
    public class UpdateOrderWorker : BaseWorker
    {
        /// <summary>
        /// These services are looked up on every access rather than stored in fields.
        /// </summary>
        private IUpdateOrderQueue UpdateOrderQueue => CacheDIController.Get<IUpdateOrderQueue>();
        private IOperationService OperationService => PluginDIController.Kernel.Get<IOperationService>();
        private IEtiquetteSocketClient EtiquetteSocketClient => EtiquetteDIController.Get<IEtiquetteSocketClient>();
        
        public UpdateOrderWorker(bool isRun = true) : base(name: "UpdateOrderWorker", interval: TimeSpan.FromSeconds(1), isRunOnInitialization: isRun) { }

        public override void Elapsed()
        {
            if (EtiquetteSocketClient.IsConnected)
            {
                UpdateOrderModel currentUpdateOrderModel = UpdateOrderQueue.Peek();
                if (currentUpdateOrderModel == null)
                {
                    return;
                }

                DateTimeOffset now = DateTimeOffset.Now;
                // Only the head is checked, so later items wait behind it. For example, an update
                // stamped 10:00:00 is sent on the first tick at or after 10:00:03.
                if (now < currentUpdateOrderModel.UpdateTime.AddSeconds(3))
                {
                    return;
                }

                currentUpdateOrderModel = UpdateOrderQueue.Dequeue();

                var revision = currentUpdateOrderModel.Revision;
                var orderJson = currentUpdateOrderModel.OrderJson;
                var updateTime = currentUpdateOrderModel.UpdateTime;

                RevisionAuthorModel revisionAuthorModel = CacheRegionsLibrary.RevisionAuthorsCache.Get(revision.ToString());
                // A cached author for this revision supplies the transaction id; without one, the
                // model's default is used.
                Guid transactionId = revisionAuthorModel?.TransactionId ?? currentUpdateOrderModel.DefaultTransactionId;

                EtiquetteSocketClient.SendOrder(orderJson: orderJson, dateTimeOffset: updateTime, transactionId: transactionId);
            }
        }
    }
}
