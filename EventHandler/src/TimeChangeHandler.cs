/*
 * Checks the clock on each Elapsed call, with a one-second interval passed to the base worker, and
 * runs TimeChange once per change of the minute. TimeChange compares the current hour and minute
 * with the configured time of the courier and pickup time-close rules. At a match it takes all
 * delivery orders of that service type that are open and fully paid, and enqueues the ids of those
 * whose delivery status or cooking state the rule enables. _lastMinutes is the only state kept
 * between calls.
 */
using System;
using System.Linq;
using ConfigManager;
using ConfigManager.Models;
using EventHandler.Extensions;
using NinjectKernel;
using PluginKernel;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using CacheManager;
using CacheManager.CachedQueues;
using CacheManager.CachedQueues.Models;

namespace EventHandler
{
    /// <summary>
    /// Класс ответственный за обработку событий изменения времени
    /// </summary>
    public class TimeChangeHandler : BaseWorker, IDisposable
    {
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
        /// Последние проверенная минута
        /// </summary>
        private int _lastMinutes;
        
        /// <summary>
        /// Конструктор
        /// </summary>
        public TimeChangeHandler()
            : base(
                  nameof(TimeChangeHandler),
                  TimeSpan.FromSeconds(1),
                  true
            )
        {
            PluginConfig = ConfigDIController.Get<IPluginConfig>();
            // Starting from the current minute means the minute of construction is never passed to
            // TimeChange. If the handler is built at 10:15:40, calls until 10:16 do nothing, so a
            // rule time of 10:15 is not matched that day.
            _lastMinutes = DateTime.Now.Minute;
        }
        
        /// <summary>
        /// Обработчик истечения таймера
        /// </summary>
        public override void Elapsed()
        {
            // The clock is read once, so the minute compared and the time passed on come from the
            // same instant.
            var time = DateTime.Now;
            var currentMinutes = time.Minute;

            // Only the minute number is compared, so a change from 59 to 0 also counts. With
            // checks every second, each minute is normally seen once, shortly after it starts.
            if (_lastMinutes != currentMinutes)
            {
                _lastMinutes = currentMinutes;
                TimeChange(time);
            }
        }
        
        /// <summary>
        /// Обработчик времени
        /// </summary>
        /// <param name="dateTime">Текущее время</param>
        public void TimeChange(DateTime dateTime)
        {
            // Each rule is checked independently, and courier and pickup orders are fetched
            // separately, so both rules can fire in the same minute.
            if (PluginConfig.DeliveryTimeCloseRule.IsActive)
            {
                // Only Hours and Minutes of the configured time are used: a time of 18:30 matches
                // when dateTime is 18:30 at any second, and any seconds in the configured time are
                // ignored.
                var timeHours = PluginConfig.DeliveryTimeCloseRule.Time.Hours;
                var timeMinutes = PluginConfig.DeliveryTimeCloseRule.Time.Minutes;
                
                if (dateTime.Hour == timeHours && dateTime.Minute == timeMinutes)
                {
                    // Filtering by service type happens in the query, so the handler below does
                    // not dispatch, and ToList materializes the list before ForEach. There is no
                    // try/catch here, so an exception from any order stops the rest and goes to
                    // the caller of TimeChange.
                    OperationService
                        .GetDeliveryOrders(false)
                        .Where(item => item.OrderType.OrderServiceType == OrderServiceTypes.DeliveryByCourier)
                        .Where(item => item.Status != OrderStatus.Closed)
                        .Where(item => item.IsPaid())
                        .ToList()
                        .ForEach(CourierDeliveryOrderHandle);
                }
            }

            if (PluginConfig.SelfDeliveryTimeCloseRule.IsActive)
            {
                var timeHours = PluginConfig.SelfDeliveryTimeCloseRule.Time.Hours;
                var timeMinutes = PluginConfig.SelfDeliveryTimeCloseRule.Time.Minutes;
                if (dateTime.Hour == timeHours && dateTime.Minute == timeMinutes)
                {
                    OperationService
                        .GetDeliveryOrders(false)
                        .Where(item => item.OrderType.OrderServiceType == OrderServiceTypes.DeliveryPickUp)
                        .Where(item => item.Status != OrderStatus.Closed)
                        .Where(item => item.IsPaid())
                        .ToList()
                        .ForEach(SelfDeliveryOrderHandle);
                }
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

            // IsActive is not checked here because TimeChange calls this only after confirming the
            // rule is active. OnWay and Delivered each need their own flag, and other statuses are
            // skipped.
            if (deliveryOrder.DeliveryStatus == DeliveryStatus.OnWay)
            {
                if (!PluginConfig.DeliveryTimeCloseRule.IsClosingOnWayStatus)
                    return;
                
                DeliveryCloseCachedQueue.Enqueue(new DeliveryCloseData
                {
                    OrderId = deliveryOrder.Id
                });
                return;
            }
            
            if (deliveryOrder.DeliveryStatus == DeliveryStatus.Delivered)
            {
                if (!PluginConfig.DeliveryTimeCloseRule.IsClosingDeliveredStatus)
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

            // With no items both cooking checks are true and this branch decides alone. A mix of
            // started and completed items matches neither, so nothing is queued.
            if (deliveryOrder.IsFullCookingStarted())
            {
                if (!PluginConfig.SelfDeliveryTimeCloseRule.IsClosingCookingStatus)
                    return;
                
                DeliveryCloseCachedQueue.Enqueue(new DeliveryCloseData
                {
                    OrderId = deliveryOrder.Id
                });
                return;
            }
            if (deliveryOrder.IsFullCookingCompleted())
            {
                if (!PluginConfig.SelfDeliveryTimeCloseRule.IsClosingCookedStatus)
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
            // Dispose(true) forwards to the base worker's disposal and suppresses the finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Деинициализация
        /// </summary>
        /// <param name="disposing">Параметр деинициализации</param>
        private new void Dispose(bool disposing)
        {
            // This method hides rather than overrides the base Dispose(bool) and only forwards the
            // flag, so the base worker decides what is released in each case.
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Деструктор
        /// </summary>
        ~TimeChangeHandler()
        {
            // Passes false to the base worker when Dispose was never called.
            Dispose(false);
        }
        #endregion
    }
}
