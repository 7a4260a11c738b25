using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;

using Resto.Front.Api.Data.Security;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Пользователь.
  /// </summary>
  public class User : IUser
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
    /// Код.
    /// </summary>
    [JsonProperty("Code")]
    public string Code { get; set; }
    
    /// <summary>
    /// Карта.
    /// </summary>
    [JsonProperty("Card")]
    public string Card { get; set; }
    
    /// <summary>
    /// Мобильный номер телефона.
    /// </summary>
    [JsonProperty("CellPhone")]
    public string CellPhone { get; set; }
    
    /// <summary>
    /// ИНН для выдачи чеков.
    /// </summary>
    [JsonProperty("TaxpayerId")]
    public string TaxpayerId { get; set; }
    
    /// <summary>
    /// Номер страхового свидетельства.
    /// </summary>
    [JsonProperty("InsuranceNumber")]
    public string InsuranceNumber { get; set; }

    /// <summary>
    /// Состояние внутренней сессии.
    /// </summary>
    [JsonProperty("IsSessionOpen")]
    public bool IsSessionOpen { get; set; }

    /// <summary>
    /// Тип.
    /// </summary>
    [JsonProperty("Type")]
    public UserType Type { get; set; }

    #endregion

    #region Сериализация

    /// <summary>
    /// Получить данные объекта для сериализации.
    /// </summary>
    /// <param name="info">Данные.</param>
    /// <param name="context">Состояние потока для сериализации.</param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
    }
    #endregion
  }
}
