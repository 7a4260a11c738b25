namespace ConfigManager.Models
{
    /// <summary>
    /// Конфигурация правила закрытия открытых кассовых сессий в зависимости от статуса доставки
    /// </summary>
    public class DeliveryStatusCloseRuleConfig : DeliverySessionCloseRuleConfig
    {
    }
}
