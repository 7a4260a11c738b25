using System;
using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Стол ресторана.
  /// </summary>
  public class RestaurantTable
  {
    /// <summary>
    /// Id.
    /// </summary>
    [JsonProperty("Id")]
    public Guid Id { get; set; }
    
    /// <summary>
    /// Название.
    /// </summary>
    [JsonProperty("Name")]
    public string Name { get; set; }
  }
}
