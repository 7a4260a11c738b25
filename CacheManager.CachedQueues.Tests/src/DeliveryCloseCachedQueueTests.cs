using CacheManager.CachedQueues.Models;
using ConfigManager;
using ConfigManager.Models;
using NUnit.Framework;
using PeanutButter.RandomGenerators;
using System;

namespace CacheManager.CachedQueues.Tests
{
    /// <summary>
    /// Not marked Parallelizable, unlike the base queue tests.
    /// </summary>
    [TestFixture]
    public class DeliveryCloseCachedQueueTests
    {

        #region Enqueue

        [TestFixture]
        public class Enqueue
        {
            #region Переменные

            DeliveryCloseCachedQueue _cachedQueue;

            #endregion

            #region SetUp

            [SetUp]
            public void SetUp()
            {
                // The queue depends on the plugin config, so a random config is bound before the
                // queue is constructed.
                ConfigDIController.Kernel.Rebind<IPluginConfig>().ToMethod(context => RandomValueGen.GetRandom<PluginConfig>());
                _cachedQueue = new DeliveryCloseCachedQueue();
            }

            [TearDown]
            public void TearDown()
            {
            }

            #endregion

            #region Тестирование

            /// <summary>
            /// The delivery-close queue must never hold the same order twice.
            /// </summary>
            [Test(Description = "Когда элемент уже был добавлен в очереди, повторно добавится в нее он не должен")]
            public void WhenElementAlreadyAddedToQueueThenElementNotAddedAgain()
            {
                // Only OrderId is set. The same instance is enqueued seven times, so the check
                // depends on duplicate rejection and not on how other fields compare.
                var element = new DeliveryCloseData() { OrderId = Guid.NewGuid() };

                _cachedQueue.Enqueue(element);
                _cachedQueue.Enqueue(element);
                _cachedQueue.Enqueue(element);
                _cachedQueue.Enqueue(element);
                _cachedQueue.Enqueue(element);
                _cachedQueue.Enqueue(element);
                ((BaseCachedQueue<DeliveryCloseData>)_cachedQueue).Enqueue(element);

                // After seven adds, the last through the base type, a single Dequeue must leave the
                // queue empty. If any duplicate had been stored, Peek would return it and the null
                // check would fail.
                _cachedQueue.Dequeue();
                Assert.Null(_cachedQueue.Peek());
            }

            #endregion
        }
        #endregion
    }
}
