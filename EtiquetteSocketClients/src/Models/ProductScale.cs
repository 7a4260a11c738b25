using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

using Resto.Front.Api.Data.Assortment;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Весовая шкала.
  /// </summary>
  public class ProductScale : IProductScale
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
    /// Размер по умолчанию.
    /// </summary>
    [JsonProperty("DefaultSize")]
    public ProductSize DefaultSizeObject
    {
      // A default size that is not a ProductSize reads back as null, even though DefaultSize holds
      // a value.
      get => DefaultSize as ProductSize;
      // Writes go to DefaultSize, which is ignored by JSON and has a private setter.
      set => DefaultSize = value;
    }

    #endregion

    #region Интерфейс

    /// <summary>
    /// Размер по умолчанию.
    /// </summary>
    [JsonIgnore]
    public IProductSize DefaultSize { get; private set; }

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
