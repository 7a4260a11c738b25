/*
 * Ninject module that binds ILogger to Logger in Ninject's default transient scope, so each
 * resolution creates a new instance.
 */
using ConfigManager.Models;
using Ninject.Modules;
using Ninject;
using NinjectKernel;

namespace LogManager.DIModules
{
    class LogDIModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ILogger>().To<Logger>();
        }
    }
}
