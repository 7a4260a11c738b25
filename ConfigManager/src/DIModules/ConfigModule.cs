/*
 * Registers both config interfaces with Ninject so that ConfigLoader reads each one on its first
 * request. The result is then reused as a single instance for the lifetime of the kernel.
 */
using ConfigManager.DIModules.Helpers;
using ConfigManager.Models;
using Ninject.Modules;

namespace ConfigManager.DIModules
{
    internal class ConfigModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IPluginConfig>()
                .ToMethod(context => ConfigLoader.PluginConfigLoad())
                .InSingletonScope();

            Bind<IEtiquetteConfig>()
                .ToMethod(context => ConfigLoader.EtiquetteConfigLoad())
                .InSingletonScope();
        }
    }
}
