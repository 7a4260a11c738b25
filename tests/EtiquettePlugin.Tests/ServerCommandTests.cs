using System;
using System.Linq;
using CacheManager;
using FrontHost;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using Resto.Front.Api.Data.Orders;

namespace EtiquettePlugin.Tests
{
    /// <summary>
    /// Not run in parallel: each terminal resets static DI controllers and registers in the static
    /// Output table, so overlapping tests would interfere.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class ServerCommandTests : StartedPluginFixture
    {
        /// <summary>
        /// Takes the updateOrder message whose first argument has this transaction id and returns
        /// that argument; the message is removed once taken, so each reply is found once, in
        /// whatever order replies arrived.
        /// </summary>
        private JObject Reply(Guid transactionId)
            => (JObject)_server.TakeMessage("updateOrder", message => (Guid?)message["args"][0]["transactionId"] == transactionId)["args"][0];

        [Test]
        public void ListRequestsAnswerTheHostGroupsTablesTheWaitersAndTheActiveDishes()
        {
            // Emitted with no argument, the bare event name is written to the server's input.
            _server.Emit("getUpdateListOfTables");
            var sections = (JArray)_server.TakeMessage("updateListOfTables")["args"][0]["restaurantSections"];
            Assert.AreEqual(new[] { "Main hall" }, sections.Select(section => (string)section["Name"]).ToArray());
            Assert.AreEqual(new[] { "1", "2", "3" }, sections[0]["Tables"].Select(table => (string)table["Name"]).ToArray());

            _server.Emit("getUpdateListOfEmployees");
            var employees = _server.TakeMessage("updateListOfEmployees")["args"][0]["employees"];
            Assert.AreEqual(new[] { "Anna Waiter", "Boris Waiter" }, employees.Select(user => (string)user["Name"]).ToArray());

            _server.Emit("getUpdateListOfProducts");
            var products = _server.TakeMessage("updateListOfProducts")["args"][0]["products"];
            Assert.AreEqual(new[] { "Borscht", "Caesar salad", "Pancakes" }, products.Select(product => (string)product["Name"]).ToArray());
            Assert.AreEqual("Soups", (string)products[0]["Category"]["Name"]);
            Assert.AreEqual("Standard", (string)products[0]["Scale"]["DefaultSize"]["Name"]);
            // Binding the JSON to the client's Product model shows the nested scale and size names
            // map onto that type, not just onto raw JSON.
            Assert.AreEqual("Standard", products[0].ToObject<EtiquetteSocketClients.Models.Product>().Scale.DefaultSize.Name);
        }

        [Test]
        public void OrderCommandsChangeTheOrderAndAnswerWithTheTransactionId()
        {
            var first = _terminal.OrderByNumber(1);
            var billed = _terminal.OrderByNumber(2);
            var third = _terminal.OrderByNumber(5);
            var guests = first.Guests.Select(guest => guest.Id).ToArray();
            var products = _terminal.GetActiveProducts().Select(product => product.Id).ToArray();
            var newGuest = Guid.NewGuid();
            // One id per command, in the order the commands are sent, so replies[i] at the end
            // belongs to the i-th command.
            var transactions = Enumerable.Range(0, 7).Select(_ => Guid.NewGuid()).ToArray();

            _server.Emit("addItems", new
            {
                OrderId = first.Id, TransactionId = transactions[0],
                Items = new[] { new { ProductId = products[2], GuestId = guests[0], Amount = 1 }, new { ProductId = products[1], GuestId = guests[1], Amount = 2 } },
            });
            // Each command is awaited through the order's new state before the next is sent, so
            // later steps see the earlier ones applied.
            TestTerminal.WaitUntil(() => _terminal.OrderByNumber(1).Items.Count == 4, "the items are added");
            _server.Emit("addGuest", new { OrderId = first.Id, GuestId = newGuest, GuestName = "Guest 3", TransactionId = transactions[1] });
            TestTerminal.WaitUntil(() => _terminal.OrderByNumber(1).Guests.Count == 3, "the guest is added");
            _server.Emit("deleteGuest", new { OrderId = first.Id, GuestId = newGuest, TransactionId = transactions[2] });
            TestTerminal.WaitUntil(() => _terminal.OrderByNumber(1).Guests.Count == 2, "the guest is deleted");
            _server.Emit("addPrepay", new { OrderId = third.Id, Sum = 100, TransactionId = transactions[3] });
            TestTerminal.WaitUntil(() => _terminal.OrderByNumber(5).ProcessedPaymentsSum == 100, "the prepay is processed");
            _server.Emit("orderBill", new { OrderId = third.Id, TransactionId = transactions[4] });
            TestTerminal.WaitUntil(() => _terminal.OrderByNumber(5).Status == OrderStatus.Bill, "the order is billed");
            // Order №2 is used here because it is the one already in Bill status.
            _server.Emit("orderBillCancel", new { OrderId = billed.Id, TransactionId = transactions[5] });
            TestTerminal.WaitUntil(() => _terminal.OrderByNumber(2).Status == OrderStatus.New, "the bill is cancelled");
            _server.Emit("orderClose", new { OrderId = third.Id, TransactionId = transactions[6] });
            TestTerminal.WaitUntil(() => _terminal.OrderByNumber(5).Status == OrderStatus.Paid, "the order is closed");

            // The closed order's JSON names the plug-in's payment system, the name
            // EtiquettePaymentProcessor reports.
            Assert.IsTrue(JObject.FromObject(_terminal.OrderByNumber(5)).ToString().Contains("Etiquette external pay"));
            var replies = transactions.Select(Reply).ToList();
            Assert.IsTrue(replies.All(reply => (bool)reply["success"]), string.Join("\n", replies));
            // The addItems reply carries the order as it stands after the change, with all four
            // items.
            Assert.AreEqual(4, replies[0]["order"]["Items"].Count());
        }

        [Test]
        public void FailingCommandIsAnsweredWithSuccessFalseAndTheError()
        {
            var unknownOrder = Guid.NewGuid();
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();

            _server.Emit("addItems", new { OrderId = unknownOrder, TransactionId = first, Items = new object[0] });
            // The guest id is new, so no such guest exists on order №1.
            _server.Emit("deleteGuest", new { OrderId = _terminal.OrderByNumber(1).Id, GuestId = Guid.NewGuid(), TransactionId = second });

            var orderReply = Reply(first);
            Assert.IsFalse((bool)orderReply["success"]);
            // For an unknown order, the error text names the order id it could not find.
            StringAssert.Contains(unknownOrder.ToString(), (string)orderReply["msg"]);
            var guestReply = Reply(second);
            Assert.IsFalse((bool)guestReply["success"]);
            Assert.IsNotEmpty((string)guestReply["msg"]);
            // The failed delete leaves the order's guests as they were.
            Assert.AreEqual(2, _terminal.OrderByNumber(1).Guests.Count);
        }

        [Test]
        public void SubscribeToTableSendsItsOpenOrders()
        {
            var order = _terminal.OrderByNumber(1);
            var table = order.Tables.Single();
            var transactionId = Guid.NewGuid();

            _server.Emit("subscribeToTable", new { TableId = table.Id, TransactionId = transactionId });

            Assert.AreEqual(order.Id, (Guid)Reply(transactionId)["order"]["Id"]);
            // Subscribing records the table in the subscription cache, keyed by the table id as a
            // string.
            Assert.IsTrue(CacheRegionsLibrary.SubscriptionTablesCache.Contains(table.Id.ToString()));
        }
    }
}
