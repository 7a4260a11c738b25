/*
 * Connects a socket client to the Resto.Front plugin API. The socket client asks for tables,
 * waiters or dishes, or for changes to orders. The constructor hooks one handler into each socket
 * client event. Read handlers map API entities into the socket models and send the list back.
 * Write handlers route their change through MakeIsolatedChanges, which marks the order as ignored
 * and runs the edit. It then re-reads the order, caches its revision against the transaction id,
 * and pushes the updated order through EtiquetteOrderUpdater. Every handler catches its own
 * exceptions and answers the socket client with success false and the exception message.
 */
namespace EventHandler
{
    using EtiquetteSocketClients;
    using EtiquetteSocketClients.Models;
    using LogManager;
    using Newtonsoft.Json;
    using Resto.Front.Api;
    using Resto.Front.Api.Data.Common;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Data.Orders.Payments;
    using Resto.Front.Api.Data.Payments;
    using Resto.Front.Api.Data.Security;
    using Resto.Front.Api.Editors;
    using Resto.Front.Api.Exceptions;
    using Resto.Front.Api.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;
    using CacheManager;
    using CacheManager.Models;
    using EventHandler.Helpers;
    using EventHandler.Models;
    using Ninject;
    using NinjectKernel;
    using PluginKernel.Extensions;

    public class EtiquetteEventsHandler : IDisposable
    {
        /// <summary>
        /// Logger named after this class, so entries from every handler share one logger name.
        /// </summary>
        private readonly ILogger Logger;

        private readonly CompositeDisposable Subscriptions;

        /// <summary>
        /// Resolved once in the constructor; the same client gets both the event handlers and all
        /// replies sent from them.
        /// </summary>
        private readonly IEtiquetteSocketClient EtiquetteSocketClient;

        /// <summary>
        /// Resolved from PluginDIController on every access rather than cached, so each call goes
        /// to whatever instance the container returns at that moment.
        /// </summary>
        private IOperationService OperationService => PluginDIController.Get<IOperationService>();

        public EtiquetteEventsHandler()
        {
            this.Subscriptions = new CompositeDisposable();
            this.Logger = LogDIController.GetLogger(nameof(EtiquetteEventsHandler));
            this.EtiquetteSocketClient = EtiquetteDIController.Get<IEtiquetteSocketClient>();

            // Each socket event property gets one handler delegate. Assigning replaces any handler
            // set before, so this object handles these events only while its delegates are the
            // ones set.
            this.EtiquetteSocketClient.GetUpdateListOfTablesEvent = this.HandlingGetUpdateListOfTablesEvent;
            this.EtiquetteSocketClient.GetUpdateListOfEmployeesEvent = this.HandlingGetUpdateListOfEmployeesEvent;
            this.EtiquetteSocketClient.GetUpdateListOfProductsEvent = this.HandlingGetUpdateListOfProductsEvent;
            this.EtiquetteSocketClient.AddItemsEvent = this.HandlingAddItemEvent;
            this.EtiquetteSocketClient.AddPrepayEvent = this.HandlingAddPrepayEvent;
            this.EtiquetteSocketClient.OrderBillEvent = this.HandlingOrderBillEvent;
            this.EtiquetteSocketClient.OrderBillCancelEvent = this.HandlingOrderBillCancelEvent;
            this.EtiquetteSocketClient.OrderCloseEvent = this.HandlingOrderCloseEvent;
            this.EtiquetteSocketClient.SubscribeToTableEvent = this.HandlingSubscribeToTableEvent;
            this.EtiquetteSocketClient.AddGuestEvent = this.HandlingAddGuestEvent;
            this.EtiquetteSocketClient.DeleteGuestEvent = this.HandlingDeleteGuestEvent;
        }

