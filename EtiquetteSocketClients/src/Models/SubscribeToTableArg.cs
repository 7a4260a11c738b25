using System;

using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Данные для события.
  /// </summary>
  public class SubscribeToTableArg : BaseArg
  {
    /// <summary>
    /// Id стола.
    /// </summary>
    [JsonProperty("TableId")]
    public Guid TableId { get; set; }
  }
}
