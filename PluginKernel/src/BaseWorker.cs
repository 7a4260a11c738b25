using LogManager;

using System;
using System.Timers;

namespace PluginKernel
{
    /// <summary>
    /// Базовый класс для профиля выгрузки
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        #region Protected fields

        /// <summary>
        /// Таймер, инициализирующий запуск основоного метода.
        /// </summary>
        private readonly Timer Timer;

        /// <summary>
        ///  Регистратор логов
        /// </summary>
        public ILogger Logger { get; private set; }

        #endregion

        #region Public properties

        /// <summary>
        /// Название профиля
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Указывает, запущен профиль экспорта или нет.
        /// </summary>
        public bool Enabled => Timer?.Enabled ?? false;

        /// <summary>
        /// Временной интервал выполнения основного метода профиля экспорта
        /// </summary>
        public double Interval => Timer?.Interval ?? 0;

        /// <summary>
        /// Флаг, указывающий на то, что метод основного цикла вызывается асихронно
        /// </summary>
        public bool IsParallel { get; set; }

        #endregion

        /// <summary>
        /// Флаг, указывающий на то, что метод основного цикла в данный момент в работе
        /// </summary>
        private bool _isParallelLocked;

        /// <summary>
        /// Флаг, указывающий, что Dispose уже был вызван ранее.
        /// </summary>
        private bool _isDisposed;

        #region Public methods

        /// <summary>
        /// Запустить экспорт
        /// </summary>
        public void Start()
        {
            // Start does nothing if the timer is already running, so repeated calls never log
            // twice or restart the interval.
            if (Timer != null && !Enabled)
            {
                Timer.Start();
                Logger?.Info($"Worker started\n  Name: '{Name}'\n  Interval: {Interval} ms");
            }
        }

        /// <summary>
        /// Остановить экспорт
        /// </summary>
        public void Stop()
        {
            if (Timer != null && Enabled)
            {
                Timer.Stop();
                Logger?.Info($"Worker '{Name}' stoped");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Non-public methods

        protected BaseWorker(string name, TimeSpan interval, bool isRunOnInitialization = false)
        {
            Name = name;
            Logger = LogDIController.GetLogger(name);
            _isParallelLocked = false;
            IsParallel = false;

            // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool thread.
            // The interval must be positive, or the timer setter throws.
            Timer = new Timer
            {
                Interval = interval.TotalMilliseconds
            };
            Timer.Elapsed += TimerElapsed;

            if (isRunOnInitialization)
            {
                // Start runs inside the base constructor, before the derived class constructor
                // body runs.
                Start();
            }
        }

        /// <summary>
        /// Основной метод
        /// </summary>
        public abstract void Elapsed();

        /// <summary>
        /// Обработка события таймера.
        /// Вызывает основной метод экспорта. <see cref="Elapsed"/>
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // While a non-parallel run is still in progress, a new tick returns at once. It is
                // skipped, not queued. The check and the set are one step, so two ticks can't both
                // pass.
                lock (Timer)
                {
                    if (_isParallelLocked)
                    {
                        return;
                    }

                    // With IsParallel set, the lock is never taken, so ticks may run Elapsed at the
                    // same time on different threads.
                    if (!IsParallel)
                    {
                        _isParallelLocked = true;
                    }
                }

                Elapsed();
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so one failing run does not stop the
                // timer.
                Logger.Error(exception, $"Worker '{Name}' return exception:");
            }

            // The lock is cleared after both normal completion and a caught exception.
            _isParallelLocked = false;
        }

        /// <summary>
        /// Отключает все фоновые процессы и освобождает объекты.
        /// 
        /// <para>Останавливает данный адаптер;</para>
        /// <para>Закрывает таймер обратного отсчета;</para>
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // The timer is released only on explicit Dispose. The finalizer path just marks the
            // object disposed.
            if (disposing)
            {
                if (Timer != null)
                {
                    Stop();
                    Timer.Close();
                    Timer.Dispose();
                }
            }
            // Later Dispose calls return early, so the timer is closed only once.
            _isDisposed = true;
        }

        /// <summary>
        /// Освобождает неуправляемые ресурсы перед сборкой мусора.
        /// </summary>
        ~BaseWorker()
        {
            Dispose(false);
        }
        #endregion
    }
}
