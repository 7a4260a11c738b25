using Ninject.Modules;

namespace EtiquetteSocketClients.DIModules
{
  /// <summary>
  /// Привязка внедрения зависимости настроек плагина.
  /// </summary>
  internal class EtiquetteDIModule : NinjectModule
  {
    /// <summary>
    /// Загрузить/Выгрузить привязку.
    /// </summary>
    public override void Load()
    {
      // One client for the whole process: the first resolve opens the connection, and a failed
      // connect surfaces as an exception from Get.
      Bind<IEtiquetteSocketClient>().To<EtiquetteSocketClient>().InSingletonScope();
    }
  }
}
