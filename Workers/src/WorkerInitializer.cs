using LogManager;

using System;
using System.Reactive.Disposables;

namespace Workers
{
    /// <summary>
    /// Отвечает за инициализцию фоновых сервисов обновления
    /// </summary>
    public class WorkerInitializer : IDisposable
    {
        /// <summary>
        /// Регистратор лога
        /// </summary>
        private readonly ILogger Logger;

        /// <summary>
        /// Коллекция подписок на сообщения
        /// </summary>
        private CompositeDisposable _subscriptions;

        /// <summary>
        /// Создает фоновый процесс обновления сервиса. <see cref="BaseWorker"/>
        /// </summary>
        public WorkerInitializer()
        {
            Logger = LogDIController.GetLogger("WorkerInitializer");
            // The workers are created with isRun true, so they start ticking as soon as this object
            // is built.
            Initialize();    
        }

        public void Dispose()
        {
            Dispose(true);
            
            GC.SuppressFinalize(this);
        }

        private void Initialize()
        {
            // Disposing the CompositeDisposable disposes each worker, which stops and closes its
            // timer.
            _subscriptions = new CompositeDisposable
            {
                new UpdateOrderWorker(isRun: true),
                new DeliveryCloseWorker(isRun: true),
            };
        }

        private void Dispose(bool disposing)
        {
            // The null check covers disposal when Initialize never assigned the collection.
            if (disposing && _subscriptions != null)
            {
                _subscriptions.Dispose();
            }
        }
        
        /// <summary>
        /// Освобождает неуправляемые ресурсы перед сборкой мусора.
        /// </summary>
        ~WorkerInitializer()
        {
            // The finalizer leaves the workers alone. Only an explicit Dispose stops them.
            Dispose(false);
        }
    }
}
