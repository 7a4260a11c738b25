/*
 * Reacts to each cash session opening by scanning the delivery orders returned by the operation
 * service. It keeps those that are not closed and whose processed payments equal the result sum,
 * and sends each one to a courier or pickup branch. Each branch checks the session-close rules in
 * the plugin config. When the order's delivery or cooking state is enabled there, it enqueues only
 * the order id into the cached delivery-close queue. The subscription made in the constructor
 * stays live until Dispose releases it, and the finalizer path releases nothing.
 */
using ConfigManager;
using ConfigManager.Models;
using EventHandler.Extensions;
using LogManager;
using NinjectKernel;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System;
using System.Linq;
using System.Reactive.Disposables;
using CacheManager;
using CacheManager.CachedQueues;
using CacheManager.CachedQueues.Models;
using IDeliveryOrder = Resto.Front.Api.Data.Orders.IDeliveryOrder;

namespace EventHandler
{
    /// <summary>
    /// Класс ответственный за обработку событий открытия кассовой сессии
    /// </summary>
    public class CafeSessionChangeHandler : IDisposable
    {
        /// <summary>
        /// Сервис для работы с логами
        /// </summary>
        private readonly ILogger Logger;
        
        /// <summary>
        /// Подписчики на события
        /// </summary>
        private readonly CompositeDisposable Subscriptions;
        
        /// <summary>
        /// Сервис для работы с конфигом плагина
        /// </summary>
        private readonly IPluginConfig PluginConfig;

        #region Ninject
        
        /// <summary>
        /// Сервис для работы с функционалом iiko (логика ресторана)
        /// </summary>
        private IOperationService OperationService => PluginDIController.Get<IOperationService>();
        
        /// <summary>
        /// Сервис для работы с уведомлениями (события)
        /// </summary>
        private INotificationService NotificationService => PluginDIController.Get<INotificationService>();
        
        /// <summary>
        /// Очередь с закрытием заказов доставки
        /// </summary>
        private CacheManager.CachedQueues.ICachedQueue<DeliveryCloseData> DeliveryCloseCachedQueue => CacheDIController.Get<CacheManager.CachedQueues.ICachedQueue<DeliveryCloseData>>();
        #endregion
        
        
        /// <summary>
        /// Конструктор
        /// </summary>
        public CafeSessionChangeHandler()
        {
            // The logger and config are resolved once and kept, while the operation, notification
            // and queue services are resolved again through the DI controllers on every property
            // access.
            Logger = LogDIController.GetLogger("CafeSessionChangeHandler");
            PluginConfig = ConfigDIController.Get<IPluginConfig>();
            #region Подписки на события

            // All subscriptions go into one CompositeDisposable so Dispose can release them
            // together, and it must exist before the Add call below.
            Subscriptions = new CompositeDisposable();
            
            // The event payload is ignored: every session opening triggers a full rescan, so an
            // order that is still open and paid may be queued again at each opening.
            Subscriptions.Add(NotificationService.CafeSessionOpening.Subscribe(item =>
            {
                CafeSessionHandle();
            }));

            #endregion
        }
        
        /// <summary>
        /// Обработчик повторного открытия кассовой сессии
        /// </summary>
        private void CafeSessionHandle()
        {
            // One try covers the whole pass: if handling any order throws, the remaining orders in
            // the list are not handled, and the error is only logged so the event handler itself
            // does not throw.
            try
            {
                // ToList materializes the filtered orders before ForEach runs. IsPaid compares
                // ProcessedPaymentsSum with ResultSum, so an order with result sum 1200 and 1200
                // processed passes, while one with 800 processed is skipped.
                OperationService.GetDeliveryOrders(false)
                    .Where(item => item.Status != OrderStatus.Closed)
                    .Where(item => item.IsPaid())
                    .ToList()
                    .ForEach(DeliveryOrderHandle);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, exception.Message);
            }
        }
        
        /// <summary>
        /// Обработчик заказов доставки (по типу доставки)
        /// </summary>
        /// <param name="deliveryOrder">Заказ доставки</param>
        /// <exception cref="ArgumentNullException">Ошибка пустого аргумета</exception>
        private void DeliveryOrderHandle(IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
            {
                throw new ArgumentNullException(nameof(deliveryOrder));
            }
            
            // Dispatch is on OrderType.OrderServiceType, and an order of any other service type
            // matches neither check and is left untouched.
            if (deliveryOrder.OrderType.OrderServiceType == Resto.Front.Api.Data.Organization.OrderServiceTypes.DeliveryPickUp)
            {
                SelfDeliveryOrderHandle(deliveryOrder);
                return;
            }
            
            if (deliveryOrder.OrderType.OrderServiceType == Resto.Front.Api.Data.Organization.OrderServiceTypes.DeliveryByCourier)
            {
                CourierDeliveryOrderHandle(deliveryOrder);
            }
        }
        
