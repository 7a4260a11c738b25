using System;

namespace CacheManager.Models
{
    /// <summary>
    /// Модель кэша транзакций, породивших подписку на столик
    /// </summary>
    public class SubscriptionTableModel
    {
        /// <summary>
        /// Transaction Id, породивший подписку на столик
        /// </summary>
        public Guid TransactionId { get; set; }
    }
}
