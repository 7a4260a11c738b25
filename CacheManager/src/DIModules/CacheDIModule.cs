/*
 * Registers the cache and queue bindings with Ninject.
 */
using CacheManager.CachedQueues;
using CacheManager.CachedQueues.Models;
using CacheManager.Queues;
using Ninject.Modules;
using Resto.Front.Api;

namespace CacheManager.DIModules
{
    internal class CacheDIModule : NinjectModule
    {
        public override void Load()
        {
            this.Bind<IUpdateOrderQueue>().To<UpdateOrderQueue>();

            this.Bind<ICache>().To<Cache>();
            this.Bind<CachedQueues.ICachedQueue<DeliveryCloseData>>().To<DeliveryCloseCachedQueue>();

            // Each resolve creates a builder whose folder is the data storage directory itself,
            // not the "plugin-cache" subfolder that Cache uses.
            this.Bind<ICacheBuilder>().ToMethod(context => new CacheBuilder()
                                                            .SetFolderPath(PluginContext.Integration.GetDataStorageDirectoryPath()));
        }
    }
}
