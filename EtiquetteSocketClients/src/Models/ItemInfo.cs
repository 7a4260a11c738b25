using System;
using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Информация по товару заказа.
  /// </summary>
  public class ItemInfo
  {
    /// <summary>
    /// Id товара.
    /// </summary>
    [JsonProperty("ProductId")]
    public Guid ProductId { get; set; }

    /// <summary>
    /// Id гостя.
    /// </summary>
    [JsonProperty("GuestId")]
    public Guid GuestId { get; set; }

    /// <summary>
    /// Количество.
    /// </summary>
    [JsonProperty("Amount")]
    public decimal Amount { get; set; }
  }
}
