using Newtonsoft.Json;

namespace ConfigManager.Models
{
    /// <summary>
    /// Конфигурация правила
    /// </summary>
    public class SelfDeliverySessionCloseRuleConfig : BaseRuleConfig
    {
        /// <summary>
        /// Флаг закрытия открытых кассовых сессий в заказах со статусом "Готовится"
        /// </summary>
        [JsonProperty("is_closing_cooking_status")]
        public bool IsClosingCookingStatus { get; set; }

        /// <summary>
        /// Флаг закрытия открытых кассовых сессий в заказах со статусом "Готов"
        /// </summary>
        [JsonProperty("is_closing_cooked_status")]
        public bool IsClosingCookedStatus { get; set; }
    }
}
