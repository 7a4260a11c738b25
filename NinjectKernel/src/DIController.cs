using Ninject;
using Ninject.Modules;

namespace NinjectKernel
{
    /// <summary>
    /// Holds one kernel built from TModule; ResetNinjectModule disposes it (and the singletons it
    /// made) so the next use builds it afresh.
    /// </summary>
    public class DIController<TModule> where TModule : INinjectModule, new()
    {
        private readonly object _lock = new object();
        private IKernel _kernel;

        public IKernel Kernel
        {
            get
            {
                lock (_lock)
                {
                    return _kernel ??= new StandardKernel(new NinjectSettings { LoadExtensions = false }, new TModule());
                }
            }
        }

        public void ResetNinjectModule()
        {
            lock (_lock)
            {
                _kernel?.Dispose();
                _kernel = null;
            }
        }
    }
}
