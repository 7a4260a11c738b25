/*
 * Covers the plug-in's life in the terminal and its parts outside the server commands: starting
 * and stopping, the refusal of older terminals, a client whose connection times out, the seven
 * menu buttons and the payment processor. Button tests answer the terminal's choosers through Run,
 * giving the 1-based positions of orders, products, guests and tables as text. The payment
 * processor test calls the processor directly, with a stub data context, and needs no terminal or
 * server.
 */
using System.Linq;
using EtiquettePlugin.Processors;
using FrontHost;
using Microsoft.Win32;
using NUnit.Framework;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;

namespace EtiquettePlugin.Tests
{
    [TestFixture, NonParallelizable]
    public class StartTests
    {
        [Test]
        public void PluginStartsInTheTerminalAndQuitDisposesIt()
        {
            using (var server = new EtiquetteServer())
            {
                var terminal = TestTerminal.Start(server);

                // The connect line must carry the token that TestTerminal.Create wrote into
                // etiquette_config.json.
                server.Take(line => line.StartsWith("connected ") && line.EndsWith("Authorization=test-token"));
                Assert.AreEqual(7, terminal.MenuButtons.Count);
                StringAssert.Contains("EtiquettePaymentProcessor wasn't registered", Output.Of(terminal));
                // Starting the plug-in records its version in the machine registry, under this
                // key.
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\EtiquettePluginVersionControl"))
                    Assert.AreEqual("1.1.0.496113598", key.GetValue("EtiquettePluginVersion"));

                // Disposing the terminal stops the plug-in: its buttons are removed and it prints
                // its stop message.
                terminal.Dispose();

                Assert.AreEqual(0, terminal.MenuButtons.Count);
                StringAssert.Contains("Stop...", Output.Of(terminal));
            }
        }

        [Test]
        public void TerminalBelowVersion79IsRefused()
        {
            using (var server = new EtiquetteServer())
            using (var terminal = TestTerminal.Create(server))
            {
                // Set before Start, so the plug-in sees a version below 7.9 and is not loaded.
                terminal.ApplicationVersion = "7.8.9.0";
                terminal.Start(System.IO.Path.Combine(TestTerminal.TestDirectory, "EtiquettePlugin.dll"));

                Assert.IsNull(terminal.Plugin);
                StringAssert.Contains("the minimum version is 7.9.x", Output.Of(terminal));
            }
        }
    }

    [TestFixture, NonParallelizable]
    public class ConnectTests
    {
        [Test]
        public void AClientThatTimesOutConnectingLeavesNoSocketBehind()
        {
            // A server started and disposed at once leaves a known port with nothing listening on
            // it.
            var stopped = new EtiquetteServer();
            stopped.Dispose();
            using (var terminal = TestTerminal.Create(stopped))
            {
                // Sets the host services directly instead of starting the plug-in, so the client
                // is created by the DI call alone.
                PluginContext.SetHost(terminal, terminal, terminal, terminal);
                Assert.Throws<System.TimeoutException>(() => EtiquetteSocketClients.EtiquetteDIController.Get<EtiquetteSocketClients.IEtiquetteSocketClient>());

                using (var server = new EtiquetteServer(stopped.Port))
                {
                    // Gives the timed-out client ten seconds to connect to the new server on that
                    // port; no connect line shows it left nothing trying again.
                    System.Threading.Thread.Sleep(10000);
                    Assert.IsFalse(server.Printed(line => line.StartsWith("connected ")));
                }
            }
        }
    }

    [TestFixture, NonParallelizable]
    public class MenuButtonTests : StartedPluginFixture
    {
        /// <summary>
        /// Returns the entity's 1-based place in the list as the text a chooser expects, e.g. the
        /// third open order gives "3"; an entity missing from the list gives "0".
        /// </summary>
        private string Position(Resto.Front.Api.Data.Common.IEntity entity, System.Collections.Generic.IEnumerable<Resto.Front.Api.Data.Common.IEntity> listed)
            => (listed.ToList().FindIndex(item => item.Id == entity.Id) + 1).ToString();

