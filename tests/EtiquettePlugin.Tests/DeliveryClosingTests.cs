/*
 * These are end-to-end tests of the automatic closing rules for delivery orders. Each test starts
 * from RulesOff and switches on only the rule under test. It then starts a terminal against a fake
 * EtiquetteServer and drives orders with terminal commands ("pay", "delivery", "cook", "session").
 * Closing happens in the background, so positive checks poll through WaitForStatus. Negative
 * checks sleep a fixed time and then assert that the status is still New. The courier order 3 is
 * expected to reach Closed, while the pickup order 4 is expected to reach Paid.
 */
using System;
using System.Threading;
using CacheManager;
using CacheManager.CachedQueues;
using CacheManager.CachedQueues.Models;
using ConfigManager.Models;
using EventHandler;
using FrontHost;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using Resto.Front.Api.Data.Orders;

namespace EtiquettePlugin.Tests
{
    [TestFixture, NonParallelizable]
    public class DeliveryClosingTests
    {
        private EtiquetteServer _server;
        private Terminal _terminal;

        [SetUp]
        public void SetUp() => _server = new EtiquetteServer();

        [TearDown]
        public void TearDown()
        {
            // The null check covers a test that fails before TestTerminal.Start assigns the
            // terminal; the server always exists, since SetUp creates it.
            _terminal?.Dispose();
            _server.Dispose();
        }

        /// <summary>Every rule present and switched off, as the defaults are.</summary>
        private static PluginConfig RulesOff() => new PluginConfig
        {
            DeliverySessionCloseRule = new DeliverySessionCloseRuleConfig(),
            DeliveryStatusCloseRule = new DeliveryStatusCloseRuleConfig(),
            DeliveryTimeCloseRule = new DeliveryTimeCloseRuleConfig(),
            SelfDeliverySessionCloseRule = new SelfDeliverySessionCloseRuleConfig(),
            SelfDeliveryStatusCloseRule = new SelfDeliveryStatusCloseRuleConfig(),
            SelfDeliveryTimeCloseRule = new SelfDeliveryTimeCloseRuleConfig(),
            MachineId = "tests",
        };

        /// <summary>
        /// This looks the order up by number on every call, so polling sees status changes the
        /// plug-in makes in the background.
        /// </summary>
        private OrderStatus StatusOf(int number) => _terminal.OrderByNumber(number).Status;

        /// <summary>
        /// On timeout the failure message names the expected status and carries the terminal's
        /// output so far.
        /// </summary>
        private void WaitForStatus(int number, OrderStatus status)
            => TestTerminal.WaitUntil(() => StatusOf(number) == status, $"order {number} is {status}\n" + Output.Of(_terminal));

        [Test]
        public void StatusRulesClosePaidCourierAndPickupOrders()
        {
            var config = RulesOff();
            config.DeliveryStatusCloseRule = new DeliveryStatusCloseRuleConfig { IsActive = true, IsClosingOnWayStatus = true };
            config.SelfDeliveryStatusCloseRule = new SelfDeliveryStatusCloseRuleConfig { IsActive = true, IsClosingCookingStatus = true };
            _terminal = TestTerminal.Start(_server, config);

            // Both orders are paid first, since unpaid orders are left alone, as
            // SwitchedOffRuleAndUnpaidOrderCloseNothing shows. OnWay matches the courier rule's
            // IsClosingOnWayStatus, and cooking started matches the pickup rule's
            // IsClosingCookingStatus.
            _terminal.Run("pay 3");
            _terminal.Run("delivery 3 OnWay");
            _terminal.Run("pay 4");
            _terminal.Run("cook 4 CookingStarted");

            WaitForStatus(3, OrderStatus.Closed);
            // The order is read as JSON so the times are looked up by property name. Casting a
            // missing or null token to DateTime? gives null, so either case fails the assert.
            var courier = JObject.FromObject(_terminal.OrderByNumber(3));
            Assert.IsNotNull((DateTime?)courier["ActualDeliverTime"]);
            Assert.IsNotNull((DateTime?)courier["CloseTime"]);
            WaitForStatus(4, OrderStatus.Paid);

            // Queued again once closed: logged as a warning and dropped.
            CacheDIController.Get<CacheManager.CachedQueues.ICachedQueue<DeliveryCloseData>>()
                .Enqueue(new DeliveryCloseData { OrderId = _terminal.OrderByNumber(3).Id });
            // The test waits for the warning first, so the status check after it sees the state
            // after the duplicate entry was handled.
            TestTerminal.WaitUntil(() => Output.Of(_terminal).Contains("[WARN] Order 3 already closed"), "the warning is logged");
            Assert.AreEqual(OrderStatus.Closed, StatusOf(3));
        }

