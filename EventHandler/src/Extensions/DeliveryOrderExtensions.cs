using NinjectKernel;
using PluginKernel.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using System.Linq;
using Resto.Front.Api.Editors.Stubs;

namespace EventHandler.Extensions
{
    /// <summary>
    /// Класс описания всех расширений необходимых для объекта IDeliveryOrder
    /// </summary>
    public static class DeliveryOrderExtensions
    {
        /// <summary>
        /// Сервис для работы с функционалом iiko (логика ресторана)
        /// </summary>
        private static IOperationService OperationService => PluginDIController.Get<IOperationService>();
        
        /// <summary>
        /// Связки логин/пароль кассира, под которым вошли в текущий сеанс
        /// </summary>
        private static ICredentials Credentials => OperationService.GetCredentials();

        #region Функционал плагина
        
        /// <summary>
        /// Оценка факта выполнения продажи
        /// </summary>
        /// <param name="deliveryOrder">Заказ доставки</param>
        /// <returns>Факт выполнения продажи</returns>
        public static bool IsPaid(this IDeliveryOrder deliveryOrder)
        {
            // Paid means the processed payments exactly equal the result sum. Any partial or
            // excess payment counts as unpaid.
            return deliveryOrder.ProcessedPaymentsSum == deliveryOrder.ResultSum;
        }
        
        /// <summary>
        /// Оценка факта полного начала готовки
        /// </summary>
        /// <param name="deliveryOrder">Заказ доставки</param>
        /// <returns>Факт полного начала готовки</returns>
        public static bool IsFullCookingStarted(this IDeliveryOrder deliveryOrder)
        {
            // This holds when no item is in any other status, and it is also true for an order
            // with no items.
            return !deliveryOrder.Items.Any
            (
                productitem => productitem.Status != OrderItemStatus.CookingStarted
            );
        }
        
        /// <summary>
        /// Оценка факта полного завершения готовки
        /// </summary>
        /// <param name="deliveryOrder">Заказ доставки</param>
        /// <returns>Факт полного завершения готовки</returns>
        public static bool IsFullCookingCompleted(this IDeliveryOrder deliveryOrder)
        {
            // All items must be CookingCompleted. It is true for an empty item list as well.
            return !deliveryOrder.Items.Any
            (
                productitem => productitem.Status != OrderItemStatus.CookingCompleted
            );
        }
        
        /// <summary>
        /// Закрытие заказа доставки (доставка)
        /// </summary>
        /// <param name="deliveryOrder">Заказ доставки</param>
        public static void CloseAsCourierDelivery(this IDeliveryOrder deliveryOrder)
        {
            // Payment is processed first, with the credentials of the cashier currently logged in.
            OperationService.PayOrder(Credentials, deliveryOrder, null);
            
            // The order is reloaded after payment so that the status check and the edit stubs use
            // its current state, not the stale instance.
            deliveryOrder = OperationService.GetDeliveryOrderById(deliveryOrder.Id);
            
            var editSession = OperationService.CreateEditSession();
            // Only an OnWay order is marked Delivered with an actual delivery time of now. An
            // already delivered order keeps its recorded times.
            if (deliveryOrder.DeliveryStatus
                == DeliveryStatus.OnWay)
            {
                editSession.SetDeliveryDelivered((IDeliveryOrderStub) deliveryOrder);
                editSession.ChangeDeliveryActualDeliverTime(System.DateTime.Now, (IDeliveryOrderStub) deliveryOrder);
            }

            // The close time is set for every courier order, and all edits are submitted together
            // in one session.
            editSession.SetDeliveryCloseTime(System.DateTime.Now, (IDeliveryOrderStub) deliveryOrder);
            
            OperationService.SubmitChanges(Credentials, editSession);
        }
        
        /// <summary>
        /// Закрытие заказа доставки (самовывоз)
        /// </summary>
        /// <param name="deliveryOrder">Заказ доставки</param>
        public static void CloseAsSelfDelivery(this IDeliveryOrder deliveryOrder)
        {
            // Closing a pickup order only processes payment. No delivery status or times are
            // changed.
            OperationService.PayOrder(Credentials, deliveryOrder, null);
        }
        #endregion
    }
}
