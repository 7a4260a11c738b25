/*
 * Defines a payment processor for an external payment type and registers it with the Resto front
 * API. Register resolves IOperationService from the plugin container, registers a new instance and
 * returns the registration handle, or null if registration throws. CollectData holds the only
 * check: it refuses payments whose data context has no custom data. Pay, cancellation, return and
 * the silent variants return without doing anything, CanPaySilently always answers true and
 * OnPreliminaryPaymentEditing always answers false.
 */
namespace EtiquettePlugin.Processors
{
    using LogManager;
    using NinjectKernel;
    using Resto.Front.Api;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Organization;
    using Resto.Front.Api.Data.Payments;
    using Resto.Front.Api.Data.Security;
    using Resto.Front.Api.Exceptions;
    using Resto.Front.Api.UI;
    using System;

    /// <summary>
    /// Derives from MarshalByRefObject so the host can call the processor through a remoting proxy
    /// rather than a copy.
    /// </summary>
    internal sealed class EtiquettePaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        #region Поля и свойства

        /// <summary>
        /// Set once per instance in the constructor; the static Register method cannot reach it and
        /// fetches its own logger.
        /// </summary>
        private readonly ILogger Logger;

        /// <summary>
        /// Уникальный ключ способа оплаты
        /// </summary>
        private const string paymentSystemKey = "etiquettepay";

        /// <summary>
        /// Название способа оплаты
        /// </summary>
        private const string paymentSystemName = "Etiquette external pay";

        public string PaymentSystemKey => paymentSystemKey;

        public string PaymentSystemName => paymentSystemName;
        
        #endregion

        #region Конструктор

        public EtiquettePaymentProcessor()
        {
            Logger = LogDIController.GetLogger("EtiquettePaymentProcessor");
        }

        #endregion

        /// <summary>
        /// Returning null gives the remoting object an unlimited lease, so the host's proxy is not
        /// disconnected when the default lease times out.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #region Регистрация процессора

        /// <summary>
        /// Регистрация процессора
        /// </summary>
        public static IDisposable Register()
        {
            ILogger logger = LogDIController.GetLogger("EtiquettePaymentProcessor");
            // Stays null when either catch block runs, so callers must check for null before
            // disposing the result.
            IDisposable paymentProcessor = null;
            try
            {
                IOperationService operationService = PluginDIController.Get<IOperationService>();
                // A fresh instance is registered on each call, so calling Register twice registers
                // two processors with the same key.
                paymentProcessor = operationService.RegisterPaymentSystem(new EtiquettePaymentProcessor()
                                                                            ,false);
                logger.Info("EtiquettePaymentProcessor was registered.");
            }
            catch (LicenseRestrictionException e)
            {
                // A licence refusal gets its own fixed log message; any other failure is logged
                // with the exception's own message, and both paths return null.
                logger.Error(e, "EtiquettePaymentProcessor wasn't registered.");
            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
            }

            return paymentProcessor;
        }
        #endregion
        #region IPaymentProcessor implementation

        /// <summary>
        /// Сбор информации по оплате
        /// </summary>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Null, empty and whitespace-only custom data are all refused, and throwing stops data
            // collection for this payment.
            if (string.IsNullOrWhiteSpace(context.GetCustomData()))
            {
                throw new PaymentActionFailedException();
            }
        }

        /// <summary>
        /// Проведение оплаты
        /// </summary>
        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId
            , IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer
            , IViewManager viewManager, IPaymentDataContext context)
        {
            // Returns normally without action, so nothing is charged here whatever the sum.
            return;
        }

        /// <summary>
        /// Отмена оплаты
        /// </summary>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId
            , IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager
            , IPaymentDataContext context)
        {
            // Returns without action, so no external cancellation takes place.
            return;
        }

        /// <summary>
        /// Возврат оплаты типа заказ
        /// </summary>
        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId
            , IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager
            , IPaymentDataContext context)
        {
            // Returns without action; ReturnPaymentWithoutOrder below behaves the same way.
            return;
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier
            , IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager
            , IPaymentDataContext context)
        {
            return;
        }

        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier
            , IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager
            , IPaymentDataContext context)
        {
            // Always false, whatever order or payment item is passed.
            return false;
        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId
            , IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
            return;
        }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId
            , IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            // Returns without action, like Pay.
            return;
        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId
            , IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            return;
        }

        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            // True for any sum, including zero or a negative value, and whether or not orderId is
            // null.
            return true;
        }

        #endregion
    }
}