        /// <summary>
        /// Обработчик заказов доставки (доставка)
        /// </summary>
        /// <param name="deliveryOrder">Заказ доставки</param>
        /// <exception cref="ArgumentNullException">Ошибка пустого аргумета</exception>
        private void CourierDeliveryOrderHandle(IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
            {
                throw new ArgumentNullException(nameof(deliveryOrder));
            }
            
            // When the courier session-close rule is inactive, no courier order is queued,
            // whatever its status.
            if (!PluginConfig.DeliverySessionCloseRule.IsActive)
                return;
            
            // Only OnWay and Delivered are considered, each with its own config flag, and an order
            // in any other delivery status is never queued by this handler.
            if (deliveryOrder.DeliveryStatus == Resto.Front.Api.Data.Brd.DeliveryStatus.OnWay)
            {
                if (!PluginConfig.DeliverySessionCloseRule.IsClosingOnWayStatus)
                    return;
                
                // Only the order id goes into the queue, not this snapshot of the order.
                DeliveryCloseCachedQueue.Enqueue(new DeliveryCloseData
                {
                    OrderId = deliveryOrder.Id
                });
                return;
            }
            
            if (deliveryOrder.DeliveryStatus == Resto.Front.Api.Data.Brd.DeliveryStatus.Delivered)
            {
                if (!PluginConfig.DeliverySessionCloseRule.IsClosingDeliveredStatus)
                    return;
                
                DeliveryCloseCachedQueue.Enqueue(new DeliveryCloseData
                {
                    OrderId = deliveryOrder.Id
                });
            }
        }
        
        /// <summary>
        /// Обработчик заказов доставки (самовывоз)
        /// </summary>
        /// <param name="deliveryOrder">Заказ доставки</param>
        /// <exception cref="ArgumentNullException">Ошибка пустого аргумета</exception>
        private void SelfDeliveryOrderHandle(IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
            {
                throw new ArgumentNullException(nameof(deliveryOrder));
            }
            
            // Pickup orders use their own session-close rule, independent of the courier one.
            if (!PluginConfig.SelfDeliverySessionCloseRule.IsActive)
                return;
            
            // Both flags mean that no item has another status, which is the same test as
            // IsFullCookingStarted and IsFullCookingCompleted written inline. With items
            // [CookingStarted, CookingStarted] only the first is true. With [CookingStarted,
            // CookingCompleted] both are false and nothing is queued. With no items both are true.
            var isFullCookingStarted = !deliveryOrder.Items.Any
            (
                productitem => productitem.Status != OrderItemStatus.CookingStarted
            );
            
            var isFullCookingCompleted = !deliveryOrder.Items.Any
            (
                productitem => productitem.Status != OrderItemStatus.CookingCompleted
            );
			
            // Checking the started flag first matters only when both flags are true, which happens
            // with no items. In that case the cooking flag alone decides, and the cooked flag is
            // never consulted.
            if (isFullCookingStarted)
            {
                if (!PluginConfig.SelfDeliverySessionCloseRule.IsClosingCookingStatus)
                    return;
                
                DeliveryCloseCachedQueue.Enqueue(new DeliveryCloseData
                {
                    OrderId = deliveryOrder.Id
                });
                return;
            }
            
            if (isFullCookingCompleted)
            {
                if (!PluginConfig.SelfDeliverySessionCloseRule.IsClosingCookedStatus)
                    return;
                
                DeliveryCloseCachedQueue.Enqueue(new DeliveryCloseData
                {
                    OrderId = deliveryOrder.Id
                });
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Деинициализация
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the subscriptions, and SuppressFinalize stops the finalizer
            // from running later for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Деинициализация
        /// </summary>
        /// <param name="disposing">Параметр деинициализации</param>
        private void Dispose(bool disposing)
        {
            // On the finalizer path (disposing false) nothing is released.
            if (!disposing)
            {
                return;
            }
            
            // Disposing the container unsubscribes from CafeSessionOpening, so later openings no
            // longer trigger a rescan.
            Subscriptions?.Dispose();
        }
        
        /// <summary>
        /// Деструктор
        /// </summary>
        ~CafeSessionChangeHandler()
        {
            // Runs only if Dispose was never called, and then does nothing beyond the early return
            // in Dispose(bool).
            Dispose(false);
        }
        #endregion
    }
}
