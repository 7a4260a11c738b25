using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Раздел ресторана.
  /// </summary>
  public class RestaurantSection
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
    
    /// <summary>
    /// Список столов.
    /// </summary>
    [JsonProperty("Tables")]
    public ReadOnlyCollection<RestaurantTable> Tables { get; set; }
  }
}
