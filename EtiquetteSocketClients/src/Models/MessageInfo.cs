using System;
using System.Collections.ObjectModel;

using Newtonsoft.Json;

namespace EtiquetteSocketClients.Models
{
  /// <summary>
  /// Сообщение об изменении.
  /// </summary>
  public class MessageInfo : BaseInfo
  {
    /// <summary>
    /// Тип события.
    /// </summary>
    [JsonProperty("event")]
    public string Event { get; set; }

    /// <summary>
    /// Тип действия.
    /// </summary>
    [JsonProperty("action")]
    public string Action { get; set; }

    /// <summary>
    /// Метод.
    /// </summary>
    [JsonProperty("method")]
    public string Method { get; set; }

    /// <summary>
    /// Результат выполнения.
    /// </summary>
    [JsonProperty("result")]
    public bool Result { get; set; }

    /// <summary>
    /// Результат выполнения.
    /// </summary>
    [JsonProperty("success")]
    public bool Success { get; set; }

    /// <summary>
    /// Сообщение для фронта.
    /// </summary>
    [JsonProperty("msg")]
    public string Message { get; set; }

    /// <summary>
    /// Аргументы.
    /// </summary>
    [JsonProperty("args")]
    public ReadOnlyCollection<object> Args { get; set; }
  }
}