        [Test]
        public void EachButtonSendsItsRequestToTheServer()
        {
            var openOrders = _terminal.GetOrders().Where(order => order.Status == OrderStatus.New).ToList();
            var order = _terminal.OrderByNumber(1);
            var onOrder = Position(order, openOrders);
            var product = order.Items.Cast<IOrderProductItem>().First().Product;
            var guest = order.Guests.First();
            // The first table of the host's terminal group is what answer "1" picks in the table
            // chooser.
            var table = _terminal.GetTables().First(item => item.RestaurantSection.TerminalsGroup.Id == _terminal.GetHostTerminalsGroup().Id);

            _terminal.Run("click 1");
            _server.TakeMessage("getUpdateListOfTables");

            // Answers: the order's place among open orders, then the first product and the first
            // guest, which the assertions below expect.
            _terminal.Run("click 2", onOrder, "1", "1");
            var item = _server.TakeMessage("addItems")["args"][0];
            Assert.AreEqual(order.Id, (System.Guid)item["targetOrderId"]);
            Assert.AreEqual(product.Id, (System.Guid)item["items"][0]["productId"]);
            Assert.AreEqual(guest.Id, (System.Guid)item["items"][0]["guestId"]);

            _terminal.Run("click 3", "1");
            Assert.AreEqual(table.Id, (System.Guid)_server.TakeMessage("subscribeToTable")["args"][0]);

            _terminal.Run("click 4", onOrder);
            Assert.AreEqual(order.Id, (System.Guid)_server.TakeMessage("orderBill")["args"][0]["targetOrderId"]);

            // Only orders in Bill status are offered for cancelling a bill: №2 is the one.
            _terminal.Run("click 5", "1");
            Assert.AreEqual(_terminal.OrderByNumber(2).Id, (System.Guid)_server.TakeMessage("orderBillCancel")["args"][0]["targetOrderId"]);

            // An empty answer keeps the proposed sum: the unpaid rest of the order.
            _terminal.Run("click 6", onOrder, "");
            // Unlike orderBill, addPrepay sends the order id and the sum as separate positional
            // arguments.
            var prepay = _server.TakeMessage("addPrepay")["args"];
            Assert.AreEqual(order.Id, (System.Guid)prepay[0]);
            // The expected sum is the unpaid rest cut to a whole number, e.g. 350.70 due with 100
            // paid expects 250.
            Assert.AreEqual((int)(order.ResultSum - order.ProcessedPaymentsSum), (decimal)prepay[1]);

            _terminal.Run("click 7", onOrder);
            Assert.AreEqual(order.Id, (System.Guid)_server.TakeMessage("orderClose")["args"][0]);
            Assert.IsEmpty(_terminal.ErrorMessages);
        }

        [Test]
        public void CancelledChooserEndsInAnErrorMessage()
        {
            // Cancelling the first chooser ends the command with one error message and sends
            // nothing.
            _terminal.Run("click 2", "cancel");

            Assert.AreEqual(1, _terminal.ErrorMessages.Count);
            // The buttons still work after the cancelled command.
            _terminal.Run("click 1");
            _server.TakeMessage("getUpdateListOfTables");
        }
    }

    [TestFixture]
    public class PaymentProcessorTests
    {
        /// <summary>
        /// Stub context whose only job is to hand back the custom data set by the test.
        /// </summary>
        private class DataContext : IPaymentDataContext
        {
            public string CustomData;
            public string GetCustomData() => CustomData;
        }

        [Test]
        public void CollectDataRefusesEmptyCustomDataAndTheOtherCallsAccept()
        {
            var processor = new EtiquettePaymentProcessor();
            var id = System.Guid.NewGuid();

            // Custom data of only whitespace is refused with PaymentActionFailedException.
            Assert.Throws<PaymentActionFailedException>(() => processor.CollectData(id, id, null, null, null, new DataContext { CustomData = " " }));
            // Custom data carrying a transaction id as JSON is accepted, and with it pay, return
            // and cancel run without throwing.
            var context = new DataContext { CustomData = "{\"TransactionId\":\"" + id + "\"}" };
            processor.CollectData(id, id, null, null, null, context);
            processor.Pay(10m, null, null, id, null, null, null, null, null, context);
            processor.ReturnPayment(10m, id, id, id, null, null, null, null, context);
            processor.EmergencyCancelPayment(10m, id, id, id, null, null, null, null, context);
            Assert.IsTrue(processor.CanPaySilently(10m, id, id, context));
            Assert.AreEqual("Etiquette external pay", processor.PaymentSystemName);
        }
    }
}
