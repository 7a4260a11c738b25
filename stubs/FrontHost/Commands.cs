// Part of the stand-in terminal (stubs/FrontHost), which stands in for the point-of-sale front terminal
// for local runs and tests. This file: the typed commands that show the restaurant and change it the way a
// cashier would, so that the terminal raises its notifications.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;

namespace FrontHost
{
    public partial class Terminal
    {
        private const string Help = @"commands:
  help                          this list
  buttons                       the plug-ins menu buttons
  click N                       run button N (its choosers and dialogs read the next lines)
  orders                        one line per order
  order N                       order N as JSON
  edit N PRODUCT_NUMBER [AMOUNT] add a product for the order's first guest
  pay N                         table order: pay in cash; delivery order: cash prepayment of the rest
  storno N                      undo the payment of a paid order
  delivery N New|Waiting|OnWay|Delivered
  cook N NotPrinted|Printed|CookingStarted|CookingCompleted
  session                       open a cash session
  quit                          stop the plug-in and exit";

        /// <summary>Runs one command line; a failing command prints one error line.</summary>
        public void Execute(string commandLine)
        {
            var words = (commandLine ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "help": Print(Help); break;
                    case "buttons": ListButtons(); break;
                    case "click": Click(Number(words, 1)); break;
                    case "orders": ListOrders(); break;
                    case "order": ShowOrder(Number(words, 1)); break;
                    case "edit": Edit(Number(words, 1), Word(words, 2), words.Length > 3 ? Amount(words[3]) : 1m); break;
                    case "pay": Pay(Number(words, 1)); break;
                    case "storno": Storno(Number(words, 1)); break;
                    case "delivery": SetDeliveryStatus(Number(words, 1), Word(words, 2)); break;
                    case "cook": SetCookingStatus(Number(words, 1), Word(words, 2)); break;
                    case "session": OpenSession(); break;
                    case "quit": break;
                    default: Print($"error: unknown command '{words[0]}' (type help)"); break;
                }
            }
            catch (Exception e)
            {
                Print($"error: {e.Message}");
            }
        }

        private void ListButtons()
        {
            var captions = MenuButtons;
            Print(captions.Count == 0 ? "no buttons" : string.Join(Environment.NewLine, captions.Select((caption, i) => $"  {i + 1}. {caption}")));
        }

        private void Click(int number)
        {
            MenuButton button;
            lock (sync)
            {
                if (number < 1 || number > buttons.Count) throw new ArgumentException($"no button {number}");
                button = buttons[number - 1];
            }
            button.Callback((this, receiptPrinter));
        }

        private void ListOrders()
        {
            lock (sync) Print(string.Join(Environment.NewLine, restaurant.Orders.Select(Describe)));
        }

        private void ShowOrder(int number)
        {
            var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Formatting = Formatting.Indented };
            settings.Converters.Add(new StringEnumConverter());
            Print(JsonConvert.SerializeObject(OrderByNumber(number), settings));
        }

        private void Edit(int number, string productNumber, decimal amount)
        {
            var order = OrderByNumber(number);
            var product = restaurant.Products.Find(p => p.Number == productNumber) ?? throw new ArgumentException($"no product with number {productNumber}");
            var guest = order.Guests.FirstOrDefault() ?? throw new InvalidOperationException($"order №{number} has no guest");
            var session = CreateEditSession();
            session.AddOrderProductItem(amount, product, order, guest);
            SubmitChanges(GetCredentials(), session);
            PrintOrder(number);
        }

        private void Pay(int number)
        {
            var order = OrderByNumber(number);
            if (order is DeliveryOrder)
            {
                ChangeOne(order.Id, draft =>
                {
                    var rest = draft.ResultSum - draft.ProcessedPaymentsSum;
                    if (rest <= 0) throw new InvalidOperationException($"order №{number} is already paid");
                    draft.PaymentList.Add(new PaymentItem { Sum = rest, Type = restaurant.Cash, IsProcessed = true, IsPrepay = true });
                });
            }
            else
            {
                PayOrder(GetCredentials(), order, null);
            }
            PrintOrder(number);
        }

        private void Storno(int number)
        {
            var changed = Change(draft =>
            {
                var order = draft(OrderByNumber(number).Id);
                if (order.Status != OrderStatus.Paid) throw new InvalidOperationException($"order №{number} is not paid");
                order.PaymentList.Clear();
                order.Status = OrderStatus.New;
            });
            Raise(orderStorned, (changed[0], restaurant.Cashier));
            Notify(changed);
            PrintOrder(number);
        }

        private void SetDeliveryStatus(int number, string word)
        {
            var status = Parse(word, DeliveryStatus.New, DeliveryStatus.Waiting, DeliveryStatus.OnWay, DeliveryStatus.Delivered);
            var order = OrderByNumber(number) as DeliveryOrder ?? throw new InvalidOperationException($"order №{number} is not a delivery order");
            ChangeOne(order.Id, draft => ((DeliveryOrder)draft).DeliveryStatus = status);
            PrintOrder(number);
        }

        private void SetCookingStatus(int number, string word)
        {
            var status = Parse(word, OrderItemStatus.NotPrinted, OrderItemStatus.Printed, OrderItemStatus.CookingStarted, OrderItemStatus.CookingCompleted);
            ChangeOne(OrderByNumber(number).Id, draft => draft.ItemList.ForEach(item => item.Status = status));
            PrintOrder(number);
        }

        private void OpenSession()
        {
            restaurant.Cashier.IsSessionOpen = true;
            Print($"cash session opened by {restaurant.Cashier.Name}");
            Raise(cafeSessionOpening, (restaurant.Cashier, restaurant.PointOfSale));
        }

        private void PrintOrder(int number) => Print(Describe((Order)OrderByNumber(number)));

        private static string Describe(Order order)
        {
            var delivery = order as DeliveryOrder;
            var kind = delivery == null ? "table" : delivery.OrderType.OrderServiceType == OrderServiceTypes.DeliveryPickUp ? "pickup" : "courier";
            var tables = order.Tables.Count == 0 ? "-" : string.Join(",", order.Tables.Select(table => table.Name));
            return string.Format(CultureInfo.InvariantCulture,
                "№{0} {1} {2} {3} sum={4:0.##} processed={5:0.##} rev={6} tables={7} guests={8} items={9}",
                order.Number, kind, order.Status, delivery?.DeliveryStatus.ToString() ?? "-", order.ResultSum,
                order.ProcessedPaymentsSum, order.Revision, tables, order.Guests.Count, order.Items.Count);
        }

        private static string Word(string[] words, int index)
            => index < words.Length ? words[index] : throw new ArgumentException($"'{words[0]}' needs more arguments (type help)");

        private static int Number(string[] words, int index)
            => int.TryParse(Word(words, index), NumberStyles.None, CultureInfo.InvariantCulture, out var number)
                ? number
                : throw new ArgumentException($"'{words[index]}' is not a number");

        private static decimal Amount(string word)
            => decimal.TryParse(word, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) && amount > 0
                ? amount
                : throw new ArgumentException($"'{word}' is not an amount");

        private static T Parse<T>(string word, params T[] allowed) where T : struct
            => Enum.TryParse(word, true, out T value) && allowed.Contains(value)
                ? value
                : throw new ArgumentException($"'{word}' is not one of {string.Join("|", allowed)}");
    }
}
