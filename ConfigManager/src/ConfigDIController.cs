/*
 * Exposes one shared Ninject kernel built from ConfigModule. Callers resolve config objects
 * through the static Get<T>, and Reset asks the controller to reset its module.
 */
using ConfigManager.DIModules;
using Ninject;
using NinjectKernel;

namespace ConfigManager
{
    public static class ConfigDIController
    {
        private static readonly DIController<ConfigModule> DIController = new DIController<ConfigModule>();

        public static IKernel Kernel => DIController.Kernel;

        public static T Get<T>() => Kernel.Get<T>();

        public static void Reset()
        {
            DIController.ResetNinjectModule();
        }
    }
}
