/*
 * Watches delivery order change notifications and decides, for each changed order that is not
 * closed and whose processed payments equal its result sum, whether to enqueue its id into the
 * cached delivery-close queue. Courier orders are judged by delivery status (OnWay or Delivered),
 * and pickup orders by the cooking state of all their items. Both are checked against the
 * status-close rules of the plugin config, which are separate from the session-close rules. The
 * subscription is created in the constructor and released by Dispose.
 */
using ConfigManager;
using ConfigManager.Models;
using EventHandler.Extensions;
using LogManager;
using NinjectKernel;
using PluginKernel;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using CacheManager;
using CacheManager.CachedQueues;
using CacheManager.CachedQueues.Models;

namespace EventHandler
{
    /// <summary>
    /// Класс ответственный за обработку событий изменения заказов
    /// </summary>
    public class OrderChangeHandler : IDisposable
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
        public OrderChangeHandler()
        {
            Logger = LogDIController.GetLogger("OrderChangeHandler");
            PluginConfig = ConfigDIController.Get<IPluginConfig>();

            #region Подписки на события

            // The container must exist before the subscription is added to it, and Dispose
            // releases everything added here.
            Subscriptions = new CompositeDisposable();
            
            // The operators run per notification in order: the two filters read item.Entity, then
            // Select passes only the order on. IsPaid means ProcessedPaymentsSum equals ResultSum,
            // so a change to an order of 950 with 500 processed is dropped. The same order passes
            // on a later change once 950 is processed.
            Subscriptions.Add(NotificationService.DeliveryOrderChanged
                .Where(item => item.Entity.Status != OrderStatus.Closed)
                .Where(item => item.Entity.IsPaid())
                .Select(item => item.Entity)
                .Subscribe(item =>
                {
                    // A failure is logged here, so it does not end the subscription and later
                    // order changes are still handled.
                    try
                    {
                        // Every paid open order that changes is evaluated again, so repeated
                        // changes to one order can enqueue its id more than once when a rule
                        // matches each time.
                        DeliveryOrderHandle(item);
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception, exception.Message);
                    }
                })
            );

            #endregion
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
            
            // Routing is by OrderType.OrderServiceType, and orders of any other service type are
            // ignored after the null check.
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
            
            // Courier orders use DeliveryStatusCloseRule, and when it is inactive the order is
            // ignored whatever its status.
            if (!PluginConfig.DeliveryStatusCloseRule.IsActive)
                return;
            
            // OnWay and Delivered are each gated by their own flag. For example, with
            // IsClosingOnWayStatus off and IsClosingDeliveredStatus on, an order is left alone
            // while on its way and is queued once a change shows it delivered.
            if (deliveryOrder.DeliveryStatus == DeliveryStatus.OnWay)
            {
                if (!PluginConfig.DeliveryStatusCloseRule.IsClosingOnWayStatus)
                    return;
                
                // Only the order id is queued, not this snapshot of the order.
                DeliveryCloseCachedQueue.Enqueue(new DeliveryCloseData
                {
                    OrderId = deliveryOrder.Id
                });
                return;
            }
            
            if (deliveryOrder.DeliveryStatus == DeliveryStatus.Delivered)
            {
                if (!PluginConfig.DeliveryStatusCloseRule.IsClosingDeliveredStatus)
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
            
            // Pickup orders use SelfDeliveryStatusCloseRule and skip all checks when it is
            // inactive.
            if (!PluginConfig.SelfDeliveryStatusCloseRule.IsActive)
                return;
			
            // IsFullCookingStarted is true when no item has a status other than CookingStarted. An
            // order with one item CookingStarted and one CookingCompleted therefore matches
            // neither branch and is not queued. An order with no items makes both methods true,
            // and this first branch then decides alone.
            if (deliveryOrder.IsFullCookingStarted())
            {
                if (!PluginConfig.SelfDeliveryStatusCloseRule.IsClosingCookingStatus)
                    return;
                
                DeliveryCloseCachedQueue.Enqueue(new DeliveryCloseData
                {
                    OrderId = deliveryOrder.Id
                });
                return;
            }
            
            if (deliveryOrder.IsFullCookingCompleted())
            {
                if (!PluginConfig.SelfDeliveryStatusCloseRule.IsClosingCookedStatus)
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
            // Releases the order-change subscription and suppresses the finalizer, which would
            // otherwise call Dispose(false) and release nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Деинициализация
        /// </summary>
        /// <param name="disposing">Параметр деинициализации</param>
        private void Dispose(bool disposing)
        {
            // The finalizer path returns here without touching the subscription container.
            if (!disposing)
            {
                return;
            }
            
            // After this no further DeliveryOrderChanged notifications reach the handler.
            Subscriptions?.Dispose();
        }

        /// <summary>
        /// Деструктор
        /// </summary>
        ~OrderChangeHandler()
        {
            // Reached only when Dispose was not called, and the early return in Dispose(bool)
            // makes it do nothing.
            Dispose(false);
        }
        #endregion
    }
}
