// Part of the stand-in terminal (stubs/FrontHost), which stands in for the point-of-sale front terminal
// for local runs and tests. This file: the terminal's services (operations, notifications, integration,
// log, view manager) over the in-memory restaurant, and the start and stop of the plug-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text;
using Resto.Front.Api;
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
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace FrontHost
{
    public partial class Terminal : IOperationService, INotificationService, IPluginIntegrationService, ILog, IViewManager, IDisposable
    {
        // One lock guards the orders, the revision counter, the buttons and the error messages;
        // notifications are raised after leaving it, on the calling thread.
        private readonly object sync = new object();
        private readonly object outputSync = new object();
        private readonly TextWriter output;
        private readonly Restaurant restaurant;
        private readonly string configsDirectory;
        private readonly string dataDirectory;
        private readonly string revisionFile;
        private readonly List<MenuButton> buttons = new List<MenuButton>();
        private readonly List<string> errorMessages = new List<string>();
        private readonly List<IFrontPlugin> plugins = new List<IFrontPlugin>();
        private readonly IReceiptPrinter receiptPrinter = new ReceiptPrinter();
        private int revision;

        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly Subject<EntityChangedEventArgs<IDeliveryOrder>> deliveryOrderChanged = new Subject<EntityChangedEventArgs<IDeliveryOrder>>();
        private readonly Subject<(IOrder Order, IUser Cashier)> orderStorned = new Subject<(IOrder Order, IUser Cashier)>();
        private readonly Subject<(IUser Cashier, IPointOfSale PointOfSale)> cafeSessionOpening = new Subject<(IUser Cashier, IPointOfSale PointOfSale)>();

        public Terminal(string dataFile, string baseDirectory, TextWriter output)
        {
            this.output = output ?? throw new ArgumentNullException(nameof(output));
            restaurant = Restaurant.Load(dataFile);
            ApplicationVersion = restaurant.ApplicationVersion;
            configsDirectory = Directory.CreateDirectory(Path.Combine(baseDirectory, "configs")).FullName;
            dataDirectory = Directory.CreateDirectory(Path.Combine(baseDirectory, "data")).FullName;
            // A terminal's revision counter only rises, across restarts too: it goes on from the last one given out.
            revisionFile = Path.Combine(dataDirectory, "terminal_revision.txt");
            if (File.Exists(revisionFile)) revision = int.Parse(File.ReadAllText(revisionFile), CultureInfo.InvariantCulture);
            foreach (var order in restaurant.Orders)
            {
                order.Revision = ++revision;
            }
            SaveRevision();
        }

        public string ApplicationVersion { get; set; }

        /// <summary>Where the view manager reads the answers to its choosers and dialogs.</summary>
        public TextReader Input { get; set; }

        public IFrontPlugin Plugin => plugins.FirstOrDefault();

        public IReadOnlyList<string> MenuButtons { get { lock (sync) return buttons.Select(button => button.Caption).ToList(); } }

        public IReadOnlyList<string> ErrorMessages { get { lock (sync) return errorMessages.ToList(); } }

        public IOrder OrderByNumber(int number)
        {
            lock (sync)
            {
                return restaurant.Orders.FirstOrDefault(order => order.Number == number)
                    ?? throw new EntityNotFoundException($"Order №{number} not found");
            }
        }

        /// <summary>Hands the services to the plug-in and creates its IFrontPlugin classes, as a terminal does.</summary>
        public void Start(string pluginAssemblyPath)
        {
            PluginContext.SetHost(this, this, this, this);
            Type[] types;
            try
            {
                if (!File.Exists(pluginAssemblyPath)) throw new FileNotFoundException($"no file {pluginAssemblyPath}");
                types = Assembly.LoadFrom(pluginAssemblyPath).GetTypes();
            }
            catch (Exception e)
            {
                Print($"plugin failed to load: {e.Message}");
                return;
            }
            foreach (var type in types.Where(t => t.IsClass && t.IsPublic && !t.IsAbstract && typeof(IFrontPlugin).IsAssignableFrom(t)))
            {
                try
                {
                    plugins.Add((IFrontPlugin)Activator.CreateInstance(type));
                    Print($"plugin started: {type.FullName}");
                }
                catch (Exception e)
                {
                    Print($"plugin failed to start: {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}");
                }
            }
        }

        public void Dispose()
        {
            foreach (var plugin in plugins)
            {
                try
                {
                    plugin.Dispose();
                }
                catch (Exception e)
                {
                    Print($"plugin failed to stop: {e.Message}");
                }
            }
            plugins.Clear();
            PluginContext.SetHost(null, null, null, null);
        }

        // IOperationService: reading (the loaded data never changes; orders are read under the lock)
        public ICredentials GetCredentials() => restaurant.Credentials;
        public ITerminalsGroup GetHostTerminalsGroup() => restaurant.HostGroup;
        public IReadOnlyList<IRestaurantSection> GetRestaurantSections() => restaurant.Sections;
        public IReadOnlyList<ITable> GetTables() => restaurant.Tables;
        public ITable GetTableById(Guid tableId) => restaurant.Tables.FirstOrDefault(table => table.Id == tableId) ?? throw NotFound("Table", tableId);
        public IReadOnlyList<IUser> GetUsers() => restaurant.Users;
        public IReadOnlyList<IProduct> GetActiveProducts() => restaurant.Products.Where(product => product.IsActive).ToList();
        public IProduct GetProductById(Guid productId) => FindProduct(productId);
        public IReadOnlyList<IPaymentType> GetPaymentTypes() => restaurant.PaymentTypes;

        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeClosed = false)
        {
            lock (sync)
            {
                return restaurant.Orders
                    .Where(order => includeDeleted || order.Status != OrderStatus.Deleted)
                    .Where(order => includeClosed || order.Status != OrderStatus.Closed)
                    .ToList<IOrder>();
            }
        }

        public IOrder GetOrderById(Guid orderId)
        {
            lock (sync) return FindOrder(orderId);
        }

        public IReadOnlyList<IDeliveryOrder> GetDeliveryOrders(bool includeDeletedAndClosed = false)
        {
            lock (sync)
            {
                return restaurant.Orders.OfType<DeliveryOrder>()
                    .Where(order => includeDeletedAndClosed || (order.Status != OrderStatus.Closed && order.Status != OrderStatus.Deleted))
                    .ToList<IDeliveryOrder>();
            }
        }

        public IDeliveryOrder GetDeliveryOrderById(Guid orderId)
        {
            lock (sync) return FindOrder(orderId) as DeliveryOrder ?? throw NotFound("Delivery order", orderId);
        }

        // IOperationService: changing
        public IEditSession CreateEditSession() => new EditSession(this);

        public void SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            var session = editSession as EditSession ?? throw new ArgumentException("The edit session was not created by this terminal");
            Notify(Change(draft => session.Changes.ForEach(change => change(draft))));
        }

        public void PrintOrderItems(ICredentials credentials, IOrder order, IEnumerable<IOrderCookingItem> items)
        {
            var itemIds = (items ?? throw new ArgumentNullException(nameof(items))).Select(item => item.Id).ToList();
            ChangeOne(IdOf(order), draft =>
            {
                foreach (var itemId in itemIds)
                {
                    var item = draft.ItemList.Find(i => i.Id == itemId) ?? throw NotFound("Order item", itemId);
                    if (item.Status == OrderItemStatus.NotPrinted) item.Status = OrderItemStatus.Printed;
                }
            });
        }

        public void PrintBillCheque(ICredentials credentials, IOrder order) => ChangeOne(IdOf(order), draft =>
        {
            if (draft.Status != OrderStatus.New) throw new InvalidOperationException($"order is not open (order №{draft.Number} is {draft.Status})");
            draft.Status = OrderStatus.Bill;
        });

        public void CancelBill(ICredentials credentials, IOrder order) => ChangeOne(IdOf(order), draft =>
        {
            if (draft.Status != OrderStatus.Bill) throw new InvalidOperationException($"order has no bill (order №{draft.Number} is {draft.Status})");
            draft.Status = OrderStatus.New;
        });

        /// <summary>
        /// No payment device is involved: the unpaid rest is booked as one processed payment, in
        /// cash when no type is given, and the order becomes Paid even when nothing was left to
        /// pay.
        /// </summary>
        public void PayOrder(ICredentials credentials, IOrder order, IPaymentType paymentType) => ChangeOne(IdOf(order), draft =>
        {
            if (draft.Status == OrderStatus.Paid || draft.Status == OrderStatus.Closed)
                throw new PaymentActionFailedException($"Order №{draft.Number} is already closed");
            var rest = draft.ResultSum - draft.ProcessedPaymentsSum;
            if (rest > 0)
                draft.PaymentList.Add(new PaymentItem { Sum = rest, Type = paymentType ?? restaurant.Cash, IsProcessed = true });
            draft.Status = OrderStatus.Paid;
        });

        public IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData,
            IPaymentDataContext paymentDataContext, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            var payment = new PaymentItem { Sum = sum, Type = paymentType ?? throw new ArgumentNullException(nameof(paymentType)), IsProcessed = isProcessed };
            ChangeOne(IdOf(order), draft => draft.PaymentList.Add(payment));
            return payment;
        }

        public void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem)
        {
            var paymentId = IdOf(paymentItem);
            ChangeOne(IdOf(order), draft =>
            {
                var payment = draft.PaymentList.Find(p => p.Id == paymentId) ?? throw NotFound("Payment item", paymentId);
                payment.IsProcessed = true;
                payment.IsPrepay = true;
            });
        }

        /// <summary>
        /// Always throws, whatever the processor, so no payment system is ever registered here,
        /// while a licensed terminal registers it and returns a handle that removes it again.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool isDefault)
            => throw new LicenseRestrictionException($"The terminal has no licence for the payment system '{paymentProcessor?.PaymentSystemName}'");

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> callback)
        {
            var button = new MenuButton { Caption = caption, Callback = callback ?? throw new ArgumentNullException(nameof(callback)) };
            lock (sync) buttons.Add(button);
            return Disposable.Create(() => { lock (sync) buttons.Remove(button); });
        }

        /// <summary>
        /// The timeout is ignored: the message is printed once and kept in ErrorMessages for the
        /// lifetime of the terminal, where a terminal shows it on its screen for that time.
        /// </summary>
        public void AddErrorMessage(string message, string title, TimeSpan timeout)
        {
            lock (sync) errorMessages.Add(message);
            Print($"error message: {title}: {message}");
        }

        // INotificationService, IPluginIntegrationService, ILog
        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => orderChanged;
        public IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged => deliveryOrderChanged;
        public IObservable<(IOrder Order, IUser Cashier)> OrderStorned => orderStorned;
        public IObservable<(IUser Cashier, IPointOfSale PointOfSale)> CafeSessionOpening => cafeSessionOpening;

        public string GetApplicationVersion() => ApplicationVersion;
        public string GetConfigsDirectoryPath() => configsDirectory;
        public string GetDataStorageDirectoryPath() => dataDirectory;

        /// <summary>
        /// Log lines go to the same console output as everything else, with a level prefix.
        /// </summary>
        public void Info(string message) => Print("[INFO] " + message);
        public void Warn(string message) => Print("[WARN] " + message);
        public void Error(string message) => Print("[ERROR] " + message);
        public void Error(string message, Exception exception) => Print($"[ERROR] {message}: {exception?.Message}");

        // IViewManager: the answers are read from Input
        public int ShowChooserPopup(string title, IReadOnlyList<string> items)
        {
            if (items == null || items.Count == 0)
            {
                Print($"{title}: nothing to choose");
                return -1;
            }
            var text = new StringBuilder(title);
            for (var i = 0; i < items.Count; i++)
            {
                text.AppendLine().Append($"  {i + 1}. {items[i]}");
            }
            Print(text.ToString());
            var answer = Input?.ReadLine()?.Trim();
            return int.TryParse(answer, NumberStyles.None, CultureInfo.InvariantCulture, out var number) && number >= 1 && number <= items.Count
                ? number - 1
                : -1;
        }

        /// <summary>
        /// The dialog type is ignored and every answer is read as a number. An empty line takes
        /// initialValue (null when there is none), while no Input, end of input or text that is not
        /// a number give null.
        /// </summary>
        public IInputDialogResult ShowInputDialog(string title, InputDialogTypes type, int? initialValue)
        {
            Print($"{title} [{initialValue}]");
            var answer = Input?.ReadLine()?.Trim();
            if (answer == null) return null;
            if (answer.Length == 0) return initialValue.HasValue ? new NumberInputDialogResult(initialValue.Value) : null;
            return decimal.TryParse(answer, NumberStyles.Number, CultureInfo.InvariantCulture, out var number) ? new NumberInputDialogResult(number) : null;
        }

        // Changes, revisions and notifications
        /// <summary>
        /// Applies a change to copies of the orders it touches (asked for by id), all or nothing; then gives each
        /// changed order the next terminal-wide revision and puts it in place of the old one.
        /// </summary>
        private List<Order> Change(Action<Func<Guid, Order>> apply)
        {
            var drafts = new List<Order>();
            lock (sync)
            {
                Order Draft(Guid orderId)
                {
                    var draft = drafts.Find(order => order.Id == orderId);
                    if (draft == null) drafts.Add(draft = FindOrder(orderId).Copy());
                    return draft;
                }

                apply(Draft);
                foreach (var draft in drafts)
                {
                    draft.Revision = ++revision;
                    restaurant.Orders[restaurant.Orders.FindIndex(order => order.Id == draft.Id)] = draft;
                }
                SaveRevision();
            }
            return drafts;
        }

        private void SaveRevision() => File.WriteAllText(revisionFile, revision.ToString(CultureInfo.InvariantCulture));

        private void ChangeOne(Guid orderId, Action<Order> apply) => Notify(Change(draft => apply(draft(orderId))));

        private void Notify(IEnumerable<Order> changed)
        {
            foreach (var order in changed)
            {
                if (order is DeliveryOrder deliveryOrder)
                    Raise(deliveryOrderChanged, new EntityChangedEventArgs<IDeliveryOrder>(deliveryOrder));
                else
                    Raise(orderChanged, new EntityChangedEventArgs<IOrder>(order));
            }
        }

        /// <summary>A failing subscriber is logged; it does not fail the change that raised the notification.</summary>
        private void Raise<T>(Subject<T> subject, T value)
        {
            try
            {
                subject.OnNext(value);
            }
            catch (Exception e)
            {
                Error("A notification handler failed", e);
            }
        }

        private Order FindOrder(Guid orderId) => restaurant.Orders.Find(order => order.Id == orderId) ?? throw NotFound("Order", orderId);

        private Product FindProduct(Guid productId) => restaurant.Products.Find(product => product.Id == productId) ?? throw NotFound("Product", productId);

        private static Guid IdOf(IEntity entity) => (entity ?? throw new ArgumentNullException(nameof(entity))).Id;

        private static EntityNotFoundException NotFound(string what, Guid id) => new EntityNotFoundException($"{what} {id} not found");

        private void Print(string text)
        {
            lock (outputSync)
            {
                output.WriteLine(text);
                output.Flush();
            }
        }

        /// <summary>Records its calls; SubmitChanges applies them in order to the orders' copies.</summary>
        private sealed class EditSession : IEditSession
        {
            private readonly Terminal terminal;
            public readonly List<Action<Func<Guid, Order>>> Changes = new List<Action<Func<Guid, Order>>>();

            public EditSession(Terminal terminal) => this.terminal = terminal;

            public void AddOrderProductItem(decimal amount, IProduct product, IOrder order, IOrderGuestItem guest)
            {
                Guid orderId = IdOf(order), productId = IdOf(product), guestId = IdOf(guest);
                Changes.Add(draft =>
                {
                    var target = draft(orderId);
                    var item = new OrderItem { Id = Guid.NewGuid(), Amount = amount, Status = OrderItemStatus.NotPrinted, Product = terminal.FindProduct(productId) };
                    item.Price = item.Product.Price;
                    item.Guest = target.GuestList.Find(g => g.Id == guestId) ?? throw NotFound("Guest", guestId);
                    target.ItemList.Add(item);
                });
            }

            public void AddOrderGuest(Guid guestId, string name, IOrder order)
            {
                var orderId = IdOf(order);
                Changes.Add(draft => draft(orderId).GuestList.Add(new Guest { Id = guestId, Name = name }));
            }

            public void DeleteOrderGuest(IOrder order, IOrderGuestItem guest)
            {
                Guid orderId = IdOf(order), guestId = IdOf(guest);
                Changes.Add(draft =>
                {
                    var target = draft(orderId);
                    if (target.GuestList.RemoveAll(g => g.Id == guestId) == 0) throw NotFound("Guest", guestId);
                    target.ItemList.RemoveAll(item => item.Guest.Id == guestId);
                });
            }

            public void SetDeliveryDelivered(IDeliveryOrderStub order)
                => ChangeDelivery(order, delivery => delivery.DeliveryStatus = DeliveryStatus.Delivered);

            public void ChangeDeliveryActualDeliverTime(DateTime actualDeliverTime, IDeliveryOrderStub order)
                => ChangeDelivery(order, delivery => delivery.ActualDeliverTime = actualDeliverTime);

            public void SetDeliveryCloseTime(DateTime closeTime, IDeliveryOrderStub order) => ChangeDelivery(order, delivery =>
            {
                delivery.CloseTime = closeTime;
                delivery.DeliveryStatus = DeliveryStatus.Closed;
                delivery.Status = OrderStatus.Closed;
            });

            private void ChangeDelivery(IDeliveryOrderStub order, Action<DeliveryOrder> change)
            {
                var orderId = IdOf(order);
                Changes.Add(draft => change(draft(orderId) as DeliveryOrder ?? throw NotFound("Delivery order", orderId)));
            }
        }

        private sealed class MenuButton
        {
            public string Caption;
            public Action<(IViewManager ViewManager, IReceiptPrinter ReceiptPrinter)> Callback;
        }

        private sealed class ReceiptPrinter : IReceiptPrinter
        {
        }
    }
}
