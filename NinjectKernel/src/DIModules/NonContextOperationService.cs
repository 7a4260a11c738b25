/*
 * Implements IOperationService for code that runs with no terminal behind it. Listing calls
 * succeed with nothing in them, so a caller that only reads lists keeps working. Any call that
 * needs one entity, credentials, an edit session or an action at the terminal stops at once,
 * without looking at its arguments.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Orders.Payments;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.UI;

namespace NinjectKernel.DIModules
{
    /// <summary>
    /// Without a terminal there is no restaurant: lists are empty, and every lookup, change or
    /// registration throws NotImplementedException.
    /// </summary>
    public class NonContextOperationService : IOperationService
    {
        /// <summary>
        /// Returns a new zero-length array on each call; with no elements, a caller cannot change
        /// anything through it.
        /// </summary>
        public IReadOnlyList<IRestaurantSection> GetRestaurantSections() => new IRestaurantSection[0];

        public IReadOnlyList<ITable> GetTables() => new ITable[0];

        public IReadOnlyList<IUser> GetUsers() => new IUser[0];

        public IReadOnlyList<IProduct> GetActiveProducts() => new IProduct[0];

        /// <summary>
        /// Empty, so GetEtiquettePaymentType over this service finds no match and throws its
        /// InvalidOperationException instead of NotImplementedException.
        /// </summary>
        public IReadOnlyList<IPaymentType> GetPaymentTypes() => new IPaymentType[0];

        /// <summary>
        /// Both flags are ignored, as there are no orders for them to filter.
        /// </summary>
        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeClosed = false) => new IOrder[0];

        public IReadOnlyList<IDeliveryOrder> GetDeliveryOrders(bool includeDeletedAndClosed = false) => new IDeliveryOrder[0];

        /// <summary>
        /// With no credentials to get, a caller that fetches them before a change, print or payment
        /// already fails here.
        /// </summary>
        public ICredentials GetCredentials() => throw new NotImplementedException();

        public ITerminalsGroup GetHostTerminalsGroup() => throw new NotImplementedException();

        /// <summary>
        /// Every id, found or not, throws the same NotImplementedException.
        /// </summary>
        public ITable GetTableById(Guid tableId) => throw new NotImplementedException();

        public IProduct GetProductById(Guid productId) => throw new NotImplementedException();

        public IOrder GetOrderById(Guid orderId) => throw new NotImplementedException();

        public IDeliveryOrder GetDeliveryOrderById(Guid orderId) => throw new NotImplementedException();

        /// <summary>
        /// No edit session can exist, so this service never gives SubmitChanges one.
        /// </summary>
        public IEditSession CreateEditSession() => throw new NotImplementedException();

        public void SubmitChanges(ICredentials credentials, IEditSession editSession) => throw new NotImplementedException();

        public void PrintOrderItems(ICredentials credentials, IOrder order, IEnumerable<IOrderCookingItem> items) => throw new NotImplementedException();

        public void PrintBillCheque(ICredentials credentials, IOrder order) => throw new NotImplementedException();

        public void CancelBill(ICredentials credentials, IOrder order) => throw new NotImplementedException();

        public void PayOrder(ICredentials credentials, IOrder order, IPaymentType paymentType) => throw new NotImplementedException();

        public IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData,
            IPaymentDataContext paymentDataContext, IPaymentType paymentType, IOrder order, ICredentials credentials) => throw new NotImplementedException();

        public void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem) => throw new NotImplementedException();

        /// <summary>
        /// Throws instead of returning a registration, so the caller gets nothing to dispose.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool isDefault) => throw new NotImplementedException();

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> callback) => throw new NotImplementedException();

        /// <summary>
        /// The message is neither shown nor kept, and a caller reporting an error this way gets a
        /// NotImplementedException in its place.
        /// </summary>
        public void AddErrorMessage(string message, string title, TimeSpan timeout) => throw new NotImplementedException();
    }
}
