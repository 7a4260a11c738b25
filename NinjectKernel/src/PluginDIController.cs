using Ninject;
using NinjectKernel.DIModules;

namespace NinjectKernel
{
    /// <summary>
    /// The terminal's services, or their terminal-less fallbacks when no terminal set the context.
    /// </summary>
    public static class PluginDIController
    {
        private static readonly DIController<EtiquetteDiModule> DIController = new DIController<EtiquetteDiModule>();

        public static IKernel Kernel => DIController.Kernel;

        public static T Get<T>() => Kernel.Get<T>();
    }
}
