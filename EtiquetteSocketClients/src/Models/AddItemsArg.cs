using System;
using System.Collections.ObjectModel;

using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Данные для события.
  /// </summary>
  public class AddItemsArg : BaseArg
  {
    /// <summary>
    /// Id заказа.
    /// </summary>
    [JsonProperty("OrderId")]
    public Guid OrderId { get; set; }

    /// <summary>
    /// ID пользователя, от имени которого выполняется команда.
    /// </summary>
    [JsonProperty("Actor")]
    public string Actor { get; set; }

    /// <summary>
    /// Позиции для добавления в заказ.
    /// </summary>
    [JsonProperty("Items")]
    public ReadOnlyCollection<ItemInfo> Items { get; set; }
  }
}
