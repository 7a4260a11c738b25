/*
 * Contract for the loaded settings that ConfigModule binds as one shared instance. It holds six
 * close rules, three for delivery and three for self-delivery, each in session, status and time
 * variants, plus a machine id and a logging switch. Every property has a setter, so any holder can
 * change the shared values.
 */
namespace ConfigManager.Models
{
    public interface IPluginConfig
    {
        DeliverySessionCloseRuleConfig DeliverySessionCloseRule { get; set; }
        DeliveryStatusCloseRuleConfig DeliveryStatusCloseRule { get; set; }
        DeliveryTimeCloseRuleConfig DeliveryTimeCloseRule { get; set; }
        string MachineId { get; set; }
        bool EnableAdvancedLogging { get; set; }
        SelfDeliverySessionCloseRuleConfig SelfDeliverySessionCloseRule { get; set; }
        SelfDeliveryStatusCloseRuleConfig SelfDeliveryStatusCloseRule { get; set; }
        SelfDeliveryTimeCloseRuleConfig SelfDeliveryTimeCloseRule { get; set; }
    }
}
