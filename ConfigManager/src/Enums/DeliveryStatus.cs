/*
 * Two delivery order states, OnWay and Delivered, valued 0 and 1 by declaration order.
 */
namespace ConfigManager.Enums
{
    public enum DeliveryStatus
    {
        OnWay,
        Delivered,
    }
}
