using CacheManager.DIModules;
using Ninject;
using NinjectKernel;


namespace CacheManager
{
    /// <summary>
    /// Single process-wide kernel built from CacheDIModule; Reset reloads that module's bindings.
    /// </summary>
    public static class CacheDIController
    {
        /// <summary>
        /// Активируемый модуль
        /// </summary>
        private readonly static DIController<CacheDIModule> DIController = new DIController<CacheDIModule>();

        /// <summary>
        /// Ядро
        /// </summary>
        public static IKernel Kernel => DIController.Kernel;

        /// <summary>
        /// Получить сущность
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T Get<T>() => Kernel.Get<T>();

        /// <summary>
        /// Сбросить конфиг
        /// </summary>
        public static void Reset() => DIController.ResetNinjectModule();
    }
}
