/*
 * Two self-delivery order states, Cooking and Cooked, valued 0 and 1 by declaration order.
 */
namespace ConfigManager.Enums
{
    public enum SelfDeliveryStatus
    {
        Cooking,
        Cooked,
    }
}
