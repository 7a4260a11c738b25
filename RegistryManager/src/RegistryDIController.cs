/*
 * Holds one static DIController built from RegistryDIModule, so Get<IRegistry>() resolves to
 * Registry through the shared kernel.
 */
using Ninject;
using System.Runtime.CompilerServices;
using RegistryManager.DIModules;
using NinjectKernel;

namespace RegistryManager
{
    /// <summary>
    /// Dependency injection controller for registry.
    /// </summary>
    public static class RegistryDIController
    {
        private static readonly DIController<RegistryDIModule> DIController = new DIController<RegistryDIModule>();

        public static IKernel Kernel
        {
            get
            {
                return DIController.Kernel;
            }
        }

        public static T Get<T>()
        {
            // Each call reads Kernel again, so it resolves from whatever kernel DIController holds
            // after a Reset.
            return Kernel.Get<T>();
        }

        public static void Reset()
        {
            DIController.ResetNinjectModule();
        }
    }
}
