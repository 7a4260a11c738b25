using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

using Resto.Front.Api.Data.Assortment;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Размер товар, ищменения цены с учетом размера.
  /// </summary>
  public class ProductSize :IProductSize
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

    /// <summary>
    /// Название на кухне.
    /// </summary>
    [JsonProperty("KitchenName")]
    public string KitchenName { get; set; }

    /// <summary>
    /// Индекс меню.
    /// </summary>
    [JsonProperty("MenuIndex")]
    public int MenuIndex { get; set; }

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
