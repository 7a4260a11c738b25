namespace ConfigManager.Models
{
    /// <summary>
    /// Конфигурация правила закрытия открытых кассовых сессий в зависимости от статуса самовывоза
    /// </summary>
    public class SelfDeliveryStatusCloseRuleConfig : SelfDeliverySessionCloseRuleConfig
    {
    }
}