        [Test]
        public void AChangeThatFailsToQueueLeavesTheRulesWorkingForLaterChanges()
        {
            var config = RulesOff();
            config.DeliveryStatusCloseRule = new DeliveryStatusCloseRuleConfig { IsActive = true, IsClosingDeliveredStatus = true };
            _terminal = TestTerminal.Start(_server, config);
            // A queue entry that is not JSON makes the queue's duplicate check throw.
            var cache = CacheDIController.Get<ICache>();
            // The bad entry expires a day ahead, so it stays for the whole test. It is removed
            // right after the Delivered change, so only that change meets the throwing check.
            cache.Set("1", "not json", nameof(DeliveryCloseCachedQueue), DateTimeOffset.Now.AddDays(1));
            _terminal.Run("pay 3");
            _terminal.Run("delivery 3 Delivered");
            cache.Remove("1", nameof(DeliveryCloseCachedQueue));

            // Order 3 is already Delivered, so this later change is what lets the Delivered rule
            // close it. That shows the earlier failure did not stop change handling.
            _terminal.Run("cook 3 CookingCompleted");

            WaitForStatus(3, OrderStatus.Closed);
        }

        [Test]
        public void SwitchedOffRuleAndUnpaidOrderCloseNothing()
        {
            var config = RulesOff();
            config.DeliveryStatusCloseRule = new DeliveryStatusCloseRuleConfig { IsActive = false, IsClosingOnWayStatus = true };
            config.SelfDeliveryStatusCloseRule = new SelfDeliveryStatusCloseRuleConfig { IsActive = true, IsClosingCookingStatus = true };
            _terminal = TestTerminal.Start(_server, config);

            _terminal.Run("pay 3");
            _terminal.Run("delivery 3 OnWay");
            _terminal.Run("cook 4 CookingStarted");
            // A fixed wait stands in for polling here. Order 3 must stay New because its rule is
            // off, and order 4 because it was never paid.
            Thread.Sleep(2000);

            Assert.AreEqual(OrderStatus.New, StatusOf(3));
            Assert.AreEqual(OrderStatus.New, StatusOf(4));
        }

        [Test]
        public void OpeningACashSessionClosesMatchingPaidOrders()
        {
            var config = RulesOff();
            config.DeliverySessionCloseRule = new DeliverySessionCloseRuleConfig { IsActive = true, IsClosingDeliveredStatus = true };
            _terminal = TestTerminal.Start(_server, config);
            _terminal.Run("pay 3");
            _terminal.Run("delivery 3 Delivered");
            // After a one-second wait the order must still be New, showing that a Delivered status
            // alone does not close it under the session rule; only opening a cash session below
            // does.
            Thread.Sleep(1000);
            Assert.AreEqual(OrderStatus.New, StatusOf(3));

            _terminal.Run("session");

            WaitForStatus(3, OrderStatus.Closed);
        }

        [Test]
        public void TimeRuleClosesMatchingPaidOrdersAtTheConfiguredMinute()
        {
            var config = RulesOff();
            config.SelfDeliveryTimeCloseRule = new SelfDeliveryTimeCloseRuleConfig { IsActive = true, IsClosingCookedStatus = true, Time = new TimeSpan(21, 0, 0) };
            _terminal = TestTerminal.Start(_server, config);
            _terminal.Run("pay 4");
            _terminal.Run("cook 4 CookingCompleted");

            // The handler is fed chosen times instead of the clock. At 20:59 the 21:00 rule must
            // not fire; at exactly 21:00 it moves order 4 to Paid.
            using (var handler = new TimeChangeHandler())
            {
                handler.TimeChange(DateTime.Today.AddHours(20).AddMinutes(59));
                Thread.Sleep(1000);
                Assert.AreEqual(OrderStatus.New, StatusOf(4));

                handler.TimeChange(DateTime.Today.AddHours(21));

                WaitForStatus(4, OrderStatus.Paid);
            }
        }
    }
}
