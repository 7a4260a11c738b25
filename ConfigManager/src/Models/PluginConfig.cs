using Newtonsoft.Json;

namespace ConfigManager.Models
{
    /// <summary>
    /// Конфигурация
    /// </summary>
    public class PluginConfig : IPluginConfig
    {
        /// <summary>
        /// Конфигурация правила закрытия открытых кассовых сессий при доставке
        /// </summary>
        [JsonProperty("delivery_session_close_rule")]
        public DeliverySessionCloseRuleConfig DeliverySessionCloseRule { get; set; }

        /// <summary>
        /// Конфигурация правила автоматического закрытия кассовой сессии по времени при доставке
        /// </summary>
        [JsonProperty("delivery_on_time_close_rule")]
        public DeliveryTimeCloseRuleConfig DeliveryTimeCloseRule { get; set; }

        /// <summary>
        /// Конфигурация правила автоматического закрытия кассовой сессии по статусу при доставке
        /// </summary>
        [JsonProperty("delivery_on_status_close_rule")]
        public DeliveryStatusCloseRuleConfig DeliveryStatusCloseRule { get; set; }

        /// <summary>
        /// Конфигурация правила закрытия открытых кассовых сессий при самовывозе
        /// </summary>
        [JsonProperty("self_delivery_session_close_rule")]
        public SelfDeliverySessionCloseRuleConfig SelfDeliverySessionCloseRule { get; set; }

        /// <summary>
        /// Конфигурация правила автоматического закрытия кассовой сессии по времени при самовывозе
        /// </summary>
        [JsonProperty("self_delivery_on_time_close_rule")]
        public SelfDeliveryTimeCloseRuleConfig SelfDeliveryTimeCloseRule { get; set; }

        /// <summary>
        /// Конфигурация правила автоматического закрытия кассовой сессии по статусу при самовывозе
        /// </summary>
        [JsonProperty("self_delivery_on_status_close_rule")]
        public SelfDeliveryStatusCloseRuleConfig SelfDeliveryStatusCloseRule { get; set; }

        /// <summary>
        /// Флаг включения подробной отладки для разработки
        /// </summary>
        [JsonProperty("enable_advanced_logging")]
        public bool EnableAdvancedLogging { get; set; }

        /// <summary>
        /// Идентификатор машины для мультиинсталляции
        /// </summary>
        [JsonProperty("machine_id")]
        public string MachineId { get; set; }
    }
}
