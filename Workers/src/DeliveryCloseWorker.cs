/*
 * Takes at most one delivery-close request from a cached queue on each Elapsed call, loads the
 * order by id through the operation service, and closes it as a pickup or courier delivery
 * depending on its service type. Failures are handled by exception type: lock conflicts and
 * payment failures put the request back in the queue for a later attempt, while missing orders and
 * other errors are only logged. The queue, the service and the credentials are fetched from DI
 * containers on every access.
 */
using System;
using CacheManager;
using CacheManager.CachedQueues;
using CacheManager.CachedQueues.Models;
using EventHandler.Extensions;
using LogManager;
using PluginKernel;
using PluginKernel.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using NinjectKernel;

namespace Workers
{
    public class DeliveryCloseWorker : BaseWorker
    {
        private ICredentials Credentials => OperationService.GetCredentials();
        private IOperationService OperationService => PluginDIController.Get<IOperationService>();
        private CacheManager.CachedQueues.ICachedQueue<DeliveryCloseData> DeliveryCloseCachedQueue => CacheDIController.Get<CacheManager.CachedQueues.ICachedQueue<DeliveryCloseData>>();

        /// <summary>
        /// The base constructor receives the worker name, a 100 ms interval and the isRun flag.
        /// </summary>
        public DeliveryCloseWorker(bool isRun = true)
            : base(nameof(DeliveryCloseWorker), TimeSpan.FromMilliseconds(100), isRun)
        {
        }

        public override void Elapsed()
        {
            var deliveryCloseData = DeliveryCloseCachedQueue.Dequeue();
            // A null result is treated as an empty queue, so no lookup is made.
            if (deliveryCloseData == null) 
            {
                return;
            }
            // Declared outside the try so the catch blocks can log the order number; it stays null
            // if the lookup itself threw.
            IDeliveryOrder deliveryOrder = null;

            try
            {
                deliveryOrder = OperationService.GetDeliveryOrderById(deliveryCloseData.OrderId);

                CloseOrder(deliveryOrder);

                Logger.Info($"Order {deliveryOrder?.Number} closed successfully");
            }
            catch (EntityNotFoundException ex) 
            {
                Logger.Error(ex, ex.Message);
            }
            catch (EntityAlreadyInUseException ex)
            {
                // The order is only in use, so the request is put back through Enqueue and tried
                // again on a later call.
                DeliveryCloseCachedQueue.Enqueue(deliveryCloseData);
                Logger.Error(ex, $"Error accessing order {deliveryOrder?.Number}");
            }
            catch (PaymentActionFailedException ex)
            {
                // A payment failure whose lowercased message contains either checked word counts
                // as an already-closed order and is not retried.
                if (ex.Message.ToLower().Contains("уже") || ex.Message.ToLower().Contains("already"))
                {
                    Logger.Warning($"Order {deliveryOrder?.Number} already closed");
                }
                else
                {
                    DeliveryCloseCachedQueue.Enqueue(deliveryCloseData);
                    Logger.Error(ex, $"{nameof(PaymentActionFailedException)}: Error with order payment {deliveryOrder?.Number}");
                }
            }
            catch (Exception ex) 
            {
                Logger.Error(ex, $"Error with order {deliveryOrder?.Number}");
            }
        }

        private void CloseOrder(IDeliveryOrder deliveryOrder)
        {
            // Orders of any other service type match neither branch and are left unchanged, with
            // no exception raised.
            if (deliveryOrder.OrderType.OrderServiceType == OrderServiceTypes.DeliveryPickUp)
            {
                CloseSelfDeliveryOrder(deliveryOrder);
            }
            else if (deliveryOrder.OrderType.OrderServiceType == OrderServiceTypes.DeliveryByCourier)
            {
                CloseCourierDeliveryOrder(deliveryOrder);
            }
        }

        private void CloseCourierDeliveryOrder(IDeliveryOrder deliveryOrder)
        {
            deliveryOrder.CloseAsCourierDelivery();
        }

        private void CloseSelfDeliveryOrder(IDeliveryOrder deliveryOrder)
        {
            deliveryOrder.CloseAsSelfDelivery();
        }
    }
}
