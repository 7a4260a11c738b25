/*
 * Unit tests for the FIFO behaviour of BaseCachedQueue<T>, run through a minimal subclass that
 * holds a random model type. Each nested fixture rebinds the static IPluginConfig binding and
 * builds a fresh queue before every test. Tests then drive the queue through Enqueue, Peek,
 * Dequeue and Contains and compare results by TestId. The Enqueue tests also read the cache
 * resolved from CacheDIController directly, using the queue's ModuleName as the region. Every
 * queue instance gets its own Guid module name, so parallel fixtures sharing the static cache do
 * not see each other's entries.
 */
using CacheManager.CachedQueues;
using CacheManager.CachedQueues.Models;
using ConfigManager;
using ConfigManager.Models;
using NUnit.Framework;
using PeanutButter.RandomGenerators;
using System;
using System.Linq;

namespace CacheManager.CachedQueues.Tests
{
    /// <summary>
    /// Self scope lets this fixture run alongside other fixtures. Isolation between them relies on
    /// each queue's unique module name, not on any locking here.
    /// </summary>
    [TestFixture, Parallelizable(ParallelScope.Self)]
    public class BaseCachedQueueTests
    {
        #region Внутренние классы

        /// <summary>
        /// Test payload whose TestId is the only field the assertions compare. The other fields
        /// give the cache non-trivial values to store.
        /// </summary>
        public class TestModel
        {
            public Guid TestId { set; get; }
            public string TestString { set; get; }
            public TimeSpan TestTimeSpan { get; set; }

            public static TestModel GetRandom()
            {
                // The string has at least 8 letters and the TimeSpan lies between zero and 23
                // hours, so a generated model never has a null string.
                return new TestModel() { TestId = Guid.NewGuid(), TestString = RandomValueGen.GetRandomAlphaString(minLength: 8), TestTimeSpan = RandomValueGen.GetRandomTimeSpan(minValue:TimeSpan.Zero, maxValue:TimeSpan.FromHours(23)) };
            }

            public override int GetHashCode()
            {
                // The sum may overflow, which wraps under default unchecked arithmetic. TestString
                // must be non-null or this throws. Equals is not overridden, so object equality
                // stays by reference, and the tests compare TestId instead.
                return TestId.GetHashCode() + TestString.GetHashCode() + TestTimeSpan.GetHashCode();
            }
        }

        /// <summary>
        /// Concrete queue whose only addition is a per-instance module name.
        /// </summary>
        public class TestCachedQueue : BaseCachedQueue<TestModel>
        {
            public override string ModuleName
            {
                get
                {
                    return moduleName;
                }
            }

            /// <summary>
            /// Field initializers run before the base constructor, so the name is already set if
            /// the base class reads ModuleName while constructing.
            /// </summary>
            private readonly string moduleName = Guid.NewGuid().ToString();

        }

        #endregion

        #region Enqueue

        /// <summary>
        /// Checks where Enqueue places items, using the shared cache directly.
        /// </summary>
        [TestFixture, Parallelizable(ParallelScope.Self)]
        public class Enqueue
        {
            #region Переменные

            BaseCachedQueueTests.TestCachedQueue _testCachedQueue;
            /// <summary>
            /// The cache is resolved from the container on every access, so it is the same shared
            /// instance the queue is expected to write to.
            /// </summary>
            ICache Cache { get { return CacheDIController.Get<ICache>(); } }

            #endregion

            #region SetUp

            [SetUp]
            public void SetUp()
            {
                // This runs before the queue is constructed. From then on, each resolution of
                // IPluginConfig from the kernel yields a newly generated random PluginConfig.
                ConfigDIController.Kernel.Rebind<IPluginConfig>().ToMethod(context => RandomValueGen.GetRandom<PluginConfig>());
                _testCachedQueue = new TestCachedQueue();
            }

            [TearDown]
            public void TearDown()
            {
                // This only drops the reference. Entries already written to the cache region are
                // not removed here.
                _testCachedQueue = null;
            }

            #endregion

