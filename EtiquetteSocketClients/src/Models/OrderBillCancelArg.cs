using System;

using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Данные для события.
  /// </summary>
  public class OrderBillCancelArg : BaseArg
  {
    /// <summary>
    /// Id заказа.
    /// </summary>
    [JsonProperty("OrderId")]
    public Guid OrderId { get; set; }
  }
}
