using Newtonsoft.Json;

namespace ConfigManager.Models
{
    /// <summary>
    /// Конфигурация базовых правил
    /// </summary>
    public class BaseRuleConfig
    {
        /// <summary>
        /// Флаг включения правила
        /// </summary>
        [JsonProperty("is_active")]
        public bool IsActive { get; set; }
    }
}
