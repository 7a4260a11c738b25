using Ninject;

using NinjectKernel;
using EtiquetteSocketClients.DIModules;

namespace EtiquetteSocketClients
{
  /// <summary>
  /// Контроллер внедрения зависимостей настроек плагина.
  /// </summary>
  public static class EtiquetteDIController 
  {
    #region Состояние
    
    /// <summary>
    /// Контроллер.
    /// </summary>
    private static readonly DIController<EtiquetteDIModule> DIController = new DIController<EtiquetteDIModule>();

    #endregion

    #region Свойства
    
    /// <summary>
    /// Получить внутренее ядро.
    /// </summary>
    public static IKernel Kernel => DIController.Kernel;

    #endregion
    
    #region Методы
    
    /// <summary>
    /// Получить экземпляр.
    /// </summary>
    /// <typeparam name="T">Интерфейс.</typeparam>
    /// <returns>Экземпляр.</returns>
    public static T Get<T>() => Kernel.Get<T>();

    /// <summary>
    /// Сбросить состояние.
    /// </summary>
    public static void Reset() => DIController.ResetNinjectModule();
    
    #endregion
  }
}
