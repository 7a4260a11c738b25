using System;

using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Данные для события.
  /// </summary>
  public class AddPrepayArg : BaseArg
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
    /// Итоговая сумма.
    /// </summary>
    [JsonProperty("Sum")]
    public decimal Sum { get; set; }
  }
}