        /// <summary>
        /// Sends only the sections whose terminal group Id equals the host terminal group Id, each
        /// with a flat Id and Name list of its tables. On any failure it sends an empty list with
        /// the error instead, so the caller always gets a reply.
        /// </summary>
        public void HandlingGetUpdateListOfTablesEvent()
        {
            try
            {
                var terminalsGroup = this.OperationService.GetHostTerminalsGroup();
                var result = this.OperationService.GetRestaurantSections()
                    .Where(item => item.TerminalsGroup.Id == terminalsGroup.Id)
                    .Select(section => new RestaurantSection
                    {
                        Id = section.Id,
                        Name = section.Name,
                        Tables = section.Tables.Select(table => new RestaurantTable
                        {
                            Id = table.Id,
                            Name = table.Name
                        }).ToList().AsReadOnly()
                    }).ToList();

                this.EtiquetteSocketClient.SendTables(result);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendTables(new List<RestaurantSection>(), success: false, error: e.Message);
            }
        }

        public void HandlingGetUpdateListOfEmployeesEvent()
        {
            try
            {
                // Only users of type Waiter pass the filter. Each one is copied field by field
                // into the socket User model rather than sent as the API object.
                var result = this.OperationService.GetUsers()
                    .Where(item => item.Type == UserType.Waiter)
                    .Select(item => new User
                    {
                        Id = item.Id,
                        Name = item.Name,
                        Type = item.Type,
                        Card = item.Card,
                        CellPhone = item.CellPhone,
                        Code = item.Code,
                        TaxpayerId = item.TaxpayerId,
                        InsuranceNumber = item.InsuranceNumber,
                        IsSessionOpen = item.IsSessionOpen,
                    })
                    .ToList();

                this.EtiquetteSocketClient.SendEmployees(result);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendEmployees(new List<User>(), success: false, error: e.Message);
            }
        }

