// Stand-in for the terminal's API assembly (Resto.Front.Api): only the types and members that the
// plug-in uses or implements. The terminal stand-in (stubs/FrontHost) implements the services.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Orders.Payments;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The plug-in's class that the terminal creates; disposed when the terminal stops it.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>The terminal's services; each throws InvalidOperationException until a terminal sets them.</summary>
    public static class PluginContext
    {
        private static IOperationService operations;
        private static INotificationService notifications;
        private static IPluginIntegrationService integration;
        private static ILog log;

        public static IOperationService Operations => operations ?? throw NoHost();
        public static INotificationService Notifications => notifications ?? throw NoHost();
        public static IPluginIntegrationService Integration => integration ?? throw NoHost();
        public static ILog Log => log ?? throw NoHost();

        /// <summary>Stand-in only: the way a terminal hands its services over (nulls take them back).</summary>
        public static void SetHost(IOperationService operationService, INotificationService notificationService,
            IPluginIntegrationService integrationService, ILog logService)
        {
            operations = operationService;
            notifications = notificationService;
            integration = integrationService;
            log = logService;
        }

        private static InvalidOperationException NoHost() => new InvalidOperationException("The plugin context is not set by a terminal");
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface IPluginIntegrationService
    {
        string GetApplicationVersion();
        string GetConfigsDirectoryPath();
        string GetDataStorageDirectoryPath();
    }

    public interface IOperationService
    {
        ICredentials GetCredentials();
        ITerminalsGroup GetHostTerminalsGroup();
        IReadOnlyList<IRestaurantSection> GetRestaurantSections();
        IReadOnlyList<ITable> GetTables();
        ITable GetTableById(Guid tableId);
        IReadOnlyList<IUser> GetUsers();
        IReadOnlyList<IProduct> GetActiveProducts();
        IProduct GetProductById(Guid productId);
        IReadOnlyList<IPaymentType> GetPaymentTypes();

        IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeClosed = false);
        IOrder GetOrderById(Guid orderId);
        IReadOnlyList<IDeliveryOrder> GetDeliveryOrders(bool includeDeletedAndClosed = false);
        IDeliveryOrder GetDeliveryOrderById(Guid orderId);

        IEditSession CreateEditSession();
        void SubmitChanges(ICredentials credentials, IEditSession editSession);

        void PrintOrderItems(ICredentials credentials, IOrder order, IEnumerable<IOrderCookingItem> items);
        void PrintBillCheque(ICredentials credentials, IOrder order);
        void CancelBill(ICredentials credentials, IOrder order);
        /// <summary>Pays what is left of the order with the payment type (cash when null) and closes it.</summary>
        void PayOrder(ICredentials credentials, IOrder order, IPaymentType paymentType);
        IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData,
            IPaymentDataContext paymentDataContext, IPaymentType paymentType, IOrder order, ICredentials credentials);
        void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem);

        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool isDefault);
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> callback);
        void AddErrorMessage(string message, string title, TimeSpan timeout);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; }
        IObservable<(IOrder Order, IUser Cashier)> OrderStorned { get; }
        IObservable<(IUser Cashier, IPointOfSale PointOfSale)> CafeSessionOpening { get; }
    }

    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
            IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier,
            IReceiptPrinter printer, IViewManager viewManager);
        void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>Pays what is left of the order in cash and closes it.</summary>
        public static void PayOrder(this IOperationService operationService, ICredentials credentials, IOrder order)
            => operationService.PayOrder(credentials, order, null);
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>The licence module that the terminal must grant before the plug-in's licensed parts work.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;
        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message) { }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException() : base("Payment action failed") { }
        public PaymentActionFailedException(string message) : base(message) { }
    }

    public class EntityAlreadyInUseException : Exception
    {
        public EntityAlreadyInUseException(string message) : base(message) { }
    }

    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message) { }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        /// <summary>Index of the chosen item, or -1 when the chooser is cancelled.</summary>
        int ShowChooserPopup(string title, IReadOnlyList<string> items);
        /// <summary>The entered value, or null when the dialog is cancelled.</summary>
        IInputDialogResult ShowInputDialog(string title, InputDialogTypes type, int? initialValue);
    }

    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.Data.View
{
    public enum InputDialogTypes
    {
        Number,
    }

    public interface IInputDialogResult
    {
    }

    public class NumberInputDialogResult : IInputDialogResult
    {
        public NumberInputDialogResult(decimal number) => Number = number;
        public decimal Number { get; }
    }
}

namespace Resto.Front.Api.Editors
{
    public interface IEditSession
    {
        void AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuestItem guest);
        void AddOrderGuest(Guid guestId, string name, IOrder order);
        void DeleteOrderGuest(IOrder order, IOrderGuestItem guest);
        void SetDeliveryDelivered(IDeliveryOrderStub order);
        void ChangeDeliveryActualDeliverTime(DateTime actualDeliverTime, IDeliveryOrderStub order);
        void SetDeliveryCloseTime(DateTime closeTime, IDeliveryOrderStub order);
    }
}

namespace Resto.Front.Api.Editors.Stubs
{
    /// <summary>A delivery order as an edit session takes it.</summary>
    public interface IDeliveryOrderStub : IEntity
    {
    }
}
