using System;

using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Базовая информация для сообщения.
  /// </summary>
  public class BaseInfo
  {
    /// <summary>
    /// Идентификатор заказа.
    /// </summary>
    [JsonProperty("id")]
    public Guid? Id { get; set; }
  }
}
