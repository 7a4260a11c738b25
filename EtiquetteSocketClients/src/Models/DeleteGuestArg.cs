using System;

using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Данные для события.
  /// </summary>
  public class DeleteGuestArg : BaseArg
  {
    /// <summary>
    /// Id заказа.
    /// </summary>
    [JsonProperty("OrderId")]
    public Guid OrderId { get; set; }
    
    /// <summary>
    /// Id гостя.
    /// </summary>
    [JsonProperty("GuestId")]
    public Guid GuestId { get; set; }
  }
}
