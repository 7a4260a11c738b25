using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

using Resto.Front.Api.Data.Assortment;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Категория могут блюд.
  /// </summary>
  public class ProductCategory : IProductCategory
  {
    #region Свойства

    /// <summary>
    /// ID.
    /// </summary>
    [JsonProperty("Id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Название.
    /// </summary>
    [JsonProperty("Name")]
    public string Name { get; set; }

    #endregion

    /// <summary>
    /// Получить данные объекта для сериализации.
    /// </summary>
    /// <param name="info">Данные.</param>
    /// <param name="context">Состояние потока для сериализации.</param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      //do nothing
    }
  }
}
