/*
 * Registers Ninject bindings for four front services, a RestSharp client and request, and IPing.
 * Each front service is read from PluginContext when resolved. If that read throws
 * InvalidOperationException, a NonContext implementation is returned, so resolution still yields
 * an object.
 */
using Ninject.Modules;
using Resto.Front.Api;
using RestSharp;
using Ninject.Activation;
using NinjectKernel.Wrappers;

namespace NinjectKernel.DIModules
{
  internal class EtiquetteDiModule : NinjectModule
  {
    public override void Load()
    {
      // No scope is set, so this lambda runs on every resolution and picks between
      // PluginContext.Log and the fallback each time, not once at Load.
      Bind<ILog>().ToMethod(context =>
      {
        try
        {
          return PluginContext.Log;
        }
        catch (System.InvalidOperationException)
        {
          return new NonContextLog();
        }
      });

      Bind<IOperationService>().ToMethod(context =>
      {
        try
        {
          return PluginContext.Operations;
        }
        catch (System.InvalidOperationException)
        {
          return new NonContextOperationService();
        }
      });

      Bind<INotificationService>().ToMethod(context =>
      {
        try
        {
          return PluginContext.Notifications;
        }
        catch (System.InvalidOperationException)
        {
          return new NonContextNotificationService();
        }
      });

      Bind<IPluginIntegrationService>().ToMethod(context =>
      {
        try
        {
          return PluginContext.Integration;
        }
        catch (System.InvalidOperationException)
        {
          return new NonContextPluginIntegrationService();
        }
      });

      // Also unscoped, so each resolution creates a new RestClient and RestRequest.
      Bind<IRestClient>().To<RestClient>();
      Bind<IRestRequest>().To<RestRequest>();

      Bind<IPing>().To<Ping>();
    }
  }
}
