/*
 * Static entry point holding one kernel built from LogDIModule, which is shared by every caller;
 * GetLogger resolves a new Logger and stamps it with the caller's module name.
 */
using LogManager.DIModules;
using Ninject;
using NinjectKernel;

namespace LogManager
{
    public static class LogDIController
    {
        private static readonly DIController<LogDIModule> DIController = new DIController<LogDIModule>();
        public static IKernel Kernel => DIController.Kernel;

        public static T Get<T>()
        {
            return Kernel.Get<T>();
        }

        public static void Reset()
        {
            DIController.ResetNinjectModule();
        }

        public static ILogger GetLogger(string moduleName)
        {
            var logger = Get<ILogger>();
            // This is set after resolution because the binding supplies no value for it; Logger
            // reads it again on every message.
            logger.ModuleName = moduleName;
            return logger;
        }

    }
}
