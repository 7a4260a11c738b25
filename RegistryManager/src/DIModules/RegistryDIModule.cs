/*
 * Tells Ninject to resolve IRegistry as Registry, using Ninject's default transient scope.
 */
using Ninject.Modules;


namespace RegistryManager.DIModules
{
    internal class RegistryDIModule : NinjectModule
    {
        public override void Load()
        {
            this.Bind<IRegistry>().To<Registry>();
        }
    }
}
