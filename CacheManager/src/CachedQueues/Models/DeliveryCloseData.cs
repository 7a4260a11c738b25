/*
 * Queued payload naming an order, serialized to JSON as order_id.
 */
using System;
using Newtonsoft.Json;

namespace CacheManager.CachedQueues.Models
{
    public class DeliveryCloseData
    {
        [JsonProperty("order_id")]
        public Guid OrderId { get; set; }
    }
}
