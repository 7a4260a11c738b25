using Newtonsoft.Json;

namespace ConfigManager.Models
{
    /// <summary>
    /// Конфигурация правила
    /// </summary>
    public class DeliverySessionCloseRuleConfig : BaseRuleConfig
    {
        /// <summary>
        /// Флаг закрытия открытых кассовых сессий в заказах со статусом "В пути"
        /// </summary>
        [JsonProperty("is_closing_on_way_status")]
        public bool IsClosingOnWayStatus { get; set; }

        /// <summary>
        /// Флаг закрытия открытых кассовых сессий в заказах со статусом "Доставлен"
        /// </summary>
        [JsonProperty("is_closing_delivered_status")]
        public bool IsClosingDeliveredStatus { get; set; }
    }
}