            #region Тестирование

            [Test(Description = "Когда элемент успешно добавлен в очередь")]
            public void WhenElementSuccessAddToQueue()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();

                _testCachedQueue.Enqueue(element);

                // Because the region is new and empty, First() can only be the item just enqueued.
                Assert.AreEqual(Cache.GetAll<TestModel>(_testCachedQueue.ModuleName).First().Value.TestId, element.TestId);
            }

            [Test(Description = "Когда в регионе остался просроченный элемент")]
            public void WhenExpiredElementIsLeftInRegion()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                // Seeds the region with an entry whose absolute expiration lies a day in the past,
                // under key "1", before anything is enqueued.
                Cache.Set("1", BaseCachedQueueTests.TestModel.GetRandom(), _testCachedQueue.ModuleName, DateTimeOffset.Now.AddDays(-1));

                _testCachedQueue.Enqueue(element);

                // Single() fails if the expired entry is still returned next to the new one. After
                // Enqueue, the region must therefore list exactly one item.
                Assert.AreEqual(element.TestId, Cache.GetAll<TestModel>(_testCachedQueue.ModuleName).Single().Value.TestId);
            }

            #endregion


        }

        #endregion

        #region Peek

        /// <summary>
        /// Peek returns the oldest item. The Dequeue case also shows that removal advances what
        /// Peek returns.
        /// </summary>
        [TestFixture, Parallelizable(ParallelScope.Self)]
        public class Peek
        {
            #region Переменные

            BaseCachedQueueTests.TestCachedQueue _testCachedQueue;

            #endregion

            #region SetUp

            [SetUp]
            public void SetUp()
            {
                ConfigDIController.Kernel.Rebind<IPluginConfig>().ToMethod(context => RandomValueGen.GetRandom<PluginConfig>());
                _testCachedQueue = new TestCachedQueue();
            }

            [TearDown]
            public void TearDown()
            {
                _testCachedQueue = null;
            }

            #endregion

            #region Тестирование

            [Test(Description = "Когда очерель пустая, то Peek отдает пустой объект")]
            public void WhenQueueEmptyThenPeekReturnEmptyElement()
            {
                // An empty queue yields null rather than throwing.
                Assert.IsNull(_testCachedQueue.Peek());
            }
            [Test(Description = "Когда очередь заполнена одним елементом, то Peek отдает этот элемент")]
            public void WhenQueueHaveOneThenPeekReturnThisElement()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                _testCachedQueue.Enqueue(element);

                Assert.AreEqual(_testCachedQueue.Peek().TestId, element.TestId);
            }
            [Test(Description = "Когда очередь заполнена многими элементами, то Peek отдает первый вошедший элемент")]
            public void WhenQueueWithManyThenPeekReturnFirstElement()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                _testCachedQueue.Enqueue(element);
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());

                // With items enqueued as A, B, C, Peek must return A, the first in.
                Assert.AreEqual(_testCachedQueue.Peek().TestId, element.TestId);
            }
            [Test(Description = "Когда вызывается Dequeue, то вызов Peek отдает второй вошедший элемент")]
            public void WhenCalledDequeueThenNextCallPeekReturnSecondElement()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());
                _testCachedQueue.Enqueue(element);
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());

                // Queue is X, element, Y. One Dequeue removes X, so Peek must now return the
                // second item enqueued.
                _testCachedQueue.Dequeue();
                Assert.AreEqual(_testCachedQueue.Peek().TestId, element.TestId);
            }

            #endregion
        }

        #endregion

        #region Dequeue

        /// <summary>
        /// Same scenarios as Peek, but each call removes the returned item.
        /// </summary>
        [TestFixture, Parallelizable(ParallelScope.Self)]
        public class Dequeue
        {
            #region Переменные

            BaseCachedQueueTests.TestCachedQueue _testCachedQueue;

            #endregion

            #region SetUp

            [SetUp]
            public void SetUp()
            {
                ConfigDIController.Kernel.Rebind<IPluginConfig>().ToMethod(context => RandomValueGen.GetRandom<PluginConfig>());
                _testCachedQueue = new TestCachedQueue();
            }

            [TearDown]
            public void TearDown()
            {
                _testCachedQueue = null;
            }

            #endregion

            #region Тестирование

            [Test(Description = "Когда очерель пустая, то Dequeue отдает пустой объект")]
            public void WhenQueueEmptyThenDequeuekReturnEmptyElement()
            {
                // Dequeue on an empty queue also returns null instead of throwing.
                Assert.IsNull(_testCachedQueue.Dequeue());
            }
            [Test(Description = "Когда очередь заполнена одним елементом, то Dequeue отдает этот элемент")]
            public void WhenQueueHaveOneThenDequeueReturnThisElement()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                _testCachedQueue.Enqueue(element);

                Assert.AreEqual(_testCachedQueue.Dequeue().TestId, element.TestId);
            }
            [Test(Description = "Когда очередь заполнена многими элементами, то Dequeue отдает первый вошедший элемент")]
            public void WhenQueueWithManyThenDequeueReturnFirstElement()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                _testCachedQueue.Enqueue(element);
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());

                // Dequeue removes from the front: with A, B, C enqueued, the first call returns A.
                Assert.AreEqual(_testCachedQueue.Dequeue().TestId, element.TestId);
            }
            [Test(Description = "Когда вызывается Dequeue, то следующий вызов Dequeue отдает второй вошедший элемент")]
            public void WhenCalledDequeueThenNextCallDequeueReturnSecondElement()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());
                _testCachedQueue.Enqueue(element);
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());

                // First Dequeue discards X. The second must then return element, proving the first
                // call removed its item.
                _testCachedQueue.Dequeue();
                Assert.AreEqual(_testCachedQueue.Dequeue().TestId, element.TestId);
            }

            #endregion
        }

        #endregion

        #region Contains

        /// <summary>
        /// Contains takes a predicate over stored items, not an instance, so the match is by TestId
        /// here.
        /// </summary>
        [TestFixture, Parallelizable(ParallelScope.Self)]
        public class Contains
        {
            #region Переменные

            BaseCachedQueueTests.TestCachedQueue _testCachedQueue;

            #endregion

            #region SetUp

            [SetUp]
            public void SetUp()
            {
                ConfigDIController.Kernel.Rebind<IPluginConfig>().ToMethod(context => RandomValueGen.GetRandom<PluginConfig>());
                _testCachedQueue = new TestCachedQueue();
            }

            [TearDown]
            public void TearDown()
            {
                _testCachedQueue = null;
            }

            #endregion

            #region Тестирование

            [Test(Description = "Когда искомый элемент отсутствует в пустой очереди, то результат ложный")]
            public void WhenNotContainElementInEmptyQueueThenReturnFalse()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();

                // The empty queue must answer false without evaluating anything that could fail.
                Assert.IsFalse(_testCachedQueue.Contains(item => item.TestId == element.TestId));
            }

            [Test(Description = "Когда искомый элемент отсутствует в заполненной очереди, то результат ложный")]
            public void WhenNotContainElementInNonEmptyQueueThenReturnFalse()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());

                // Three other random items are present. Their fresh Guids make an accidental
                // TestId match practically impossible, so false is expected.
                Assert.IsFalse(_testCachedQueue.Contains(item => item.TestId == element.TestId));
            }

            [Test(Description = "Когда искомый элемент присутствыует в очереди, то результат истина")]
            public void WhenContainElementInNonEmptyQueueThenReturnTrue()
            {
                var element = BaseCachedQueueTests.TestModel.GetRandom();
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());
                _testCachedQueue.Enqueue(element);
                _testCachedQueue.Enqueue(BaseCachedQueueTests.TestModel.GetRandom());

                // The match sits in the middle position, so the predicate must be tried beyond the
                // first item.
                Assert.IsTrue(_testCachedQueue.Contains(item => item.TestId == element.TestId));
            }

            #endregion
        }

        #endregion
    }
}
