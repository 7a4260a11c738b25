using System;
using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Данные для события.
  /// </summary>
  public class BaseArg
  {
    /// <summary>
    /// Id события.
    /// </summary>
    [JsonProperty("TransactionId")]
    public Guid? TransactionId { get; set; }
  }
}
