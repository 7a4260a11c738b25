using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ConfigManager.Models
{
    /// <summary>
    /// Конфигурация правила
    /// </summary>
    public class SelfDeliveryTimeCloseRuleConfig : SelfDeliverySessionCloseRuleConfig
    {
        /// <summary>
        /// Время автоматического закрытия кассовых сессий при закрытии предыдущего кассового дня
        /// </summary>
        [XmlIgnore]
        [JsonProperty("time")]
        public TimeSpan Time { get; set; }

        /// <summary>
        /// Время автоматического закрытия кассовых сессий при закрытии предыдущего кассового дня
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        [XmlElement(DataType = "duration", ElementName = "Time")]
        public string TimeString
        {
            // TimeSpan.ToString gives the constant form, e.g. 21:00:00, which Parse below reads
            // back unchanged.
            get => Time.ToString();
            // Empty or missing element becomes midnight; malformed text makes TimeSpan.Parse throw
            // and fails the whole config load.
            set => Time = string.IsNullOrEmpty(value) ? TimeSpan.Zero : TimeSpan.Parse(value);
        }
    }
}