        /// <summary>
        /// On failure, this sends an empty product list flagged as unsuccessful, the same as the
        /// tables and employees handlers do.
        /// </summary>
        public void HandlingGetUpdateListOfProductsEvent()
        {
            try
            {
                // A product is sent only if it is a Dish and its Name is not null, empty or
                // whitespace. Category, Scale and the scale's DefaultSize map to null when they
                // are missing, so a dish without a scale still goes out with ProductScale null.
                var result = this.OperationService.GetActiveProducts()
                    .Where(item => !string.IsNullOrWhiteSpace(item.Name))
                    .Where(item => item.Type == Resto.Front.Api.Data.Assortment.ProductType.Dish)
                    .Select(item => new Product
                    {
                        Id = item.Id,
                        Name = item.Name,
                        FullName = item.FullName,
                        CanSetOpenPrice = item.CanSetOpenPrice,
                        DefaultCourse = item.DefaultCourse,
                        Description = item.Description,
                        DescriptionForeign = item.DescriptionForeign,
                        ExpirationTime = item.ExpirationTime,
                        FastCode = item.FastCode,
                        FoodValueCaloricity = item.FoodValueCaloricity,
                        FoodValueCarbohydrate = item.FoodValueCarbohydrate,
                        FoodValueFat = item.FoodValueFat,
                        FoodValueProtein = item.FoodValueProtein,
                        ForeignName = item.ForeignName,
                        HasMenuImage = item.HasMenuImage,
                        ImmediateCookingStart = item.ImmediateCookingStart,
                        IsActive = item.IsActive,
                        KitchenName = item.KitchenName,
                        MeasuringUnitName = item.MeasuringUnitName,
                        MenuIndex = item.MenuIndex,
                        Number = item.Number,
                        Price = item.Price,
                        TaxPercent = item.TaxPercent,
                        Type = item.Type,
                        ProductCategory = item.Category == null
                            ? null
                            : new ProductCategory
                            {
                                Id = item.Category.Id,
                                Name = item.Category?.Name,
                            },
                        ProductScale = item.Scale == null
                            ? null
                            : new ProductScale
                            {
                                Id = item.Scale.Id,
                                Name = item.Scale.Name,
                                DefaultSizeObject = item.Scale.DefaultSize == null
                                    ? null
                                    : new ProductSize
                                    {
                                        Id = item.Scale.DefaultSize.Id,
                                        Name = item.Scale.DefaultSize.Name,
                                        MenuIndex = item.Scale.DefaultSize.MenuIndex,
                                        KitchenName = item.Scale.DefaultSize.KitchenName
                                    },
                            },
                    }).ToList();

                this.EtiquetteSocketClient.SendProducts(result);
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendProducts(new List<Product>(), success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Adds each requested item to the order in a single edit session that is submitted once. A
        /// missing TransactionId becomes Guid.Empty throughout.
        /// </summary>
        public void HandlingAddItemEvent(AddItemsArg arg)
        {
            try
            {
                var credentials = this.OperationService.GetCredentials();
                var order = this.OperationService.GetOrderById(arg.OrderId);

                // Failures inside this lambda are caught and reported by MakeIsolatedChanges with
                // the order attached. The catch below only sees failures from reading credentials
                // or the order, including a null order, and reports them with an empty order
                // string.
                this.MakeIsolatedChanges(credentials, order, arg.TransactionId ?? Guid.Empty, (credentials, order, transactionId) =>
                {
                    var editSession = this.OperationService.CreateEditSession();

                    arg.Items.ToList().ForEach(item =>
                    {
                        // First throws when no guest of the order has item.GuestId. That aborts
                        // the whole submit, because the exception escapes the lambda before
                        // SubmitChanges runs.
                        var guest = order.Guests.First(guest => guest.Id == item.GuestId);
                        var product = this.OperationService.GetProductById(item.ProductId);

                        editSession.AddOrderProductItem(item.Amount, product, order, guest);
                    });

                    // Nothing is applied until this call; the items are only queued in the edit
                    // session before it.
                    this.OperationService.SubmitChanges(credentials, editSession);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendOrder(String.Empty, DateTimeOffset.Now, arg.TransactionId ?? Guid.Empty, success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Adds an external payment of arg.Sum using the payment type returned by
        /// GetEtiquettePaymentType, then processes it as a prepayment.
        /// </summary>
        public void HandlingAddPrepayEvent(AddPrepayArg arg)
        {
            try
            {
                var credentials = this.OperationService.GetCredentials();
                var order = this.OperationService.GetOrderById(arg.OrderId);

                this.MakeIsolatedChanges(credentials, order, arg.TransactionId ?? Guid.Empty, (credentials, order, transactionId) =>
                {
                    var paymentType = this.OperationService.GetEtiquettePaymentType();

                    // The transaction id travels inside the payment as JSON custom data, so it can
                    // be read back from the payment item later.
                    var externalPaymentItemAdditionalData = new ExternalPaymentItemAdditionalData
                    {
                        CustomData = JsonConvert.SerializeObject(new EtiquetteAdditionalData
                        {
                            TransactionId = transactionId,
                        }),
                    };

                    var payment = this.OperationService.AddExternalPaymentItem(
                        arg.Sum,
                        false,
                        externalPaymentItemAdditionalData,
                        null,
                        paymentType,
                        order,
                        credentials);
                    
                    // The order object is a snapshot, so it is re-read after the payment is added.
                    // This lets ProcessPrepay get a version that already contains the new payment.
                    order = this.OperationService.GetOrderById(arg.OrderId);
                    // Uses PluginContext.Operations directly, unlike the other calls, which go
                    // through OperationService.
                    PluginContext.Operations.ProcessPrepay(credentials, order, payment);

                    order = PluginContext.Operations.GetOrderById(order.Id);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendOrder(String.Empty, DateTimeOffset.Now, arg.TransactionId ?? Guid.Empty, success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Sends any unprinted kitchen items to print first, then prints the bill cheque for the
        /// order.
        /// </summary>
        public void HandlingOrderBillEvent(OrderBillArg arg)
        {
            try
            {
                var credentials = this.OperationService.GetCredentials();
                var order = this.OperationService.GetOrderById(arg.OrderId);

                this.MakeIsolatedChanges(credentials, order, arg.TransactionId ?? Guid.Empty, (credentials, order, transactionId) =>
                {
                    // Example: an order with three cooking items, two still NotPrinted, prints
                    // those two and then the bill. Non-cooking items are never part of this list.
                    var cookingItems = order.Items
                        .OfType<IOrderCookingItem>()
                        .Where(i => i.Status == OrderItemStatus.NotPrinted)
                        .ToList();

                    // The print call is skipped when nothing is pending, so a fully printed order
                    // goes straight to the bill.
                    if (cookingItems.Any())
                    {
                        this.OperationService.PrintOrderItems(credentials, order, cookingItems);
                    }
                    this.OperationService.PrintBillCheque(credentials, order);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendOrder(String.Empty, DateTimeOffset.Now, arg.TransactionId ?? Guid.Empty, success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Cancels the printed bill of the order, inside the same isolated change and reply path as
        /// the other write handlers.
        /// </summary>
        public void HandlingOrderBillCancelEvent(OrderBillCancelArg arg)
        {
            try
            {
                var credentials = this.OperationService.GetCredentials();
                var order = this.OperationService.GetOrderById(arg.OrderId);

                this.MakeIsolatedChanges(credentials, order, arg.TransactionId ?? Guid.Empty, (credentials, order, transactionId) =>
                {
                    this.OperationService.CancelBill(credentials, order);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendOrder(String.Empty, DateTimeOffset.Now, arg.TransactionId ?? Guid.Empty, success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Closes the order by paying it through OperationService.PayOrder.
        /// </summary>
        public void HandlingOrderCloseEvent(OrderCloseArg arg)
        {
            try
            {
                var credentials = this.OperationService.GetCredentials();
                var order = this.OperationService.GetOrderById(arg.OrderId);

                this.MakeIsolatedChanges(credentials, order, arg.TransactionId ?? Guid.Empty, (credentials, order, transactionId) =>
                {
                    this.OperationService.PayOrder(credentials, order);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendOrder(String.Empty, DateTimeOffset.Now, arg.TransactionId ?? Guid.Empty, success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Records that the table is subscribed under this transaction id, then pushes the current
        /// state of each of its active orders.
        /// </summary>
        public void HandlingSubscribeToTableEvent(SubscribeToTableArg arg)
        {
            try
            {
                // Run before the cache write, so an unknown table id fails here and leaves the
                // subscription cache unchanged.
                var table = this.OperationService.GetTableById(arg.TableId);
                var transactionId = arg.TransactionId ?? Guid.Empty;
                // Keyed by the table id as a string. A new subscription to the same table
                // overwrites the previous transaction id.
                CacheRegionsLibrary.SubscriptionTablesCache.Set(arg.TableId.ToString(), new SubscriptionTableModel
                {
                    TransactionId = transactionId
                });

                // An order is pushed only if it sits on this table, is neither Closed nor Deleted,
                // and is not a banquet order. Example: a table with one open order and one banquet
                // order sends just the open one.
                this.OperationService.GetOrders(includeDeleted: false, includeClosed: true)
                    .Where(item => item.Tables.Any(tableItem => tableItem.Id == table.Id))
                    .Where(item =>
                        item.Status != OrderStatus.Closed
                        && item.Status != OrderStatus.Deleted)
                    .Where(item => !item.IsBanquetOrder)
                    .ToList()
                    .ForEach(item => EtiquetteOrderUpdater.EtiquetteOrderUpdate(item, transactionId));
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendOrder(string.Empty, DateTimeOffset.Now, arg.TransactionId ?? Guid.Empty, success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Adds a guest with the id and name given by the caller to the order through an edit
        /// session.
        /// </summary>
        private void HandlingAddGuestEvent(AddGuestArg arg)
        {
            try
            {
                var credentials = this.OperationService.GetCredentials();
                var order = this.OperationService.GetOrderById(arg.OrderId);

                this.MakeIsolatedChanges(credentials, order, arg.TransactionId ?? Guid.Empty, (credentials, order, transactionId) =>
                {
                    var editSession = this.OperationService.CreateEditSession();
                    editSession.AddOrderGuest(arg.GuestId, arg.GuestName, order);
                    this.OperationService.SubmitChanges(credentials, editSession);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendOrder(String.Empty, DateTimeOffset.Now, arg.TransactionId ?? Guid.Empty, success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Looks up the guest by id and deletes it from the order through an edit session.
        /// </summary>
        private void HandlingDeleteGuestEvent(DeleteGuestArg arg)
        {
            try
            {
                var credentials = this.OperationService.GetCredentials();
                var order = this.OperationService.GetOrderById(arg.OrderId);

                this.MakeIsolatedChanges(credentials, order, arg.TransactionId ?? Guid.Empty, (credentials, order, transactionId) =>
                {
                    var editSession = this.OperationService.CreateEditSession();
                    // First throws if the order has no guest with arg.GuestId. MakeIsolatedChanges
                    // then reports the failure with the order attached.
                    var guest = order.Guests.First(item => item.Id == arg.GuestId);
                    editSession.DeleteOrderGuest(order, guest);
                    this.OperationService.SubmitChanges(credentials, editSession);
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, e.Message);
                this.EtiquetteSocketClient.SendOrder(String.Empty, DateTimeOffset.Now, arg.TransactionId ?? Guid.Empty, success: false, error: e.Message);
            }
        }

        /// <summary>
        /// Внесение изменений в иммутабельный заказ
        /// </summary>
        /// 
        /// <param name="credentials">Учетные данные посетителя, вносящего изменения</param>
        /// 
        /// <param name="order">Иммутабельный заказ, в котором Устанавливается флаг игнорирования изменения, 
        /// после выполнения изменений флаг снимается, а вместо этого в кэш записывается ревизиия и 
        /// идентификатор транзакции, для того чтобы в др. плагинах можно было узнать id транзакции при 
        /// изменении заказа</param>
        /// 
        /// <param name="transactionId">Id транзакции</param>
        /// 
        /// <param name="actionChanges">Действия, которые нужно совершить в транзакции.
        /// Например: добавить платеж, добавить/изменить блюда и тд.</param>
        private void MakeIsolatedChanges(
            ICredentials credentials,
            IOrder order,
            Guid transactionId,
            Action<ICredentials, IOrder, Guid> actionChanges)
        {
            // These checks run before the try, so a null argument raises an exception to the
            // calling handler. No ignored id is set in that case.
            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }

            if (order == null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            if (actionChanges == null)
            {
                throw new ArgumentNullException(nameof(actionChanges));
            }

            try
            {
                // While the order id is registered as ignored, the change events produced by this
                // edit are marked to be ignored in OrderChangeEventsHandler. The finally block
                // removes the mark whether the action succeeds or fails.
                OrderChangeEventsHandler.SetIgnoredOrderId(order.Id);
                actionChanges.Invoke(credentials, order, transactionId);

                // Re-reads the order after the action so the revision cached below is the one the
                // edit produced, not the one passed in.
                order = this.OperationService.GetOrderById(order.Id);
                var revision = order.Revision.ToString();
                // Maps the new revision, as a string, to the transaction id, so the change can
                // later be linked back to this transaction through its revision.
                CacheRegionsLibrary.RevisionAuthorsCache.Set(revision, new RevisionAuthorModel
                {
                    TransactionId = transactionId
                });

                // Sends the refreshed order to the socket client with the transaction id, which
                // acts as the success reply.
                EtiquetteOrderUpdater.EtiquetteOrderUpdate(order, transactionId);
            }
            catch (EntityAlreadyInUseException entityEx)
            {
                Logger.Warning(entityEx.Message);
                // If the exception came after the re-read, order here is the refreshed snapshot.
                // Otherwise it is the order passed in.
                this.EtiquetteSocketClient.SendOrder(order, DateTimeOffset.Now, transactionId, success: false, error: entityEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
                this.EtiquetteSocketClient.SendOrder(order, DateTimeOffset.Now, transactionId, success: false, error: ex.Message);
            }
            finally
            {
                // Uses order.Id, which is the same id whichever snapshot order holds at this
                // point, so the mark set above is always the one removed.
                OrderChangeEventsHandler.DeleteIgnoredOrderId(order.Id);
            }
        }

        /// <summary>
        /// Standard dispose pattern: disposes the subscriptions and stops the finalizer from
        /// running.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only disposes Subscriptions when called from Dispose(), not from the finalizer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && this.Subscriptions != null)
            {
                this.Subscriptions.Dispose();
            }
        }

        /// <summary>
        /// The finalizer passes false, so it releases nothing managed.
        /// </summary>
        ~EtiquetteEventsHandler()
        {
            Dispose(false);
        }
    }
}
